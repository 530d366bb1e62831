/*
 * Defines an exception type that adds no members to BaseException. Its three constructors differ
 * only in whether a message and an inner exception are given, and each passes the source and the
 * caller's file, member and line on to the base constructor.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class AlreadyAssignedException : BaseException
    {
        /// <summary>
        /// Caller line, file and member are filled in at the call site by the caller-info
        /// attributes; here line precedes file, unlike the other overloads, which matters for
        /// positional arguments.
        /// </summary>
        public AlreadyAssignedException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public AlreadyAssignedException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public AlreadyAssignedException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }
    }
}
