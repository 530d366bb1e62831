/*
 * Keeps the export time span within the recorded span and in sync with a rectangle on an overview
 * chart. The constructor reads the record bounds from the scope client once. The export start and
 * end setters clamp to those bounds, push the other end along when they cross, and raise
 * ExportTimesChanged when the new value differs from the last known rectangle edge.
 * OverviewRectangleResized records the rectangle edges first. The string properties format and
 * parse the same times, and ShowArrayBarInfo depends on the channels passed in.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using System.Windows;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class TimeSelectorVM:UserControlViewModelBase
    {

        /// <summary>
        /// Only reachable through the public constructor, which chains to it.
        /// </summary>
        private TimeSelectorVM() : base("Time") 
        {
            functionality = 2;
            this.CanNext = true;
            this.InformationText = "Select the timespan to export by resizing rectangle or enter start- and endtime.";
        }


        private ScopeViewControl scope;
        private long recordEndTime;
        private long recordStartTime;
        private long rectangleStartTime;
        private long rectangleEndTime;
        
        public TimeSelectorVM(ScopeViewControl scope, IEnumerable<IScopeChannel> Channels) : this()
        {
            this.scope = scope;
            // The record bounds must be set before the export setters below, because those setters
            // clamp to them.
            recordStartTime = this.scope.ScopeClient.StartTime;
            recordEndTime = this.scope.ScopeClient.EndTime;

            // The rectangle edges start at the record bounds, matching the initial export span.
            rectangleStartTime = recordStartTime;
            rectangleEndTime = recordEndTime;
            this.RecordStartString = TimeNDateConversions.DateToDMYHMSF(this.scope.ScopeClient.StartTime);
            this.RecordEndString = TimeNDateConversions.DateToDMYHMSF(this.scope.ScopeClient.EndTime);

            // While the end is still 0, setting the start makes the start setter pull the end up
            // to the same value. The next line then moves the end to the record end.
            this.ExportStartTime = this.scope.ScopeClient.StartTime;
            this.ExportEndTime = this.scope.ScopeClient.EndTime;

            this.oldExportEndTime = this.ExportEndTime;
            this.oldExportStartTime = this.ExportStartTime;

            this.RefreshCurrentView(Channels);
        }

        private long exportStartTime;
        public long ExportStartTime
        {
            get
            {
                return this.exportStartTime;
            }
            set
            {
                // Zero is ignored, so 0 cannot be used to clear the time.
                if (value == 0)
                    return;
                
                // Example: with a record span of 100 to 200, 250 becomes 200 and 50 becomes 100.
                if (value > this.recordEndTime)
                    value = this.recordEndTime;

                if (value < this.recordStartTime)
                    value = this.recordStartTime;

                if (exportStartTime != value)
                {
                    this.exportStartTime = value;
                    this.RaisePropertyChanged("ExportStartTime");
                    this.RaisePropertyChanged("ExportStartString");

                    // Example: with the end at 150, setting the start to 180 pushes the end to
                    // 180. The end setter then raises ExportTimesChanged with 180 and 180 if the
                    // rectangle end differs, and this setter's else branch is skipped.
                    if(value > ExportEndTime)
                    {
                        ExportEndTime = value;
                    }
                    else if (exportStartTime != rectangleStartTime)
                    {
                        // Storing the value as the rectangle edge stops the same value from being
                        // sent again.
                        this.rectangleStartTime = this.exportStartTime;
                        if(this.ExportTimesChanged != null)
                            ExportTimesChanged(this, new OverViewRectangleChangedEventArgs(this.ExportStartTime, this.ExportEndTime));
                    }
                }
            }
        }

        private long exportEndTime;
        public long ExportEndTime
        {
            get
            {
                return this.exportEndTime;
            }
            set
            {
                if (value == 0)
                    return;
                
                if (value > this.recordEndTime)
                    value = this.recordEndTime;

                if (value < this.recordStartTime)
                    value = this.recordStartTime;

                if (exportEndTime != value)
                {
                    this.exportEndTime = value;
                    this.RaisePropertyChanged("ExportEndTime");
                    this.RaisePropertyChanged("ExportEndString");
                    // Mirrors the start setter: an end earlier than the start pulls the start back
                    // to it.
                    if(value < ExportStartTime)
                    {
                        ExportStartTime = value;
                    }
                    else if (exportEndTime != rectangleEndTime)
                    {
                        this.rectangleEndTime = this.exportEndTime;
                        if (this.ExportTimesChanged != null)
                            ExportTimesChanged(this, new OverViewRectangleChangedEventArgs(this.ExportStartTime, this.ExportEndTime));
                    }
                }
            }
        }

        private string recordStartString;

        public string RecordStartString
        {
            get { return recordStartString; }
            set 
            {
                if (recordStartString != value)
                {
                    this.recordStartString = value;
                    this.RaisePropertyChanged("RecordStartString");
                }
            }
        }

        private string recordEndString;

        public string RecordEndString
        {
            get { return recordEndString; }
            set 
            {
                if (recordEndString != value)
                {
                    this.recordEndString = value;
                    this.RaisePropertyChanged("RecordEndString");
                }
            }
        }

        /// <summary>
        /// Times are file times, because the setter converts parsed dates with ToFileTime.
        /// </summary>
        public string ExportStartString
        {
            get
            {
                return TimeNDateConversions.DateToDMYHMSF(this.ExportStartTime);
            }
            set
            {
                // Text equal to the current formatted time is ignored, and text that fails to
                // parse leaves the time unchanged. A parsed time outside the record span is
                // clamped by ExportStartTime.
                if (TimeNDateConversions.DateToDMYHMSF(this.ExportStartTime) != value)
                {
                    DateTime newTime;
                    if (TimeNDateConversions.TryParseDate(value, out newTime))
                        this.ExportStartTime = newTime.ToFileTime();

                }
            }
        }

        public string ExportEndString
        {
            get
            {
                return TimeNDateConversions.DateToDMYHMSF(this.ExportEndTime);
            }
            set
            {
                if (TimeNDateConversions.DateToDMYHMSF(this.ExportEndTime) != value)
                {
                    DateTime newTime;
                    if (TimeNDateConversions.TryParseDate(value, out newTime))
                        this.ExportEndTime = newTime.ToFileTime();
                }
            }
        }

        private Visibility showArrayBarInfo;

        public Visibility ShowArrayBarInfo
        {
            get { return showArrayBarInfo; }
            set 
            {
                if (showArrayBarInfo != value)
                {
                    this.showArrayBarInfo = value;
                    this.RaisePropertyChanged("ShowArrayBarInfo");
                }
            }
        }

        

        /// <summary>
        /// The parameterless override does nothing; the channel-based overload below does the work.
        /// </summary>
        public override void RefreshCurrentView()
        {
            
        }

        /// <summary>
        /// Stays visible only while every channel is a non-XY array channel without forced
        /// oversampling. An empty channel list leaves it visible.
        /// </summary>
        public void RefreshCurrentView(IEnumerable<IScopeChannel> Channels)
        {
            ShowArrayBarInfo = Visibility.Visible;

            foreach (IScopeChannel iChannel in Channels)
            {
                if ((iChannel is IScopeXYChannel) ||
                    !iChannel.Acquisition.IsArray ||
                    iChannel.Acquisition.ForceOversampling)
                {
                    ShowArrayBarInfo = Visibility.Hidden;
                    return;
                }
            }
        }

        public override void ResetToOldState()
        {
            // Restores the start before the end, so the start setter may move the end first; the
            // following line then sets the saved end.
            this.ExportStartTime = this.oldExportStartTime;
            this.ExportEndTime = this.oldExportEndTime;
        }

        private long oldExportStartTime;
        private long oldExportEndTime;
        protected override void SaveCurrentState()
        {
            this.oldExportStartTime = this.ExportStartTime;
            this.oldExportEndTime = this.ExportEndTime;
        }

        internal event EventHandler<OverViewRectangleChangedEventArgs> ExportTimesChanged;

        internal void OverviewRectangleResized(object sender, OverViewRectangleChangedEventArgs e)
        {
            // The rectangle edges are updated before the export setters run. As long as the values
            // need no clamping and do not cross the current end, those setters find no difference
            // and raise no ExportTimesChanged back to the chart.
            rectangleStartTime = e.RectangleStart;
            rectangleEndTime = e.RectangleEnd;

            this.ExportStartTime = e.RectangleStart;
            this.ExportEndTime = e.RectangleEnd;
        }
    }
}
