using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>A result item of a drive command: key, name, value and unit; the value writes through to the item.</summary>
    public class DMCommandResultItemViewModel : ObservableObject
    {
        private readonly DMCommandResultItem item;

        public DMCommandResultItemViewModel(DMCommandResultItem item)
        {
            this.item = item;
        }

        public string Key => item.Key;
        public string Name => item.Name;
        public string Unit => item.Unit;

        public string Value
        {
            get { return item.Value; }
            set
            {
                if (item.Value != value)
                {
                    item.Value = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
