using System;
using System.ComponentModel;

namespace TwinCAT.Measurement.ControlBaseModels
{
    public enum MessageType
    {
        Info,
        Warning,
        Error,
        Exception
    }

    /// <summary>
    /// A message of a view model for its view; ShowDialog asks the view to show it in a dialog.
    /// </summary>
    public class ModelMessageEventArgs : EventArgs
    {
        public ModelMessageEventArgs(string message, MessageType type, bool showDialog)
        {
            Message = message;
            Type = type;
            ShowDialog = showDialog;
        }

        public string Message { get; private set; }

        public MessageType Type { get; private set; }

        public bool ShowDialog { get; private set; }
    }

    /// <summary>
    /// Base of the view models: property change notification and messages for the view.
    /// </summary>
    public class ModelBase : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public event EventHandler<ModelMessageEventArgs> MessageEvent;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected virtual void RaiseMessage(string message, MessageType type, bool showDialog = false)
        {
            MessageEvent?.Invoke(this, new ModelMessageEventArgs(message, type, showDialog));
        }
    }
}
