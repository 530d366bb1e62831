/*
 * Event arguments pairing a message with an Info, Warning or Error type, read-only after
 * construction; only code in the same assembly can create them, because the constructor is
 * internal.
 */
using System;

namespace TwinCAT.SupportInfoReport.Definition
{
    /// <summary>
    /// Event arguments carrying a message and its type.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private MessageType messageType;
        private string message;

        public MessageType Type
        {
            get
            {
                return this.messageType;
            }
        }

        public string Message
        {
            get
            {
                return this.message;
            }
        }

        internal MessageEventArgs(string message, MessageType type)
        {
            this.message = message;
            this.messageType = type;
        }

        public enum MessageType
        {
            /// <summary>
            /// The explicit values 0, 1 and 2 keep each member's number fixed if members are
            /// reordered.
            /// </summary>
            Info = 0,
            Warning = 1,
            Error = 2
        }
    }
}
