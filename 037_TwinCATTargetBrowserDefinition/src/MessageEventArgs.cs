/*
 * Carries one Message as event data, built either from an existing Message or from an exception
 * paired with a message type.
 */
using System;

namespace TwinCAT.TargetBrowser.Definition
{

    public class MessageEventArgs : EventArgs
    {
        //--------------------------------------------------------------------------------
        //\\ constructor
        //--------------------------------------------------------------------------------
        #region constructor

        public MessageEventArgs(Message message)
        {
            this.Message = message;
        }
        
        /// <summary>
        /// Callers that pass only the exception get the Trace message type by default.
        /// </summary>
        public MessageEventArgs(Exception err, Message.MessageType type= Message.MessageType.Trace)
        {
            this.Message = new Message(err, type);
        }

        #endregion // constructor

        //--------------------------------------------------------------------------------
        //\\ properties
        //--------------------------------------------------------------------------------
        #region properties
        
        public Message Message
        {
            // The setter is public, so any code holding these arguments can replace the Message
            // after construction.
            get;
            set;
        }

        #endregion // properties

    }
}
