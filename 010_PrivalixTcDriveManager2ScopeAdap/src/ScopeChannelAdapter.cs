/*
 * Wraps a Scope channel behind ITcDM2ScopeViewChannel and exposes its ADS address (AMS Net ID,
 * port, index group and offset), its color, name and scale factor. The constructor caches the
 * acquisition of the channel's first AcquisitionInterpreter. The ADS properties read from that
 * cached object, while scale factor and color are looked up again from the channel's sub-members
 * on every access.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using CalreTra.TcDriveManagerLib;

 namespace Privalix.TcDriveManager2.ScopeAdapter
 {
     public class ScopeChannelAdapter : ITcDM2ScopeViewChannel
    {
        Channel channel;
        AdsAcquisition acq;

        public ScopeChannelAdapter(Channel channel)
        {
            this.channel = channel;

            try
            {
                // A missing interpreter makes First throw, and the empty catch leaves acq null. An
                // acquisition that is not an AdsAcquisition also gives null through the as cast.
                acq = channel.SubMember.OfType<AcquisitionInterpreter>().First().Acquisition as AdsAcquisition;
            }
            catch
            {
            }
        }

        public string AmsNetId
        {
            get
            {
                // This returns null when no ADS acquisition was cached.
                return acq?.AmsNetId?.ToString();
            }
        }

        public int ColorValue
        {
            get
            {
                try
                {
                    // The color comes from the first SeriesStyle under the first ChannelStyle, and
                    // a missing level at either step gives 0.
                    System.Drawing.Color c = channel.SubMember.OfType<ChannelStyle>().First().SubMember.OfType<SeriesStyle>().First().DisplayColor;
                    return c.ToArgb();
                }
                catch { }
                return 0;
            }
        }

        public uint IndexGroup
        {
            get
            {
                try
                {
                    // When acq is null this access throws, and 0 is returned.
                    return acq.IndexGroup;
                }
                catch { }
                return 0;
            }
        }

        public uint IndexOffset
        {
            get
            {
                try
                {
                    return acq.IndexOffset;
                }
                catch { }
                return 0;
            }
        }

        public string Name
        {
            get
            {
                try
                {
                    return channel.Name;
                }
                catch { }
                return null;
            }
        }

        public double ScaleFactor
        {
            get
            {
                try
                {
                    return channel.SubMember.OfType<AcquisitionInterpreter>().First().ScaleFactor;
                }
                catch { }
                // The fallback 1.0 is the neutral multiplier, so values pass through unscaled when
                // no interpreter exists.
                return 1.0;
            }
            set
            {
                try
                {
                    // This writes to the same first interpreter the getter reads, so a later get
                    // returns the new value.
                    channel.SubMember.OfType<AcquisitionInterpreter>().First().ScaleFactor = value;
                }
                catch { }
            }
        }

        public int TargetPort
        {
            get
            {
                try
                {
                    return acq.TargetPort;
                }
                catch { }
                return 0;
            }
        }
    }
}
