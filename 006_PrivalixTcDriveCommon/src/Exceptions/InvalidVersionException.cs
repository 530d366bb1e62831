/*
 * Defines a version-mismatch exception on top of BaseException with two version properties. The
 * constructors only forward message, inner exception, source and caller information to the base.
 * The versions are left for the thrower to fill in.
 */
using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    public class InvalidVersionException : BaseException
    {
        /// <summary>
        /// Both versions stay null unless set after construction, and neither is included in
        /// Message.
        /// </summary>
        public Version ProgramVersion { get; set; }

        public Version InvalidVersion { get; set; }

        public InvalidVersionException(string source, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this("", null, source, file, callerMember, line)
        {
        }

        public InvalidVersionException(string msg, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(msg, null, source, file, callerMember, line)
        {
        }

        public InvalidVersionException(string msg, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base(msg, inner, source, file, callerMember, line)
        {
        }
    }
}
