/*
 * Defines a division-by-zero exception on top of BaseException with no extra members. Inside this
 * namespace the unqualified name resolves to this class ahead of System.DivideByZeroException.
 * Each constructor forwards message, inner exception, source and the captured caller file, member
 * and line to the base.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class DivideByZeroException : BaseException
    {
        /// <summary>
        /// Passes an empty message and no inner exception; line comes before file in this overload.
        /// </summary>
        public DivideByZeroException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public DivideByZeroException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public DivideByZeroException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }
    }
}
