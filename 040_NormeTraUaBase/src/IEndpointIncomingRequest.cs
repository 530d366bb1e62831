/*
 * Represents a request an endpoint receives, with its secure channel context; Response is settable
 * and completion reports a StatusCode.
 */
namespace NormeTra.UaBase
{
    public interface IEndpointIncomingRequest
    {
        void CallSynchronously();

        void OperationCompleted(IServiceResponse response, StatusCode error);

        IServiceRequest Request { get; }

        IServiceResponse Response { get; set; }

        SecureChannelContext SecureChannelContext { get; }
    }
}
