namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// A chart that shows single values of its channels (bars, digital states, events) rather
    /// than curves: each frame hands its values to the channels and channel layers as they come.
    /// </summary>
    public abstract class SingleValuesChart : ConnectableChart
    {
        protected SingleValuesChart()
        {
        }

        protected SingleValuesChart(SingleValuesChart org)
            : base(org)
        {
        }

        long _preferredSendTime;
        internal long PreferredSendTime
        {
            get { return _preferredSendTime; }
            set
            {
                if (_preferredSendTime != value)
                {
                    _preferredSendTime = value;
                    if (DisplayGroupChart != null)
                        DisplayGroupChart.Preferred_send_time = value;
                }
            }
        }

        /// <summary>
        /// Gives a channel style a position style when it has none.
        /// </summary>
        protected void AddPositionStyle(ChannelStyle style)
        {
            if (!System.Linq.Enumerable.Any(style.SubMember, x => x is ChartPositionStyle))
                style.AddMember(new ChartPositionStyle());
        }

        protected override long SetDisplayWidth(DisplayGroup displayGroup)
        {
            long displayWidth = DisplayWidth;
            if (displayGroup != null)
            {
                displayWidth = displayGroup.SetDisplayWidth(displayWidth, Resolution);
            }
            return displayWidth;
        }

        protected override void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, Channel channel)
        {
            channel.AddSingleData(new AddDataSingleEventArgs(frame, direction, clearDisplay, -1));
        }

        protected override void AddDataToChannelLayer(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, ChannelLayer channelLayer)
        {
            channelLayer.AddSingleData(new AddDataSingleEventArgs(frame, direction, clearDisplay, -1));
        }
    }
}
