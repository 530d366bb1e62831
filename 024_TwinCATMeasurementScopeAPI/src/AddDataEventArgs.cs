using System;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides information when new data are provided by Automation Device via ADS.
    /// Available options:
    /// -in time axis mode "Y(t)" new data values can arrive in forward or reverse order
    /// -in the X axis mode "X(Y)" the data must be provided in order of the X-axis values - reverse order will not be supported
    /// </summary>
    public abstract class AddDataEventArgs : EventArgs
    {
        /// <summary>
        /// Provides data to add on display.
        /// </summary>
        public DisplayFrameEventArgs.ChannelFrame Frame
        {
            get;
            private set;
        }

        /// <summary>
        /// Pass direction of data arrival: forward or reverde order
        /// Reverse order is available only in "time axis mode"
        /// </summary>
        public Direction Direction
        {
            get;
            private set;
        }

        /// <summary>
        /// If true external client have to clear the display before adding new data.
        /// </summary>
        public bool ClearDisplayBeforeAdd
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates instance of Arguments for adding data.
        /// </summary>
        /// <param name="Frame">Getting the data.</param>
        /// <param name="Direction">Direction of data</param>
        /// <param name="ClearDisplayBeforeAdd">If true client have to clear the display before adding new data.</param>
        public AddDataEventArgs(DisplayFrameEventArgs.ChannelFrame Frame, Direction Direction, bool ClearDisplayBeforeAdd, int SourceID = -1)
        {
            // Every value is fixed here; the private setters keep it unchanged for all handlers of
            // the event.
            this.Frame = Frame;
            this.Direction = Direction;
            this.ClearDisplayBeforeAdd = ClearDisplayBeforeAdd;
            // SourceID defaults to -1 when the caller passes none.
            this.SourceID = SourceID;
        }

        /// <summary>
        /// Gets the id of the source that triggered this event.
        /// </summary>
        public int SourceID
        {
            get;
            private set;
        }
    }
    
    /// <summary>
    /// Provides Y(t) specific information when new data are provided by Automation Device via ADS.
    /// </summary>
    public class AddDataYTEventArgs : AddDataEventArgs
    {
        /// <summary>
        /// Start of the visible(displayed) range in time axis
        /// </summary>
        public long DisplayStartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// End of the visible(displayed) range in time axis
        /// </summary>
        public long DisplayEndTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates Y(t) specific event argument for adding new data
        /// </summary>
        /// <param name="Frame">Getting the data.</param>
        /// <param name="Direction">Direction of data</param>
        /// <param name="ClearDisplayBeforeAdd">If true client have to clear the display before adding new data.</param>
        /// <param name="DisplayStartTime">Start of the visible(displayed) range in time axis</param>
        /// <param name="DisplayEndTime">End of the visible(displayed) range in time axis</param>
        public AddDataYTEventArgs(DisplayFrameEventArgs.ChannelFrame Frame, Direction Direction, bool ClearDisplayBeforeAdd, long DisplayStartTime, long DisplayEndTime, int SourceID = -1)
            : base(Frame, Direction, ClearDisplayBeforeAdd, SourceID)
        {
            // Start and end of the visible range are stored exactly as passed; nothing here checks
            // that start is before end.
            this.DisplayStartTime = DisplayStartTime;
            this.DisplayEndTime = DisplayEndTime;
        }
    }

    /// <summary>
    /// Provides X(Y) specific information when new data are provided by Automation Device via ADS.
    /// </summary>
    public class AddDataXYEventArgs : AddDataYTEventArgs
    {
        /// <summary>
        /// If the display is larger than number of values which has to be created to plot the diagram there will be more than one value clustered.
        /// That means you have to cluster this many values togehter in x direction.
        /// </summary>
        public long SamplesPerDisplay
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates X(Y) specific event argument for adding new data
        /// </summary>
        /// <param name="Frame">Getting the data.</param>
        /// <param name="Direction">Direction of data</param>
        /// <param name="ClearDisplayBeforeAdd">If true client have to clear the display before adding new data.</param>
        /// <param name="DisplayStartTime">Start of the visible(displayed) range in time axis</param>
        /// <param name="DisplayEndTime">End of the visible(displayed) range in time axis</param>
        /// <param name="SamplesPerDisplay">If the display is larger than number of values which has to be created to plot the diagram there will be more than one value clustered</param>
        public AddDataXYEventArgs(DisplayFrameEventArgs.ChannelFrame Frame, Direction Direction, bool ClearDisplayBeforeAdd, long DisplayStartTime, long DisplayEndTime, long SamplesPerDisplay, int SourceID = -1)
            : base(Frame, Direction, ClearDisplayBeforeAdd, DisplayStartTime, DisplayEndTime,SourceID)
        {
            // The number of values to cluster together in x direction, stored as passed without a
            // range check.
            this.SamplesPerDisplay = SamplesPerDisplay;
        }
    }

    /// <summary>
    /// Provides Single View(X(t) where t is array index) specific information when new data are provided by Automation Device via ADS.
    /// </summary>
    public class AddDataSingleEventArgs : AddDataEventArgs
    {
        /// <summary>
        /// Creates Single View specific event argument for adding new data
        /// </summary>
        /// <param name="Frame">Getting the data.</param>
        /// <param name="Direction">Direction of data</param>
        /// <param name="ClearDisplayBeforeAdd">If true client have to clear the display before adding new data.</param>
        public AddDataSingleEventArgs(DisplayFrameEventArgs.ChannelFrame Frame, Direction direction, bool ClearDisplayBeforeAdd, int SourceID = -1)
            : base(Frame, direction, ClearDisplayBeforeAdd, SourceID)
        {
        }
    }

    /// <summary>
    /// Provides Array Bar View(X(t) where t is array index) specific information when new data are provided by Automation Device via ADS.
    /// </summary>
    public class AddDataArrayBarEventArgs : AddDataEventArgs
    {
        /// <summary>
        /// Creates Array Bar View specific event argument for adding new data
        /// </summary>
        /// <param name="Frame">Getting the data.</param>
        /// <param name="Direction">Direction of data</param>
        /// <param name="ClearDisplayBeforeAdd">If true client have to clear the display before adding new data.</param>
        public AddDataArrayBarEventArgs(DisplayFrameEventArgs.ChannelFrame Frame, Direction direction, bool ClearDisplayBeforeAdd, int SourceID = -1)
            : base(Frame, direction, ClearDisplayBeforeAdd, SourceID)
        {
        }
    }
}
