/*
 * Holds a read-only label row with a name, a display name, a value and a unit for binding.
 */
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMLabelViewModel : ObservableObject
    {
        public string Name
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Only the value notifies on change. The other properties are plain and are expected to be
        /// set before binding.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return this._displayVal;
            }

            set
            {
                this.SetProperty(ref this._displayVal, value, nameof(this.DisplayValue));
            }
        }
        private string _displayVal;

        public string DisplayUnit
        {
            get;
            set;
        }
    }
}
