/*
 * Event argument types that carry display data and trigger notifications from the scope client to
 * its listeners. DisplayFrameEventArgs holds a time window, a few flags and a list of ChannelFrame
 * values. Each ChannelFrame takes one of three forms, chosen by its constructor: one channel over
 * time, an x/y channel pair, or a bundle of SingleChannelFrame objects keyed by channel. The ghost
 * variant copies another argument's flags and times and reuses that argument's list object. The
 * marker, image and trigger-release arguments only carry the values handed to their constructors.
 */
namespace TwinCAT.Scope2.ScopeClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Display data frame interface argument
    /// </summary>
    public class DisplayFrameEventArgs : EventArgs
    {
        public long StartRecordTime = 0;
        public long EndTime = 0;
        public long DisplayStartTime = 0;

        /// <summary>
        /// the flag to indicate if the restore direction has been changed at the client.
        /// </summary>
        public bool Forward;
        /// <summary>
        /// The flag that indicates that the DisplayFrameEventArgs will only contains the display time parameters
        /// </summary>
        public bool RefreshTimeOnly;
        public bool ClearDisplay;
        public List<ChannelFrame> ChannelFrames;

        internal DisplayFrameEventArgs(bool forward, bool refreshTimeOnly, bool clearDisplay, long StartTime, long EndTime, long DisplayStartTime)
        {
            Forward = forward;
            RefreshTimeOnly = refreshTimeOnly;

            // The StartTime parameter is stored in StartRecordTime, so the field and parameter
            // names differ; the constructor overwrites all three zero initializers.
            StartRecordTime = StartTime;
            this.EndTime = EndTime;
            this.DisplayStartTime = DisplayStartTime;
            ClearDisplay = clearDisplay;
            

            // ChannelFrames is allocated only for full frames; when refreshTimeOnly is true it
            // stays null, so consumers must check RefreshTimeOnly or null before iterating.
            if (!refreshTimeOnly)
            {
                ChannelFrames = new List<ChannelFrame>();
            }
        }

        /// <summary>
        /// This struct holds a single channel frame, from which the display will be created in the  display environment.
        /// Thus it uses primitive datatypes and structures.
        /// </summary>
        public struct ChannelFrame
        {
            /// <summary>
            /// Channel holds the y channel, or the only channel; the two x fields are filled only
            /// by the x/y and bundle constructors.
            /// </summary>
            public ClientChannel Channel;
            public List<object> Values;
            public List<Int64> Times;
            
            public List<object> xValues;
            public ClientChannel xChannel;

            public double[] MinScale;
            public double[] MaxScale;

            public double[] xMinScale;
            public double[] xMaxScale;

            public bool ValidMinMax;
            /// <summary>
            /// A default(ChannelFrame) has a null Channel and so reads as empty, as does a bundle
            /// built with a null yChannel.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return Channel == null;
                }
            }

            public ReadOnlyCollection<ClientChannel> SortedChannels { get; }

            public ReadOnlyDictionary<ClientChannel, SingleChannelFrame> SingleFrames { get; }

            /// <summary>
            /// Single-channel time-series form: the x-side lists and channel are null, while
            /// xMinScale and xMaxScale become one-element arrays holding 0 rather than null.
            /// SingleFrames and SortedChannels stay null, so the indexer returns null for every
            /// channel.
            /// </summary>
            internal ChannelFrame(ClientChannel Channel, List<Int64> Times, List<object> Values, double[] minScale, double[] maxScale, bool validMinMax)
            {
                MinScale = minScale;
                MaxScale = maxScale;
                this.Channel = Channel;
                this.Times = Times;
                this.Values = Values;
                xValues = null;
                xChannel = null;
                xMaxScale = new double[1];
                xMinScale = new double[1];
                ValidMinMax = validMinMax;
                SingleFrames = null;
                SortedChannels = null;

            }

            /// <summary>
            /// x/y form: Times defaults to null unless the caller passes a timeline, so consumers
            /// of this form cannot assume timestamps exist.
            /// </summary>
            internal ChannelFrame(ClientChannel xChannel, ClientChannel yChannel, List<object> xValues, List<object> yValues, double[] minScale, double[] maxScale, double[] xMinScale, double[] xMaxScale, bool validMinMax, List<Int64> Times = null)
            {
                MinScale = minScale;
                MaxScale = maxScale;
                this.xMaxScale = xMaxScale;
                this.xMinScale = xMinScale;
                this.Channel = yChannel;
                this.xChannel = xChannel;
                this.Values = yValues;
                this.xValues = xValues;
                this.Times = Times;
                ValidMinMax = validMinMax;
                SingleFrames = null;
                SortedChannels = null;
            }

            /// <summary>
            /// Bundle form: the frames are keyed by channel, so Dictionary.Add throws on a null or
            /// repeated channel. singleFrames[0] requires a non-empty list. Times and ValidMinMax
            /// are taken from that first frame only.
            /// </summary>
            internal ChannelFrame(List<SingleChannelFrame> singleFrames, ClientChannel xChannel, ClientChannel yChannel)
            {
                var d = new Dictionary<ClientChannel, SingleChannelFrame>();
                foreach (var frame in singleFrames)
                {
                    d.Add(frame.Channel, frame);
                }

                SingleFrames = new ReadOnlyDictionary<ClientChannel, SingleChannelFrame>(d);
                // SortedChannels keeps the order of the input list, not a sorted order, and
                // FirstChannel and FirstFrame rely on that order.
                SortedChannels = singleFrames.Select(x => x.Channel).ToList().AsReadOnly();
                Times = singleFrames[0].Times;

                Channel = yChannel;
                this.xChannel = xChannel;
                // Values and scales are looked up with == against yChannel and xChannel. A channel
                // that is absent from the bundle leaves its values and both scale arrays null. For
                // example, if only the y channel is present, xValues, xMinScale and xMaxScale are
                // null.
                Values = singleFrames.FirstOrDefault(x => x.Channel == yChannel)?.Values ?? null;
                xValues = singleFrames.FirstOrDefault(x => x.Channel == xChannel)?.Values ?? null;
                ValidMinMax = singleFrames[0].ValidMinMax;
                
                MinScale = singleFrames.FirstOrDefault(x => x.Channel == yChannel)?.MinScale ?? null;
                MaxScale = singleFrames.FirstOrDefault(x => x.Channel == yChannel)?.MaxScale ?? null;

                xMinScale = singleFrames.FirstOrDefault(x => x.Channel == xChannel)?.MinScale ?? null;
                xMaxScale = singleFrames.FirstOrDefault(x => x.Channel == xChannel)?.MaxScale ?? null;

            }

            /// <summary>
            /// Returns null instead of throwing when there is no bundle, the channel is null or the
            /// channel is not in the bundle.
            /// </summary>
            public SingleChannelFrame this[ClientChannel channel]
            {
                get
                {
                    if (SingleFrames != null && channel != null && SingleFrames.ContainsKey(channel))
                    {
                        return SingleFrames[channel];
                    }
                    else
                    {
                        return null;
                    }

                }
            }

            public ClientChannel FirstChannel()
            {
                return SortedChannels.FirstOrDefault();
            }

            /// <summary>
            /// Because keys are unique, this returns the same object that was first in the list
            /// passed to the bundle constructor.
            /// </summary>
            public SingleChannelFrame FirstFrame()
            {
                if (SingleFrames.TryGetValue(SortedChannels.FirstOrDefault(), out SingleChannelFrame singleChannelFrame))
                {
                    return singleChannelFrame;
                }
                return null;
            }

        }
    }

    /// <summary>
    /// This class holds a single channel frame.
    /// </summary>
    public class SingleChannelFrame
    {
        /// <summary>
        /// Stores the given list and array references as they are. Only Times and Values can be
        /// replaced later, and only by internal code.
        /// </summary>
        public SingleChannelFrame(ClientChannel Channel, List<Int64> Times, List<object> Values, double[] MinScale, double[] MaxScale, bool ValidMinMax)
        {
            this.Channel = Channel;
            
            this.Times = Times;
            this.Values = Values;
            this.MinScale = MinScale;
            this.MaxScale = MaxScale;
            this.ValidMinMax = ValidMinMax;
        }
        public ClientChannel Channel { get; }

        public List<Int64> Times { get; internal set; }
        public List<object> Values { get; internal set; }
        public double[] MinScale { get; }
        public double[] MaxScale { get; }
        public bool ValidMinMax { get; }
    }

    /// <summary>
    /// Display data frame interface argument for ghosting plot
    /// </summary>
    public class DisplayFrameGhostEventArgs : DisplayFrameEventArgs
    {
        /// <summary>
        /// The constructor never sets this, so it stays 0 until a caller assigns it.
        /// </summary>
        public int GhostCount = 0;
        /// <summary>
        /// The base constructor allocates a fresh list when RefreshTimeOnly is false, and the next
        /// line replaces it with the source's list. Both arguments then share one list object, so
        /// adding a frame to either changes both.
        /// </summary>
        public DisplayFrameGhostEventArgs(DisplayFrameEventArgs displayFrameEventArgs) : base(displayFrameEventArgs.Forward, displayFrameEventArgs.RefreshTimeOnly, displayFrameEventArgs.ClearDisplay, displayFrameEventArgs.StartRecordTime, displayFrameEventArgs.EndTime, displayFrameEventArgs.DisplayStartTime)
        {
            this.ChannelFrames = displayFrameEventArgs.ChannelFrames;
        }
    }

    public class MarkerFrameEventArgs : EventArgs
    {
        public struct MarkerFrame
        {
            public DisplayGroupMarker Marker;
            public List<object> Values;
            public List<ClientChannel> Channels;
            public List<Int64> Timestamps;

        }

        private List<MarkerFrame> markerFrames;

        /// <summary>
        /// The list reference is kept as passed, without a copy.
        /// </summary>
        public MarkerFrameEventArgs(List<MarkerFrame> markerFrames)
        {
            this.MarkerFrames = markerFrames;
        }

        public List<MarkerFrame> MarkerFrames
        {
            get { return markerFrames; }
            set { markerFrames = value; }
        }
    }

    /// <summary>
    /// The timestamp and path can be set only through the constructor.
    /// </summary>
    public class ReleasedImageArgs : EventArgs
    {
        public ReleasedImageArgs(long timestamp, string imagePath)
        {
            TimeStamp = timestamp;
            ImagePath = imagePath;
        }

        public long TimeStamp { get; private set; }
        public string ImagePath { get; private set; }
    }

    /// <summary>
    /// Identifies which trigger set was released and at what time. The release time comes from the
    /// set's ReleaseTime at the moment its event fires.
    /// </summary>
    public class SingleTriggerReleasedEventArgs : EventArgs
    {
        public TcAdsScopeClientSingleTriggerSet Releaser;
        public long Timestamp;
        public SingleTriggerReleasedEventArgs(TcAdsScopeClientSingleTriggerSet releaser, long timestamp)
        {
            Releaser = releaser;
            Timestamp = timestamp;
        }
    }
}
