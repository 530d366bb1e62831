// Stand-in for the TwinCAT.Core framework library: its error exceptions.
namespace TwinCAT.Core
{
    using System;

    public class TcErrorException : Exception
    {
        public TcErrorException(string message)
            : base(message)
        {
        }

        public TcErrorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class ErrorException : TcErrorException
    {
        public ErrorException(string message)
            : base(message)
        {
        }
    }
}
