/*
 * Adds a second acquisition, XAcquisition, to a channel, so an XY channel carries a separate
 * acquisition for its X side.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeXYChannel : IScopeChannel
    {
        IScopeChannelAcquisition XAcquisition { get; set; }
    }
}
