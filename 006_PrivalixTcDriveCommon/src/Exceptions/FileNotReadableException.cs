/*
 * Defines an exception for an unreadable file whose Message is always built from the File
 * property. Three constructors take a source; one omits it and passes null. All of them end in the
 * base constructor that records the caller's file, member and line.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class FileNotReadableException : BaseException
    {
        /// <summary>
        /// Read by OwnMessage; a null value shows up as an empty pair of quotes.
        /// </summary>
        public String File { get; set; }

        public FileNotReadableException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public FileNotReadableException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Lets callers pass a message and inner exception without a source, leaving Source null; a
        /// third string argument instead binds to the next overload.
        /// </summary>
        public FileNotReadableException(string msg, Exception inner, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this(msg, inner, null, file, callerMember, line)
        {
        }

        public FileNotReadableException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Because Message prefers any non-empty OwnMessage, the message passed to a constructor
        /// never appears in Message; File "a.txt" gives "File 'a.txt' not readable".
        /// </summary>
        public override string OwnMessage => "File '" + File + "' not readable";
    }
}
