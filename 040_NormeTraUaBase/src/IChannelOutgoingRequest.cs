/*
 * Represents a request that a channel sends: its handler, a synchronous call, and completion with
 * a response and Diagnostics.
 */
namespace NormeTra.UaBase
{
    public interface IChannelOutgoingRequest
    {
        void CallSynchronously();

        void OperationCompleted(IServiceResponse response, Diagnostics error);

        ChannelSendRequestEventHandler Handler { get; }

        IServiceRequest Request { get; }
    }
}
