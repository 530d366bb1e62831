namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// Collects the data of a chart layer again from a new anchor time (a ghost of the live
    /// data): it holds a display group of the scope client bound to the channels of the layer and
    /// hands on the frames of that group.
    /// </summary>
    public class RepeatDataCollector : AnchorTimeBase
    {
        private DisplayGroup displayGroup;
        private bool showFullGraph;

        public RepeatDataCollector()
        {
            Name = "Repeat Data Collector";
            Suffix = ".svrdc";
        }

        public RepeatDataCollector(RepeatDataCollector org)
            : base(org)
        {
            showFullGraph = org.showFullGraph;
        }

        /// <summary>
        /// The display group that collects the data; null while the chart is not connected.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public DisplayGroup DisplayGroup
        {
            get { return displayGroup; }
            internal set
            {
                if (displayGroup != value)
                {
                    if (displayGroup != null)
                    {
                        displayGroup.DisplayEvent -= DisplayGroup_DisplayEvent;
                    }
                    displayGroup = value;
                    if (displayGroup != null)
                    {
                        displayGroup.DisplayEvent += DisplayGroup_DisplayEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Whether the collector shows the whole graph from its anchor on rather than the width
        /// of the chart.
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("RepeatDataCollector.ShowFullGraph")]
        [ResourceDescription("RepeatDataCollector.ShowFullGraph")]
        public bool ShowFullGraph
        {
            get { return showFullGraph; }
            set
            {
                if (showFullGraph != value)
                {
                    Change(nameof(ShowFullGraph), showFullGraph, value, v =>
                    {
                        showFullGraph = v;
                        ShowFullGraphChanged?.Invoke(this, EventArgs.Empty);
                        RaisePropertyChanged(nameof(ShowFullGraph), true);
                    });
                }
            }
        }

        public event EventHandler ShowFullGraphChanged;

        /// <summary>
        /// The frames of the display group.
        /// </summary>
        public event EventHandler<DisplayFrameEventArgs> DataEvent;

        /// <summary>
        /// Asks the chart whether data from the anchor time can be shown live.
        /// </summary>
        internal Func<long, bool> CanShowLiveData;

        /// <summary>
        /// Asks the chart whether its display shows the time of the collector.
        /// </summary>
        internal Func<bool> IsInsideDisplay;

        /// <summary>The display width is to be set again.</summary>
        internal bool NeedDWUpdate { get; set; }

        /// <summary>The display group is to be moved to the chart's position again.</summary>
        internal bool NeedDGPositionUpdate { get; set; }

        /// <summary>The display is to be fetched again.</summary>
        internal bool NeedGetDisplay { get; set; }

        private void DisplayGroup_DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            DataEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Binds the channels of a channel of the layer to the display group.
        /// </summary>
        internal void Bind(IEnumerable<ClientChannel> channels, int sampleTimePrioIndex)
        {
            if (channels != null)
            {
                DisplayGroup?.BindChannel(channels, sampleTimePrioIndex);
                NeedDWUpdate = true;
            }
        }

        internal void Unbind(IEnumerable<ClientChannel> channels, int sampleTimePrioIndex)
        {
            if (channels != null)
            {
                DisplayGroup?.UnbindChannel(channels, sampleTimePrioIndex);
            }
        }

        /// <summary>
        /// Fetches the display of the group at its position.
        /// </summary>
        internal void GetDisplay()
        {
            NeedGetDisplay = false;
            DisplayGroup?.GetDisplay();
        }

        /// <summary>
        /// Moves the display group to the time; false while there is none.
        /// </summary>
        internal bool SetDGPosition(long time)
        {
            if (DisplayGroup == null)
            {
                return false;
            }
            NeedDGPositionUpdate = false;
            DisplayGroup.Goto(time);
            return true;
        }

        /// <summary>
        /// Starts the display group live when the chart can show the anchor time live.
        /// </summary>
        internal void StartLiveGhost()
        {
            if (DisplayGroup != null && (CanShowLiveData?.Invoke(AnchorTimestamp) ?? false))
            {
                DisplayGroup.StartDisplay();
            }
        }

        /// <summary>
        /// Sets the width of the display group that is visible in the chart.
        /// </summary>
        internal void UpdateVisibleDisplayWidth(long width)
        {
            if (DisplayGroup != null)
            {
                DisplayGroup.VisibleDisplayWidth = width;
            }
            NeedDWUpdate = false;
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is RepeatDataCollector source)
            {
                showFullGraph = source.showFullGraph;
            }
        }
    }
}
