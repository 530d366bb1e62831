/*
 * Holds one header entry of an electronic nameplate: a free comment, a read-only flag and a data
 * string whose changes are announced through SetProperty.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ElectronicNameplateHeaderViewModel : ObservableObject
    {
        public string Comment { get; set; }

        public bool IsReadOnly { get; set; }

        private string data = null;
        public string Data
        {
            get => this.data;
            set
            {
                SetProperty(ref this.data, value);
            }
        }
    }
}
