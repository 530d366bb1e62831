using System.ComponentModel;

namespace TwinCAT.TargetBrowser.Utilities
{
    /// <summary>
    /// Base of the view models: raises the property change notifications.
    /// </summary>
    public class ModelBase : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised; the delegate is read once, so an unsubscribe
            // in between cannot cause a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanging(string propertyName)
        {
            // Nothing calls this automatically; a caller must raise it before the value changes.
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }
}
