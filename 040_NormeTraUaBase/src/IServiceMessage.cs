namespace NormeTra.UaBase
{
    public interface IServiceMessage
    {
        /// <summary>
        /// Returns object, so each message type decides the concrete reply type.
        /// </summary>
        object CreateResponse(IServiceResponse response);

        /// <summary>
        /// This method returns the request associated with the message.
        /// </summary>
        IServiceRequest GetRequest();
    }
}
