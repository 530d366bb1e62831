using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using System.Windows.Forms;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    #region ScopeViewControlXYAxis
    /// <summary>
    /// Scope view xy axis
    /// </summary>
    [Serializable]
    public class ScopeViewControlXYAxis : ScopeViewControlYAxis, IScopeXYAxis
    {
        #region Members
        /// <summary>
        /// YAxis for xy channels as x values
        /// </summary>
        public ScopeViewControlYAxis DependentXAxis;
        #endregion

        /// <summary>
        /// Default construction by chart parent
        /// </summary>
        /// <param name="chart"></param>
        public ScopeViewControlXYAxis(ScopeViewControlChart chart) : base(chart, Orientation.Vertical)
        {
            // The horizontal partner is a plain y axis turned sideways; it carries the x values of
            // every channel pair on this axis.
            DependentXAxis = new ScopeViewControlYAxis(chart, Orientation.Horizontal);
            DependentXAxis.ChartAxis.LabelFormatType = LabelFormatType.NumericNonScientific;
            DependentXAxis.ParentChart = chart;
            DependentXAxis.Title = Title;
            DependentXAxis.Selected += new System.EventHandler(this.DependentXAxis_Selected);
            // prepare channel lists
            if (channels == null)
            {
                // Subscribing here makes each added channel hook its DisabledChanged event, so
                // enabledChannels follows later disable and enable changes.
                channels = new EventList<ScopeViewControlChannel>();
                channels.ContentChanged += new System.EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(channels_ContentChanged);
            }
            else
            {
                // A base constructor may already have created the lists; clearing them starts this
                // axis with no channels in either list.
                channels.Clear();
            }
            if(enabledChannels == null)
            {
                enabledChannels = new EventList<ScopeViewControlChannel>();
            }
            else
            {
                enabledChannels.Clear();
            }
            // default aspect ratio
            AspectRatioScaling = "1:1";
            // ScaleMode handler
            this.Style.ScaleModeChanged += new System.EventHandler(this.ScaleModeChanged);
            // Both styles share one handler, which tells the axes apart by sender, so the vertical
            // and the horizontal mode can each be checked.
            this.DependentXAxis.Style.ScaleModeChanged += new System.EventHandler(this.ScaleModeChanged);
            // Run once for each style so that a mode already set to AspectRatioY takes the
            // autoscale and factor settings straight away.
            this.ScaleModeChanged(this.Style, EventArgs.Empty);
            this.ScaleModeChanged(this.DependentXAxis.Style, EventArgs.Empty);
            // no logarithmic
            this.Style.LogarithmicChanged += new System.EventHandler(this.Style_LogarithmicChanged);
            this.DependentXAxis.Style.LogarithmicChanged += new System.EventHandler(this.Style_LogarithmicChanged);
        }
        /// <summary>
        /// Construct a control axis from API based axis
        /// </summary>
        /// <param name="ixyAxis">API axis</param>
        public ScopeViewControlXYAxis(IScopeXYAxis ixyAxis) : base(ixyAxis, Orientation.Vertical)
        {
            // The partner is built from the API axis's own partner, so its scaling settings carry
            // over; the name is then copied from this axis.
            DependentXAxis = new ScopeViewControlYAxis(ixyAxis.DependentXAxis, Orientation.Horizontal);
            // automatic name of dependent y axis
            DependentXAxis.Name = Name;
            // parent chart
            DependentXAxis.ParentChart = ParentChart;
            // A chart axis may only exist after the parent chart is set, so the label format is
            // set again whenever the parent changes.
            DependentXAxis.ParentChartChanged += new System.EventHandler(DependentXAxis_ParentChartChanged);
            // dependent handler
            DependentXAxis.Selected += new System.EventHandler(this.DependentXAxis_Selected);
            // get xy channels
            XYChannels = ixyAxis.XYChannels;
            // aspect ratio
            AspectRatioScaling = ixyAxis.AspectRatioScaling;
            // ScaleMode handler
            this.Style.ScaleModeChanged += new System.EventHandler(this.ScaleModeChanged);
            this.DependentXAxis.Style.ScaleModeChanged += new System.EventHandler(this.ScaleModeChanged);
            // As in the chart constructor, apply any AspectRatioY mode that came in with the
            // imported styles.
            this.ScaleModeChanged(this.Style, System.EventArgs.Empty);
            this.ScaleModeChanged(this.DependentXAxis.Style, System.EventArgs.Empty);
            // no logarithmic
            this.Style.LogarithmicChanged += new System.EventHandler(this.Style_LogarithmicChanged);
            this.DependentXAxis.Style.LogarithmicChanged += new System.EventHandler(this.Style_LogarithmicChanged);
        }
        /// <summary>
        /// ParentChart for dependent axis has changed
        /// </summary>
        /// <param name="sender">dependent axis</param>
        /// <param name="e">no event args</param>
        void DependentXAxis_ParentChartChanged(object sender, EventArgs e)
        {
            // ChartAxis is null while the axis has no chart; the format then has to wait for the
            // next parent change.
            if (DependentXAxis.ChartAxis != null)
            {
                DependentXAxis.ChartAxis.LabelFormatType = LabelFormatType.NumericNonScientific;
            }
        }
        /// <summary>
        /// Create new empty channel pair
        /// </summary>
        /// <returns>channel</returns>
        public ScopeViewControlXYChannel NewChannelPair()
        {
            // Throws unless the scope runs one of the listed product levels; an empty pair is only
            // allowed there and only in CONFIG state.
            ParentChart.ParentScope.ValidateFeature("Add new empty channel", new Scope2ProductLevel[] { Scope2ProductLevel.BASE
                , Scope2ProductLevel.BASE
                , Scope2ProductLevel.PROFESSIONAL
                , Scope2ProductLevel.PROFESSIONAL
                , Scope2ProductLevel.ULTIMATE });
            if (ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
            {
                throw new ScopeStateException(ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
            }
            ScopeViewControlXYChannel newChannel = new ScopeViewControlXYChannel(this);
            // Adding to channels raises ContentChanged, which hooks the disabled handler of the
            // new channel.
            channels.Add(newChannel);
            // not within general newchannel event, because import does not use it
            EnabledChannels.Add(newChannel);
            newChannel.ParentAxis = this;
            UnsavedChanges = true;
            return newChannel;
        }
        /// <summary>
        /// Create new channel pair
        /// </summary>
        /// <param name="iChan">scope channel to be added</param>
        /// <returns>scope view control channel</returns>
        public ScopeViewControlXYChannel NewChannelPair(IScopeXYChannel iChan)
        {
            ScopeViewControlXYChannel newChannel = new ScopeViewControlXYChannel(iChan);
            channels.Add(newChannel);
            // not within general newchannel event, because import does not use it
            EnabledChannels.Add(newChannel);
            newChannel.ParentAxis = this;
            UnsavedChanges = true;
            return newChannel;
        }
        /// <summary>
        /// Create new channel pair
        /// </summary>
        /// <param name="iChan">scope channel to be added</param>
        /// <param name="xSymbol">x symbol information</param>
        /// <param name="ySymbol">y symbol information</param>
        /// <returns>scope view control channel</returns>
        public ScopeViewControlXYChannel NewChannelPair(IScopeXYChannel iChan, SymbolAcquisitionInfo xSymbol, SymbolAcquisitionInfo ySymbol)
        {
            // The symbol arguments are not used; the pair is built from iChan alone.
            ScopeViewControlXYChannel newChannel = new ScopeViewControlXYChannel(iChan);
            channels.Add(newChannel);
            // not within general newchannel event, because import does not use it
            EnabledChannels.Add(newChannel);
            newChannel.ParentAxis = this;
            UnsavedChanges = true;
            return newChannel;
        }


        #region IScopeXYAxis Members

        /// <summary>
        /// Scope dependent xaxis interface
        /// </summary>
        IScopeYAxis IScopeXYAxis.DependentXAxis
        {
            get { return DependentXAxis; }
            set
            {
                // Setting through the interface replaces the partner axis with a new horizontal one
                // and moves the selection, scale mode and logarithmic handlers to it, but without
                // the parent chart handler the constructor hooks.
                if (DependentXAxis != null)
                {
                    DependentXAxis.Selected -= new System.EventHandler(this.DependentXAxis_Selected);
                    DependentXAxis.Style.ScaleModeChanged -= new System.EventHandler(this.ScaleModeChanged);
                    DependentXAxis.Style.LogarithmicChanged -= new System.EventHandler(this.Style_LogarithmicChanged);
                }
                DependentXAxis = new ScopeViewControlYAxis(value, Orientation.Horizontal);
                DependentXAxis.Selected += new System.EventHandler(this.DependentXAxis_Selected);
                DependentXAxis.ParentChart = ParentChart;
                DependentXAxis.Style.ScaleModeChanged += new System.EventHandler(this.ScaleModeChanged);
                DependentXAxis.Style.LogarithmicChanged += new System.EventHandler(this.Style_LogarithmicChanged);
            }
        }
        #endregion

        #region TCScopeObject Members
        /// <summary>
        /// Name has changed
        /// </summary>
        protected internal override void OnNameChanged()
        {
            if (DependentXAxis != null)
            {
                // Keeps the partner's name in step; the check is needed because a base constructor
                // can raise this before the partner exists.
                DependentXAxis.Name = Name;
            }
            base.OnNameChanged();
        }
        #endregion

        #region XY data
        /// <summary>
        /// List of xy channels
        /// </summary>
        public List<IScopeXYChannel> XYChannels
        {
            get
            {
                List<IScopeXYChannel> channelList = new List<IScopeXYChannel>();
                // Returns a new list each call, so changes to it do not reach the axis.
                foreach (IScopeXYChannel chan in this.channels)
                {
                    channelList.Add(chan);
                }
                return channelList;
            }
            set
            {
                // Both lists are rebuilt from the given pairs; a null value throws in the loop
                // after the lists are already cleared.
                if (channels == null)
                {
                    channels = new EventList<ScopeViewControlChannel>();
                    channels.ContentChanged += new System.EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(channels_ContentChanged);
                }
                else
                {
                    channels.Clear();
                }
                if (enabledChannels == null)
                {
                    enabledChannels = new EventList<ScopeViewControlChannel>();
                }
                else
                {
                    enabledChannels.Clear();
                }
                foreach (IScopeXYChannel ixyChan in value)
                {
                    ScopeViewControlXYChannel newChan = new ScopeViewControlXYChannel(ixyChan);
                    channels.Add(newChan);
                    // only undisabled channels
                    if (!newChan.Acquisition.Disabled)
                    {
                        enabledChannels.Add(newChan);
                    }
                }
            }
        }

        /// <summary>
        /// aspect ratio string with spaces around colon
        /// </summary>
        private string aspectRatioScaling;
        /// <summary>
        /// X/Y increment ratio as a string
        /// </summary>
        public string AspectRatioScaling
        {
            get { return aspectRatioScaling; }
            set
            {
                // A null value throws in Split; any value without exactly one colon, with a part
                // that does not parse, or with a zero part is ignored and the old ratio is kept.
                if (aspectRatioScaling != value)
                {
                    string[] split = value.Split(new char[] { ':' });
                    if (split.Length == 2)
                    {
                        double aXRange, aYRange;
                        // conversion works
                        if (double.TryParse(split[0], out aXRange) && double.TryParse(split[1], out aYRange))
                        {
                            // both are non-zero
                            if (aXRange != 0.0 && aYRange != 0)
                            {
                                // The factors are each other's inverse; "2:1" gives ARfactorX 0.5
                                // and ARfactorY 2.
                                ARfactorX = aYRange / aXRange;
                                ARfactorY = aXRange / aYRange;
                                aspectRatioScaling = value;
                                // only when aspect ratio series is used give a notice
                                OnAspectRatioScalingChanged();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// aspect ratio range scaling factors
        /// </summary>
        private double ARfactorX, ARfactorY;
        /// <summary>
        /// event for aspect ratio changes
        /// </summary>
        public event EventHandler AspectRatioScalingChanged;
        /// <summary>
        /// raise an  event for aspect ratio changes
        /// </summary>
        protected void OnAspectRatioScalingChanged()
        {
            // apply factors if at least one axis is set to AspectRatio scaling
            if (Style.ScaleMode == ScaleModes.SynchronizeXY)
            {
                // The vertical axis takes ARfactorY and the horizontal partner ARfactorX, so each
                // scales against the other's range.
                Style.AspectRatioScaleFactor = ARfactorY;
            }
            if (DependentXAxis.Style.ScaleMode == ScaleModes.SynchronizeXY)
            {
                // dependent x axis is a customized y axis
                DependentXAxis.Style.AspectRatioScaleFactor = ARfactorX;
            }
            // raise an event so that views can be informed
            if (AspectRatioScalingChanged != null)
            {
                AspectRatioScalingChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// the channel list has changed
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arguments</param>
        void channels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            foreach (ScopeViewControlChannel addChannel in e.Added)
            {
                addChannel.Acquisition.DisabledChanged += new System.EventHandler(channel_DisabledChanged);
            }
            foreach (ScopeViewControlChannel removeChannel in e.Removed)
            {
                // A new delegate for the same method and target removes the earlier subscription,
                // since delegate equality compares method and target.
                removeChannel.Acquisition.DisabledChanged -= new System.EventHandler(channel_DisabledChanged);
            }
        }
        /// <summary>
        /// channel disabled state has changed
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arguments</param>
        void channel_DisabledChanged(object sender, EventArgs e)
        {
            // The sender must be an Acquisition; any other sender throws on the cast.
            ScopeViewControlChannel sender_Channel = ((Acquisition)sender).ParentChannel;
            if (sender_Channel != null)
            {
                if (sender_Channel.Acquisition.Disabled)
                {
                    // The Contains checks keep enabledChannels free of duplicates when the event
                    // repeats.
                    if (enabledChannels.Contains(sender_Channel))
                    {
                        enabledChannels.Remove(sender_Channel);
                    }
                }
                else
                {
                    if (!enabledChannels.Contains(sender_Channel))
                    {
                        enabledChannels.Add(sender_Channel);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Select this axis together with depending axis
        /// </summary>
        /// <param name="sender">dependend axis</param>
        /// <param name="e">no additional event args</param>
        void DependentXAxis_Selected(object sender, EventArgs e)
        {
            // Selecting the partner selects this axis, so both are treated as one xy axis.
            RaiseSelected();
        }
        #region Timer communications
        /// <summary>
        /// set unsaved changes flag of component
        /// </summary>
        protected internal override void OnUnsavedChangesChanged()
        {
            base.OnUnsavedChangesChanged();
            // Only clearing is passed on; the partner's flag is reset when this axis is saved, but
            // a new change here does not mark the partner.
            if (DependentXAxis != null && !UnsavedChanges)
            {
                DependentXAxis.UnsavedChanges = false;
            }
        }
        #endregion
        #region Aspect Ratio YAxisScaling
        /// <summary>
        /// check changed scale modes of x und y axis
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">empty eventarguments</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected internal void ScaleModeChanged(object sender, EventArgs e)
        {
            if (Style.ScaleMode == ScaleModes.SynchronizeXY || DependentXAxis.Style.ScaleMode == ScaleModes.SynchronizeXY)
            {
                // one of the axis ist set to aspect ratio scaling, the value are to be set
                if (sender == Style)
                {
                    // At most one of the two axes keeps AspectRatioY: the axis that just switched
                    // to it pushes the other back to Automatic.
                    if (Style.ScaleMode == ScaleModes.SynchronizeXY)
                    {
                        // Aspect ratio scaling derives its range from the other axis, so the axis
                        // autoscales, drops logarithmic mode and clears its fixed limits.
                        Style.AutoScale = true;
                        Style.Logarithmic = false;
                        DependentXAxis.Style.Logarithmic = false;
                        Style.AxisMin = 0.0;
                        Style.AxisMax = 0.0;
                        Style.AspectRatioScaleFactor = ARfactorY;

                        // x axis has no fixed scalemode
                        if (DependentXAxis.Style.ScaleMode == ScaleModes.SynchronizeXY)
                        {
                            // This mode change raises ScaleModeChanged again for the partner; that
                            // call returns without changes because it is no longer AspectRatioY.
                            DependentXAxis.Style.ScaleMode = ScaleModes.AutoGrowNShrink;
                        }
                    }
                }
                else if (sender == DependentXAxis.Style) // dependent x axis
                {
                    if (DependentXAxis.Style.ScaleMode == ScaleModes.SynchronizeXY)
                    {
                        DependentXAxis.Style.AutoScale = true;
                        // Both logarithmic flags are cleared here, as in the vertical branch.
                        Style.Logarithmic = false;
                        DependentXAxis.Style.Logarithmic = false;
                        DependentXAxis.Style.AxisMin = 0.0;
                        DependentXAxis.Style.AxisMax = 0.0;
                        DependentXAxis.Style.AspectRatioScaleFactor = ARfactorX;

                        // y axis has no fixed scalemode
                        if (Style.ScaleMode == ScaleModes.SynchronizeXY)
                        {
                            Style.ScaleMode = ScaleModes.AutoGrowNShrink;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// change logarithmic to false when either y or x is aspect ratio scaled
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">empty event arguments</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        void Style_LogarithmicChanged(object sender, EventArgs e)
        {
            if (Style.ScaleMode == ScaleModes.SynchronizeXY || DependentXAxis.Style.ScaleMode == ScaleModes.SynchronizeXY)
            {
                // in aspect ratio scaling, no logarithmic yet
                Style.Logarithmic = false;
                // Setting Logarithmic here raises this handler again; the second pass finds both
                // flags false already.
                DependentXAxis.Style.Logarithmic = false;
            }
        }
        #endregion
        /// <summary>
        /// set the default scaling policy without messing up unsaved changes
        /// </summary>
        public override void SetDefaultScaling()
        {
            base.SetDefaultScaling();
            // The partner's scaling is reset together with this axis so both go back to defaults.
            DependentXAxis.SetDefaultScaling();
        }
    }
    #endregion
}
