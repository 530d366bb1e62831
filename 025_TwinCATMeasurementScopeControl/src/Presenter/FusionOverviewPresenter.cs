/*
 * Keeps an OverviewChart control in step with a YIFusionChart model and its FusionOverview child.
 * Assigning ChartModel unhooks the old model, removing its channels and markers from the control.
 * It then hooks the new model, copies its position, width and colour values into the control, and
 * adds every channel and marker found under its axis groups and marker containers. Content-changed
 * handlers on the chart, its axis groups and its marker containers add or remove control items as
 * members come and go. In the other direction, a rectangle change on the control writes
 * DisplayWidth and PositionAbsolute back to the chart model, and Visible mirrors the overview
 * model's OverviewVisible flag.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Charting.ChartingBase;
using MeasurementProject = TwinCAT.Measurement.ProjectBase;
using MeasurementScope = TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Analytics.DataScout;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Presenter class for the control <see cref="OverviewChart"/> and model <see cref="TwinCAT.Analytics.DataScout.FusionOverview"/>.
    /// </summary>
    internal class FusionOverviewPresenter : OverviewBasePresenter
    {
        #region // -------------- Fields ----------------
        /// <summary>
        /// Backing field of ChartModel; null until the constructor assigns a chart of the fusion
        /// type.
        /// </summary>
        private YIFusionChart _chartModel;
        /// <summary>
        /// The first FusionOverview among the chart's sub-members, or null; it supplies the canvas
        /// colour, the axis colour and visibility.
        /// </summary>
        private FusionOverview _overviewModel;
        /// <summary>
        /// Created once in the constructor and replaced only by Dispose, which sets it to null.
        /// </summary>
        private OverviewChart _overviewControl;
        #endregion


        #region // -------------- Constructor ----------------
        /// <summary>
        /// Initializes the presenter
        /// </summary>
        /// <param name="ModelChart">Base class to the model <see cref="TwinCAT.Analytics.DataScout.YIFusionChart"/>.</param>
        internal FusionOverviewPresenter(Measurement.Scope.API.Model.Chart ModelChart, GraphicLibrary GraphicLib)
        {
            // The control must exist before ChartModel is assigned, because the ChartModel setter
            // runs OnChartModelChanged, which writes straight into _overviewControl.
            OverviewControl = new OverviewChart(GraphicLib);
            // The as cast yields null for any other chart type; the setter then sees no change
            // from the initial null, so nothing is hooked and the overview stays empty.
            ChartModel = ModelChart as YIFusionChart;
        }
        #endregion

        /// <summary>
        /// Chart model shown by the overview.
        /// </summary>
        internal YIFusionChart ChartModel
        {
            get
            {
                return _chartModel;
            }
            set
            {
                // Reassigning the same instance does nothing, so handlers are never subscribed
                // twice to one model.
                if (_chartModel != value)
                {
                    // OnBeforeChartModelChanged dereferences ChartModel, so it runs only when
                    // there is an old model to detach.
                    if (_chartModel != null) OnBeforeChartModelChanged();
                    _chartModel = value;
                    // This also runs when value is null; OnChartModelChanged checks for that and
                    // then leaves the control untouched.
                    OnChartModelChanged();
                }
            }
        }


        #region // -------------- Base class handler ----------------
       /// <summary>
        /// Method will be called before Model changed.
        /// </summary>
        protected internal virtual void OnBeforeChartModelChanged()
        {
            // Mirrors OnChartModelChanged step by step, undoing each subscription and each control
            // item it added. A new delegate built from the same instance method compares equal, so
            // -= removes the handler that was added earlier.
            ChartModel.PositionAbsoluteChanged -= new System.EventHandler(this.ChartModel_PositionAbsoluteChanged);
            ChartModel.MaxDisplayWidthChanged -= new System.EventHandler(this.ChartModel_MaxDisplayWidthChanged);
            ChartModel.MinPositionChanged -= new System.EventHandler(this.ChartModel_MinPositionChanged);
            ChartModel.DisplayWidthChanged -= new System.EventHandler(this.ChartModel_DisplayWidthChanged);
            ChartModel.DisplayColorChanged -= new System.EventHandler(this.ChartModel_DisplayColorChanged);
            // Going through the OverviewModel setter also unhooks the overview model's colour and
            // visibility handlers.
            OverviewModel = null;
            ChartModel.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(this.ChartModel_MemberContentChanged);
            foreach (AxisGroup measAxisGroup in ChartModel.SubMember.OfType<AxisGroup>())
            {
                measAxisGroup.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(AxisGroup_MemberContentChanged);
                foreach (MeasurementScope.Channel measChannel in measAxisGroup.SubMember.OfType<MeasurementScope.Channel>())
                {
                    // The pattern match selects the FusionChannel overload of RemoveChannel; a
                    // plain Channel variable would always bind to the base overload at compile
                    // time.
                    if (measChannel is FusionChannel yIChannel)
                        _overviewControl.RemoveChannel(yIChannel);
                    else
                        _overviewControl.RemoveChannel(measChannel);
                }
                foreach (MeasurementScope.MarkerContainer measMarkerContainer in measAxisGroup.SubMember.OfType<MeasurementScope.MarkerContainer>())
                {
                    MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                    markerCont.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                    foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                    {
                        _overviewControl.RemoveMarker(measMarker);
                    }
                }
            }
            // Marker containers can also sit directly under the chart, outside any axis group, so
            // they are detached here as well.
            foreach (MeasurementScope.MarkerContainer measMarkerContainer in ChartModel.SubMember.OfType<MeasurementScope.MarkerContainer>())
            {
                MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                markerCont.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                {
                    _overviewControl.RemoveMarker(measMarker);
                }
            }
        }


        /// <summary>
        /// Method will be called after Model changed.
        /// </summary>
        protected internal virtual void OnChartModelChanged()
        {
            // With a null model, the control keeps whatever values and items it last showed.
            if (ChartModel != null)
            {
                ChartModel.PositionAbsoluteChanged += new System.EventHandler(this.ChartModel_PositionAbsoluteChanged);
                ChartModel.MaxDisplayWidthChanged += new System.EventHandler(this.ChartModel_MaxDisplayWidthChanged);
                ChartModel.MinPositionChanged += new System.EventHandler(this.ChartModel_MinPositionChanged);
                ChartModel.DisplayWidthChanged += new System.EventHandler(this.ChartModel_DisplayWidthChanged);
                ChartModel.DisplayColorChanged += new System.EventHandler(this.ChartModel_DisplayColorChanged);
                // FirstOrDefault gives null when the chart has no overview member. Any further
                // FusionOverview members are ignored.
                OverviewModel = ChartModel.SubMember.OfType<FusionOverview>().FirstOrDefault();
                
                // SetDisplayRange on the next line replaces this RecordLength with the computed
                // range whenever ChartModel is non-null.
                _overviewControl.RecordLength = ChartModel.MaxDisplayWidth;
                SetDisplayRange();
                _overviewControl.DisplayWidth = ChartModel.DisplayWidth;
                _overviewControl.CurrentPosition = ChartModel.PositionAbsolute;
                _overviewControl.BorderColor = ChartModel.DisplayColor;
                // Subscribing to the chart's own content changes lets axis groups, marker
                // containers and overview members added later reach the control.
                ChartModel.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(this.ChartModel_MemberContentChanged);
                foreach (AxisGroup measAxisGroup in ChartModel.SubMember.OfType<AxisGroup>())
                {
                    // Each axis group is watched so that channels and marker containers added to
                    // it later are picked up.
                    measAxisGroup.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(this.AxisGroup_MemberContentChanged);
                    foreach (MeasurementScope.Channel measChannel in measAxisGroup.SubMember.OfType<MeasurementScope.Channel>())
                    {
                        // Same overload choice as on removal, so each channel is added and later
                        // removed through the same overload.
                        if (measChannel is FusionChannel yIChannel)
                            _overviewControl.AddChannel(yIChannel);
                        else
                            _overviewControl.AddChannel(measChannel);
                    }
                    foreach (MeasurementScope.MarkerContainer measMarkerContainer in measAxisGroup.SubMember.OfType<MeasurementScope.MarkerContainer>())
                    {
                        MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                        markerCont.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                        foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                        {
                            _overviewControl.AddMarker(measMarker);
                        }
                    }
                }
                // Chart-level marker containers are hooked the same way as the ones nested in axis
                // groups.
                foreach (MeasurementScope.MarkerContainer measMarkerContainer in ChartModel.SubMember.OfType<MeasurementScope.MarkerContainer>())
                {
                    MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                    markerCont.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                    foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                    {
                        _overviewControl.AddMarker(measMarker);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Private; assigned only from the chart-model hooks and from
        /// ChartModel_MemberContentChanged.
        /// </summary>
        private FusionOverview OverviewModel
        {
            get
            {
                return _overviewModel;
            }
            set
            {
                // Same change guard as ChartModel, so the same overview is never hooked twice.
                if (_overviewModel != value)
                {
                    // The unhook step dereferences OverviewModel, so it is skipped when no
                    // overview was set.
                    if (_overviewModel != null) OnBeforeOverviewModelChanged();
                    _overviewModel = value;
                    // When the new value is null, no colours or visibility are pushed, so the
                    // control keeps the last overview's settings.
                    OnOverviewModelChanged();
                }
            }
        }

        private void OnBeforeOverviewModelChanged()
        {
            OverviewModel.DisplayColorChanged -= new System.EventHandler(this.OverviewModel_DisplayColorChanged);
            OverviewModel.ForeColorChanged -= new System.EventHandler(this.OverviewModel_ForeColorChanged);
            OverviewModel.OverviewVisibleChanged -= new System.EventHandler(this.OverviewModel_VisibleChanged);
        }

        /// <summary>
        /// Copies the overview's state into the presenter after subscribing, so later changes
        /// arrive through the handlers.
        /// </summary>
        private void OnOverviewModelChanged()
        {
            if (OverviewModel != null)
            {
                OverviewModel.DisplayColorChanged += new System.EventHandler(this.OverviewModel_DisplayColorChanged);
                OverviewModel.ForeColorChanged += new System.EventHandler(this.OverviewModel_ForeColorChanged);
                OverviewModel.OverviewVisibleChanged += new System.EventHandler(this.OverviewModel_VisibleChanged);
                // The protected Visible setter raises VisibleChanged only when the value actually
                // differs.
                Visible = OverviewModel.OverviewVisible;
                _overviewControl.CanvasColor = OverviewModel.DisplayColor;
                _overviewControl.AxisColor = OverviewModel.ForeColor;
            }
        }

        /// <summary>
        /// Axis colour follows the overview's ForeColor, and canvas colour follows its
        /// DisplayColor.
        /// </summary>
        private void OverviewModel_ForeColorChanged(object sender, System.EventArgs e)
        {
            _overviewControl.AxisColor = OverviewModel.ForeColor;
        }
        private void OverviewModel_DisplayColorChanged(object sender, System.EventArgs e)
        {
            _overviewControl.CanvasColor = OverviewModel.DisplayColor;
        }

        #region // -------------- properties ----------------

        /// <summary>
        /// Implements the base class accessor; it returns the same instance as OverviewControl.
        /// </summary>
        public override System.Windows.Forms.UserControl Control
        {
            get
            {
                return this._overviewControl;
            }
        }
        /// <summary>
        /// OverviewControl of type <see cref="OverviewChart"/>
        /// </summary>
        public OverviewChart OverviewControl
        {
            get
            {
                return _overviewControl;
            }
            // Private, so the control can be replaced only from inside the presenter: in the
            // constructor and in Dispose.
            private set
            {
                if (_overviewControl != value)
                {
                    // The old control's rectangle handler is removed before the swap, so a
                    // replaced control no longer writes into the chart model.
                    if (_overviewControl != null) OnBeforeOverviewControlChanged();
                    _overviewControl = value;
                    OnOverviewControlChanged();
                }
            }
        }
        #endregion
        #region overview control handler

        /// <summary>
        /// Is called before OveviewControl changed.
        /// </summary>
        protected internal virtual void OnBeforeOverviewControlChanged()
        {
            // Removes the subscription that OnOverviewControlChanged made.
            _overviewControl.OverViewRectangleChanged -= new System.EventHandler<OverViewRectangleChangedEventArgs>(this.OverviewControl_OverViewRectangleChanged);
        }

        /// <summary>
        /// Is called afer OveviewControl changed.
        /// </summary>
        protected internal virtual void OnOverviewControlChanged()
        {
            if (_overviewControl != null)
            {
                // The chart is created with a date-time custom label format before the control is
                // used, and this happens once for each new control.
                _overviewControl.CreateChart(LabelFormatType.DateTimeCustomFormat);
                _overviewControl.SuppressInvoke = false;
                // Copies the presenter's AutoInvokeDisplayControl setting onto the new control.
                _overviewControl.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
                // Subscribing to rectangle changes is the only path from the control back into the
                // chart model.
                _overviewControl.OverViewRectangleChanged += new System.EventHandler<OverViewRectangleChangedEventArgs>(this.OverviewControl_OverViewRectangleChanged);
            }
        }

        #endregion 
        #region // -------------- Member functions ----------------
        /// <summary>
        /// Sets calculates range for the complete <see cref="TwinCAT.Analytics.DataScout.YIFusionChart"/>.
        /// </summary>
        private void SetDisplayRange()
        {
            if (ChartModel != null)
            {
                // The range reaches from MinPosition to the end of the current window, and is at
                // least MaxDisplayWidth. Example: MinPosition 100, PositionAbsolute 300,
                // DisplayWidth 50 and MaxDisplayWidth 200 give max(250, 200) = 250, so StartTime
                // is 100 and RecordLength is 250, covering 100 to 350.
                long Range = System.Math.Max(ChartModel.PositionAbsolute - ChartModel.MinPosition + ChartModel.DisplayWidth, ChartModel.MaxDisplayWidth);
                // A window that starts before MinPosition moves the start back and lengthens the
                // range. Example: PositionAbsolute 50, MinPosition 100, DisplayWidth 30 and
                // MaxDisplayWidth 200 give max(-20, 200) = 200, then plus 50 = 250, with StartTime
                // 50.
                if (ChartModel.PositionAbsolute < ChartModel.MinPosition)
                {
                    Range += System.Math.Abs(ChartModel.PositionAbsolute - ChartModel.MinPosition);
                    _overviewControl.StartTime = ChartModel.PositionAbsolute;
                }
                else
                    _overviewControl.StartTime = ChartModel.MinPosition;
                // This overwrites the RecordLength that OnChartModelChanged assigns from
                // MaxDisplayWidth, so the overview length is always the computed range.
                _overviewControl.RecordLength = Range;
            }
        }
        /// <summary>
        /// Hands the chart model to the base presenter.
        /// </summary>
        protected override MeasurementProject.MeasurementMemberBase Model
        {
            get { return ChartModel; }
        }

        #endregion

        #region // -------------- IDisposable member ----------------
        /// <summary>
        /// Disposes of the resources (other than memory) used by the current instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only for an explicit dispose.
            if (disposing)
            {
                // This must come before the control is cleared, because detaching the model calls
                // RemoveChannel and RemoveMarker on _overviewControl; a null control at that point
                // would throw.
                ChartModel = null;
                OverviewControl?.Dispose();
                // Setting null runs OnBeforeOverviewControlChanged to drop the rectangle handler,
                // and OnOverviewControlChanged skips its work for null.
                OverviewControl = null;
            }
        }
        #endregion
        /// <summary>
        /// Only the model flag is written here. Visible changes only through
        /// OverviewModel_VisibleChanged, and the call is ignored when there is no overview model.
        /// </summary>
        public override void SetVisible(bool value)
        {
            if (OverviewModel != null)
                OverviewModel.OverviewVisible = value;
        }
        /// <summary>
        /// A display-width change updates only the control's window width; the range is not
        /// recomputed here.
        /// </summary>
        private void ChartModel_DisplayWidthChanged(object sender, System.EventArgs e)
        {
            _overviewControl.DisplayWidth = ChartModel.DisplayWidth;
        }
        private void ChartModel_MaxDisplayWidthChanged(object sender, System.EventArgs e)
        {
            SetDisplayRange();
        }
        /// <summary>
        /// Range depends on PositionAbsolute, so StartTime and RecordLength are refreshed before
        /// the control's current position is moved.
        /// </summary>
        private void ChartModel_PositionAbsoluteChanged(object sender, System.EventArgs e)
        {
            SetDisplayRange();
            _overviewControl.CurrentPosition = ChartModel.PositionAbsolute;
        }
        private void ChartModel_MinPositionChanged(object sender, System.EventArgs e)
        {
            SetDisplayRange();
        }
        /// <summary>
        /// Adds the markers listed in Added and removes those listed in Removed. Members of other
        /// types in the event args are skipped by OfType.
        /// </summary>
        private void MarkerContainer_MemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            foreach (MeasurementScope.Marker measMarker in e.Added.OfType<MeasurementScope.Marker>())
            {
                _overviewControl.AddMarker(measMarker);
            }
            foreach (MeasurementScope.Marker measMarker in e.Removed.OfType<MeasurementScope.Marker>())
            {
                _overviewControl.RemoveMarker(measMarker);
            }
        }
        /// <summary>
        /// Writes the control's rectangle back to the model. Every mode except Move also resizes
        /// the window; for example, start 120 and end 170 set DisplayWidth to 50 and
        /// PositionAbsolute to 120.
        /// </summary>
        private void OverviewControl_OverViewRectangleChanged(object sender, OverViewRectangleChangedEventArgs e)
        {
            if (e.Mode != OverviewPanningArgs.PanningMode.Move)
                ChartModel.DisplayWidth = e.RectangleEnd - e.RectangleStart;
            ChartModel.PositionAbsolute = e.RectangleStart;
            e.SetRectangle = true;
        }

        private void OverviewModel_VisibleChanged(object sender, System.EventArgs e)
        {
            Visible = OverviewModel.OverviewVisible;
        }
        private void ChartModel_DisplayColorChanged(object sender, System.EventArgs e)
        {
            _overviewControl.BorderColor = ChartModel.DisplayColor;
        }
        /// <summary>
        /// Keeps one axis group's channels and marker containers in step. New marker containers are
        /// subscribed so that markers added to them later also reach the control.
        /// </summary>
        private void AxisGroup_MemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            foreach (MeasurementScope.Channel measChannel in e.Added.OfType<MeasurementScope.Channel>())
            {
                if (measChannel is FusionChannel yIChannel)
                    _overviewControl.AddChannel(yIChannel);
                else
                    _overviewControl.AddChannel(measChannel);
            }
            foreach (MeasurementScope.Channel measChannel in e.Removed.OfType<MeasurementScope.Channel>())
            {
                if (measChannel is FusionChannel yIChannel)
                    _overviewControl.RemoveChannel(yIChannel);
                else
                    _overviewControl.RemoveChannel(measChannel);
            }
            foreach (MeasurementScope.MarkerContainer measMarkerContainer in e.Added.OfType<MeasurementScope.MarkerContainer>())
            {
                MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                markerCont.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                {
                    _overviewControl.AddMarker(measMarker);
                }
            }
            // A removed container is unsubscribed and its current markers are taken off the
            // control, undoing the additions above.
            foreach (MeasurementScope.MarkerContainer measMarkerContainer in e.Removed.OfType<MeasurementScope.MarkerContainer>())
            {
                MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                markerCont.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                {
                    _overviewControl.RemoveMarker(measMarker);
                }
            }
        }

        /// <summary>
        /// Handles the chart's direct members. Axis groups are attached or detached fully, together
        /// with their channels and nested markers; chart-level marker containers are handled as in
        /// the axis-group handler; and FusionOverview members set or clear OverviewModel.
        /// </summary>
        private void ChartModel_MemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            foreach (AxisGroup measAxisGroup in e.Added.OfType<AxisGroup>())
            {
                MeasurementProject.MeasurementMemberContainerBase axisGroup = measAxisGroup;
                axisGroup.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(AxisGroup_MemberContentChanged);
                foreach (MeasurementScope.Channel measChannel in measAxisGroup.SubMember.OfType<MeasurementScope.Channel>())
                {
                    if (measChannel is FusionChannel yIChannel)
                        _overviewControl.AddChannel(yIChannel);
                    else
                        _overviewControl.AddChannel(measChannel);
                }
                foreach (MeasurementScope.MarkerContainer measMarkerContainer in measAxisGroup.SubMember.OfType<MeasurementScope.MarkerContainer>())
                {
                    MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                    markerCont.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                    foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                    {
                        _overviewControl.AddMarker(measMarker);
                    }
                }
            }
            foreach (AxisGroup measAxisGroup in e.Removed.OfType<AxisGroup>())
            {
                MeasurementProject.MeasurementMemberContainerBase axisGroup = measAxisGroup;
                axisGroup.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(AxisGroup_MemberContentChanged);
                foreach (MeasurementScope.Channel measChannel in measAxisGroup.SubMember.OfType<MeasurementScope.Channel>())
                {
                    if (measChannel is FusionChannel yIChannel)
                        _overviewControl.RemoveChannel(yIChannel);
                    else
                        _overviewControl.RemoveChannel(measChannel);
                }
                foreach (MeasurementScope.MarkerContainer measMarkerContainer in measAxisGroup.SubMember.OfType<MeasurementScope.MarkerContainer>())
                {
                    MeasurementProject.MeasurementMemberContainerBase markerCont = measMarkerContainer;
                    markerCont.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                    foreach (MeasurementScope.Marker measMarker in markerCont.SubMember.OfType<MeasurementScope.Marker>())
                    {
                        _overviewControl.RemoveMarker(measMarker);
                    }
                }
            }
            foreach (MeasurementScope.MarkerContainer measMarkerContainer in e.Added.OfType<MeasurementScope.MarkerContainer>())
            {
                MeasurementProject.MeasurementMemberContainerBase aMarkerCont = measMarkerContainer;
                aMarkerCont.MemberContentChanged += new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                foreach (MeasurementScope.Marker measMarker in aMarkerCont.SubMember.OfType<MeasurementScope.Marker>())
                {
                    _overviewControl.AddMarker(measMarker);
                }
            }
            foreach (MeasurementScope.MarkerContainer measMarkerContainer in e.Removed.OfType<MeasurementScope.MarkerContainer>())
            {
                MeasurementProject.MeasurementMemberContainerBase aMarkerCont = measMarkerContainer;
                aMarkerCont.MemberContentChanged -= new System.EventHandler<TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                foreach (MeasurementScope.Marker measMarker in aMarkerCont.SubMember.OfType<MeasurementScope.Marker>())
                {
                    _overviewControl.RemoveMarker(measMarker);
                }
            }
            // When several overviews are added in one event, each assignment replaces the previous
            // one, so the last one listed becomes OverviewModel.
            foreach(FusionOverview m in e.Added.OfType<FusionOverview>())
            {
                OverviewModel = m;
            }
            // Removing any FusionOverview clears OverviewModel, whichever instance was removed.
            foreach (FusionOverview m in e.Removed.OfType<FusionOverview>())
            {
                OverviewModel = null;
            }
        }
    }
}
