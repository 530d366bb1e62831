namespace NormeTra.UaBase
{
    /// <summary>
    /// The delegate by which a channel hands back the response (or the error) of a request it sent.
    /// </summary>
    public delegate void ChannelSendRequestEventHandler(IChannelOutgoingRequest request, IServiceResponse response, Diagnostics error);
}
