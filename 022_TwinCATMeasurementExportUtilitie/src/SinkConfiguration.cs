using System.ComponentModel;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Where and how an export writes; the export job creates its sink from it.
    /// </summary>
    public abstract class SinkConfiguration : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public abstract ISink CreateSink();
    }
}
