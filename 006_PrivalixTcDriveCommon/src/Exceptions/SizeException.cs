/*
 * Defines a size exception on top of BaseException with no extra members. Its constructors forward
 * message, inner exception, source and the captured caller file, member and line to the base
 * constructor.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class SizeException : BaseException
    {
        /// <summary>
        /// Passes an empty message and no inner exception; line comes before file here.
        /// </summary>
        public SizeException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public SizeException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public SizeException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }
    }
}
