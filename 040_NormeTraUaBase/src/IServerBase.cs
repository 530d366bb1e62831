/*
 * Exposes a server's application, message context and error status, and accepts incoming endpoint
 * requests for scheduling.
 */
namespace NormeTra.UaBase
{
    public interface IServerBase
    {
        void ScheduleIncomingRequest(IEndpointIncomingRequest request);
        ApplicationInstance Application { get; }
        MessageContext MessageContext { get; }
        StatusCode ServerError { get; }
    }
}
