/*
 * Defines a file-not-found exception on top of BaseException with one settable property. Inside
 * this namespace the unqualified name refers to this class rather than the one in System.IO. All
 * constructors forward to the base constructor with the caller information.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class FileNotFoundException : BaseException
    {
        /// <summary>
        /// Not set by any constructor and not used in Message; the thrower assigns it after
        /// construction.
        /// </summary>
        public String FileName { get; set; }

        public FileNotFoundException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public FileNotFoundException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public FileNotFoundException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }
    }
}
