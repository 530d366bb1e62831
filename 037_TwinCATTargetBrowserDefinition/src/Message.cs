using System;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A message of the target browser or of one of its extensions: severity, text and the time it
    /// was created.
    /// </summary>
    public class Message
    {
        public enum MessageType
        {
            Trace,
            Info,
            Warning,
            Error,
            Fatal
        }

        public Message(MessageType type, string text)
            : this(type, text, DateTime.Now)
        {
        }

        public Message(MessageType type, string text, DateTime timestamp)
        {
            this.Type = type;
            this.Text = text;
            this.Timestamp = timestamp;
        }

        public Message(Exception err, MessageType type)
            : this(type, err.Message)
        {
        }

        public MessageType Type { get; private set; }

        public string Text { get; private set; }

        public DateTime Timestamp { get; private set; }

        public static Message Trace(string text)
        {
            return new Message(MessageType.Trace, text);
        }

        /// <summary>
        /// The text, optionally preceded by the timestamp and the severity, e.g.
        /// "2024-05-01 12:00:00.000 [Error] text".
        /// </summary>
        public string ToString(bool withTimestamp, bool withType)
        {
            string text = this.Text;
            if (withType)
                text = "[" + this.Type + "] " + text;
            if (withTimestamp)
                text = this.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
            return text;
        }

        public override string ToString()
        {
            return ToString(false, true);
        }
    }
}
