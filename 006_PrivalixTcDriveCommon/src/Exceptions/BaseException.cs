/*
 * Every constructor ends in the three-argument one, which sets Source and stores the caller's file
 * name, member name and line in Data under the keys "File", "Caller" and "Line". Message is
 * sealed: it returns OwnMessage when a subclass gives a non-empty one, otherwise the message given
 * at construction. The Caller properties read the stored values back out of Data.
 */
using System;
using System.IO;

namespace Privalix.TcDriveCommon.Exceptions
{
    /// <summary>
    /// This class acts as base for all project specific exceptions
    /// </summary>
    public class BaseException : Exception
    {
        public BaseException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public BaseException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public BaseException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner)
        {
            Source = source;
            // Only the file name is kept; Path.GetFileName drops the directories of the path
            // captured at the call site.
            Data.Add("File", Path.GetFileName(file));
            Data.Add("Caller", callerMember);
            Data.Add("Line", line);
        }

        /// <summary>
        /// Sealed so subclasses change the text only through OwnMessage; an empty OwnMessage keeps
        /// the constructor's message.
        /// </summary>
        public sealed override string Message
        {
            get
            {
                var msg = OwnMessage;
                if (msg == "")
                {
                    msg = base.Message;
                }

                return msg;
            }
        }

        public virtual string OwnMessage => "";

        /// <summary>
        /// These casts rely on the Data entries written in the constructor; replacing an entry with
        /// a value of another type makes the getter throw InvalidCastException.
        /// </summary>
        public String CallerFile => (String)Data["File"];

        public String CallerMember => (String)Data["Caller"];

        public int CallerLine => (int)Data["Line"];
    }
}
