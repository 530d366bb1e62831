using System;

namespace Privalix.TcDriveCommon.Exceptions
{
    /// <summary>
    /// A column or decimal separator that cannot be used for reading or writing a CSV file.
    /// </summary>
    public class WrongSeperatorException : BaseException
    {
        public WrongSeperatorException(string msg, Exception inner = null, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : base(msg, inner, null, file, callerMember, line)
        {
        }
    }
}
