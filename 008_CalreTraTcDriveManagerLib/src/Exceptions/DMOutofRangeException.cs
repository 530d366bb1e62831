/*
 * Defines an out-of-range error that passes its message, optional inner exception, numeric id,
 * source and calling location to DMException; the compiler fills in the caller's file, member and
 * line at each throw site.
 */
using System.Runtime.CompilerServices;

namespace CalreTra.TcDriveManagerLib.Exceptions
{
    public class DMOutofRangeException : DMException
    {
        private string msg;

        /// <summary>
        /// Uses OutofRangeExceptionId as the id, so callers supply only the text.
        /// </summary>
        public DMOutofRangeException(string msg, string source = null, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(msg, OutofRangeExceptionId, source, file, callerMember, line)
        {
            this.msg = msg;
        }


        /// <summary>
        /// Passes an empty message and no inner exception, so the id alone identifies the error.
        /// </summary>
        public DMOutofRangeException(uint id, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base("", null, id, source, file, callerMember, line)
        {
        }

        public DMOutofRangeException(string msg, uint id, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(msg, null, id, source, file, callerMember, line)
        {
        }

        public DMOutofRangeException(string msg, System.Exception inner, uint id, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(msg, inner, id, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Returns the text kept by the first constructor.
        /// </summary>
        public override string OwnMessage
        {
            get { return msg; }
        }
    }
}
