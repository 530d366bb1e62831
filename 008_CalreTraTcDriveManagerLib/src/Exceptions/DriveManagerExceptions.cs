/*
 * Defines the drive manager's exception family: a base type that adds a numeric id to
 * BaseException's message, inner exception, source and call-site data, plus two subtypes for
 * unimplemented and unsupported operations. Every constructor lets the compiler fill file, member
 * and line through the caller attributes and passes them down the chain explicitly, so the
 * recorded location is the code that constructed the exception rather than a constructor inside
 * this hierarchy. The subtypes either stamp their own fixed id or take one from the caller, and
 * supply an empty message or a null inner exception before reaching DMException.
 */
using Privalix.TcDriveCommon.Exceptions;
using System;
using System.Runtime.CompilerServices;

namespace CalreTra.TcDriveManagerLib.Exceptions
{
    public class DMException : BaseException
    {
        /// <summary>
        /// Set once by whichever constructor runs and never changed afterwards, so handlers can
        /// branch on the number instead of the type; for example new DMNotSupportedException("x")
        /// carries 2.
        /// </summary>
        public uint ExceptionId { get; private set; }

        /// <summary>
        /// Ids stored in ExceptionId; only the first two are used as fixed ids by the subtypes
        /// below, and OutofRangeExceptionId is not referenced by any type here.
        /// </summary>
        public static uint NotImplementedExceptionId = 1;
        public static uint NotSupportedExceptionId = 2;
        public static uint OutofRangeExceptionId = 3;

        /// <summary>
        /// Id-only form: no message and no inner exception reach BaseException, only the source and
        /// the captured call site.
        /// </summary>
        public DMException(uint id,
                            string source,
                            [CallerFilePath] string file = "",
                            [CallerMemberName] string callerMember = "",
                            [CallerLineNumber] int line = 0)
            : base(source, line, file, callerMember)
        {
            ExceptionId = id;
        }

        /// <summary>
        /// Message form; the message-only overloads of both subtypes route through here with their
        /// fixed id.
        /// </summary>
        public DMException(string msg,
                            uint id,
                            string source,
                            [CallerFilePath] string file = "",
                            [CallerMemberName] string callerMember = "",
                            [CallerLineNumber] int line = 0)
            : base(msg, source, file, callerMember, line)
        {
            ExceptionId = id;
        }

        /// <summary>
        /// Full form; every subtype overload that takes an explicit id routes through here, passing
        /// null as inner when it has none.
        /// </summary>
        public DMException(string msg, Exception inner, uint id,
                            string source,
                            [CallerFilePath] string file = "",
                            [CallerMemberName] string callerMember = "",
                            [CallerLineNumber] int line = 0)
            : base(msg, inner, source, file, callerMember, line)
        {
            ExceptionId = id;
        }
    }

    public class DMNotImplementedException : DMException
    {
        /// <summary>
        /// Shortest overload: only a message is needed, the id is fixed to
        /// NotImplementedExceptionId (1) and source defaults to null; new
        /// DMNotImplementedException("x") carries id 1 plus the file, member and line of that call.
        /// </summary>
        public DMNotImplementedException(string msg,
                                        string source = null,
                                        [CallerFilePath] string file = "",
                                        [CallerMemberName] string callerMember = "",
                                        [CallerLineNumber] int line = 0)
            : base(msg,
                   NotImplementedExceptionId,
                   source,
                   file, callerMember, line)
        {
        }

        /// <summary>
        /// The id comes from the caller, not the fixed value, so an instance of this type may carry
        /// any id; the message becomes the empty string and the inner exception null.
        /// </summary>
        public DMNotImplementedException(uint id,
                                            string source,
                                            [CallerFilePath] string file = "",
                                            [CallerMemberName] string callerMember = "",
                                            [CallerLineNumber] int line = 0)
            : base("",
                    null,
                   id,
                   source, file, callerMember, line)
        {
        }

        /// <summary>
        /// As the id-only overload, but with a message; the inner exception is still null.
        /// </summary>
        public DMNotImplementedException(string msg, uint id,
                                            string source,
                                            [CallerFilePath] string file = "",
                                            [CallerMemberName] string callerMember = "",
                                            [CallerLineNumber] int line = 0)
            : base(msg,
                   null,
                   id, 
                   source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Wraps an inner exception; the id is again the caller's choice.
        /// </summary>
        public DMNotImplementedException(string msg, Exception inner, uint id,
                                            string source,
                                            [CallerFilePath] string file = "",
                                            [CallerMemberName] string callerMember = "",
                                            [CallerLineNumber] int line = 0)
            : base(msg, inner, id, source, file, callerMember, line)
        {
        }
    }

    public class DMNotSupportedException : DMException
    {
        /// <summary>
        /// Same pattern as the not-implemented message-only overload, but with the fixed id
        /// NotSupportedExceptionId (2).
        /// </summary>
        public DMNotSupportedException(string msg,
                                        string source = null,
                                        [CallerFilePath] string file = "",
                                        [CallerMemberName] string callerMember = "",
                                        [CallerLineNumber] int line = 0)
            : base(msg,
                   NotSupportedExceptionId,
                   source,
                   file, callerMember, line)
        {
        }
        /// <summary>
        /// Caller-chosen id with an empty message and a null inner exception, as in the
        /// not-implemented counterpart.
        /// </summary>
        public DMNotSupportedException(uint id,
                                            string source,
                                            [CallerFilePath] string file = "",
                                            [CallerMemberName] string callerMember = "",
                                            [CallerLineNumber] int line = 0)
            : base("",
                    null,
                    id,
                   source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Message plus caller-chosen id; the inner exception is null.
        /// </summary>
        public DMNotSupportedException(string msg,
                                        uint id,
                                            string source,
                                            [CallerFilePath] string file = "",
                                            [CallerMemberName] string callerMember = "",
                                            [CallerLineNumber] int line = 0)
            : base(msg,
                    null,
                    id,
                   source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Wraps an inner exception under a caller-chosen id.
        /// </summary>
        public DMNotSupportedException(string msg, Exception inner, uint id,
                                            string source,
                                            [CallerFilePath] string file = "",
                                            [CallerMemberName] string callerMember = "",
                                            [CallerLineNumber] int line = 0)
            : base(msg, inner, id, source, file, callerMember, line)
        {
        }
    }
}
