/*
 * Receives message bytes or receive errors, each tagged with the TcpMessageSocket it came from.
 */
namespace NormeTra.UaBase
{
    using System;

    public interface IMessageSink
    {
        void OnMessageReceived(TcpMessageSocket source, ArraySegment<byte> message);
        void OnReceiveError(TcpMessageSocket source, StatusCode result);
    }
}
