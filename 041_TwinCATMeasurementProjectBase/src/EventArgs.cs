using System;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Carries a value that is about to be set; a handler that sets Cancel refuses it.
    /// </summary>
    public class ValidatingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ValidatingEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    /// <summary>
    /// Carries a value that has been set or read.
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    /// <summary>
    /// Members added to and removed from one container; either array may be empty but not null.
    /// </summary>
    public class ContentChangedArgs<T> : EventArgs
    {
        public ContentChangedArgs(T[] added, T[] removed)
        {
            Added = added ?? new T[0];
            Removed = removed ?? new T[0];
        }

        public T[] Added { get; private set; }

        public T[] Removed { get; private set; }
    }

    /// <summary>
    /// A content change somewhere below the container that raises it; Container is the one
    /// whose own members changed.
    /// </summary>
    public class SubContentChangedEventArgs<TContainer, TMember> : ContentChangedArgs<TMember>
    {
        public SubContentChangedEventArgs(TContainer container, TMember[] added, TMember[] removed)
            : base(added, removed)
        {
            Container = container;
        }

        public TContainer Container { get; private set; }
    }

    /// <summary>
    /// A message of a member for the user or the log.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public enum MessageType
        {
            Message,
            Info,
            Success,
            Hint,
            DebugMessage,
            UserMessageID,
            Warning,
            Error,
            Critical,
            Fatal
        }

        public MessageEventArgs(string message, MessageType type)
        {
            Message = message;
            Type = type;
        }

        public string Message { get; private set; }

        public MessageType Type { get; private set; }

        public override string ToString()
        {
            return Type + ": " + Message;
        }
    }
}
