using TwinCAT.Ads;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// extended ClientChannel to shift its times by a given timeshift
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TimeShiftClientChannel<T> : TimeShiftClientChannel
    {
        /// <summary>
        /// Wraps an existing channel. Frame reading is delegated to the referenced channel passed
        /// here.
        /// </summary>
        internal TimeShiftClientChannel(ClientChannel ReferencedClientChannel, long TimeShift) : base(ReferencedClientChannel, TimeShift)
        {
        }

        /// <summary>
        /// this shifts the times of the channel by the time shift
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="channelSamples"></param>
        /// <returns></returns>
        public override IChannelFrame ReadFrame(AdsBinaryReader reader, long channelSamples)
        {
            // The referenced channel consumes the data from the reader. This wrapper does not read
            // any extra bytes itself.
            IChannelFrame iCF = ReferencedClientChannel.ReadFrame(reader, channelSamples);
            // The new frame reuses the times, values and scale of the read frame, but names this
            // wrapper as its channel.
            return new ChannelFrame(this, iCF.Times, iCF.Values, iCF.ScaleMin, iCF.ScaleMax, iCF.ValidMinMax);
        }
    }
}
