using System;
using System.Runtime.CompilerServices;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Exception class for Systems
    /// </summary>
    public class AlgebraicLoopException : BaseException
    {
        #region Constructor Overloads

        /// <summary>
        /// Constructor overload generates exception with only given position.
        /// </summary>
        /// <param name="source">exception source, preferably with #exception source#</param>
        /// <param name="line">line of exception source</param>
        /// <param name="file">file of exception source</param>
        /// <param name="callerMember">name of caller</param>
        public AlgebraicLoopException(string source, [CallerLineNumber] int line = 0,
            [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "") :
            this("", null, (source), file, callerMember, line)
        { }

        /// <summary>
        /// Constructor overload generates exception with a given message and position.
        /// </summary>
        /// <param name="msg">message of exception</param>
        /// <param name="source">exception source, preferably with #exception source#</param>
        /// <param name="file">file of exception source</param>
        /// <param name="callerMember">name of caller</param>
        /// <param name="line">line of exception source</param>
        public AlgebraicLoopException(string msg, string source,
            [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0) :
            this(msg, null, (source), file, callerMember, line)
        { }

        ///<inheritdoc/> 
        public AlgebraicLoopException(string msg, Exception inner, string source,
            [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0) :
            base(msg, inner, source, file, callerMember, line)
        { }

        #endregion
    }
}
