/*
 * Defines a not-implemented exception on top of BaseException. Inside this namespace the
 * unqualified name resolves to this class ahead of System.NotImplementedException. Besides the
 * usual overloads it has one that needs no arguments at all.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class NotImplementedException : BaseException
    {
        public NotImplementedException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Callable with no arguments, giving a null source and an empty message; a single string
        /// argument binds to the overload above instead, because this one's first parameter is an
        /// int.
        /// </summary>
        public NotImplementedException([System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, null, file, callerMember, line)
        {
        }

        public NotImplementedException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public NotImplementedException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }
    }
}
