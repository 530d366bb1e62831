/*
 * Shows an XYZChart model in a 3D chart control that is built on an OpenGL chart factory. Each
 * AxisGroup of the chart gets its own canvas and AxisGroupPresenter_XYZ. Time markers from the
 * chart's marker containers and from the project's marker container are sent to every axis group
 * presenter. Trigger groups are wrapped in TriggerGroupPresenter objects, and their marker changes
 * become trigger cursors on every canvas. OnChartChanging detaches the outgoing chart, and
 * OnChartChanged attaches the new one: it adds members, subscribes to events, requests display
 * data and then applies colours, title and camera settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Charting.Open_GL;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Communications;
using TwinCAT.Analytics.DataScout;
using MarkerContainer = TwinCAT.Measurement.Scope.API.Model.MarkerContainer;
using ChartControl = TwinCAT.Scope2.Charting.ChartingBase.Chart3D.ChartControl;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.Control.Presenter

{
    /// <summary>
    /// Chart Control presenter for the 3D XYZ-scope chart.
    /// </summary>
    public class ChartPresenter_XYZ : ChartControlBase
    {
        /// <summary>
        /// Created once in the constructor and exposed through UserControl. Every axis group canvas
        /// is added to and removed from this control.
        /// </summary>
        private ChartControl _ChartControl;

        /// <summary>
        /// Holds one presenter per AxisGroup member, in the order the groups were added, and each
        /// presenter owns one canvas of _ChartControl. Time markers and trigger cursors are sent to
        /// every entry in this list.
        /// </summary>
        private List<AxisGroupPresenter_XYZ> AxisGroupPresenter;

        /// <summary>
        /// Backing field for ParentProjectMarkerContainer. Change it only through that property so
        /// the event subscription and the container's markers follow the value.
        /// </summary>
        private MarkerContainer _parentProjectMarkerContainer;



        /// <summary>
        ///Standard Konstruktor
        /// </summary>
        public ChartPresenter_XYZ()
        {

            // The control must exist before its events are wired and before CanUseFullFunctions is
            // read.
            _ChartControl = CreateChartControl();
            AxisGroupPresenter = new List<AxisGroupPresenter_XYZ>();

            _ChartControl.MouseClick += ChartElement_Clicked;
            _ChartControl.DragOver += ChartingChartControl_DragOver;
            _ChartControl.DragDrop += ChartingChartControl_DragDrop;
            _ChartControl.CanUseFullFunctionsChanged += _ChartControl_CanUseFullFunctionsChanged;
            // The changed event only reports later changes, so the current state is checked once
            // here. If no chart is set yet, the null-conditional call in RaiseNoFullFunctions
            // drops the warning.
            if (!_ChartControl.CanUseFullFunctions)
            {
                RaiseNoFullFunctions();
            }

        }



        /// <summary>
        /// Geter: Referenz to the underling control from create at initialisation 
        /// </summary>
        public override UserControl UserControl { get { return _ChartControl; } }




        /// <summary>
        /// Swaps the project marker container. It unhooks the old container and removes its time
        /// markers from all axis group presenters, then hooks the new one and adds its time
        /// markers.
        /// </summary>
        private MarkerContainer ParentProjectMarkerContainer
        {
            get { return _parentProjectMarkerContainer; }
            set
            {
                // Assigning the same container again does nothing, so its markers are not added a
                // second time.
                if (value != _parentProjectMarkerContainer)
                {
                    if (_parentProjectMarkerContainer != null)
                    {
                        _parentProjectMarkerContainer.MemberContentChanged -= MarkerContainer_MemberContentChanged;
                        foreach (TimeMarker timeMarker in _parentProjectMarkerContainer.SubMember.OfType<TimeMarker>())
                        {
                            RemoveMember(timeMarker);
                        }
                    }
                    _parentProjectMarkerContainer = value;
                    if (_parentProjectMarkerContainer != null)
                    {
                        _parentProjectMarkerContainer.MemberContentChanged += MarkerContainer_MemberContentChanged;
                        foreach (TimeMarker timeMarker in _parentProjectMarkerContainer.SubMember.OfType<TimeMarker>())
                        {
                            AddMember(timeMarker);
                        }

                    }
                }
            }
        }



        private void RaiseNoFullFunctions()
        {
            // Chart may be null, for example during construction; the message is then silently
            // skipped.
            Chart?.RaiseMessage("Could not use full functions of 3D Charts. Please make sure to install OpenGL 2.1 or higher.", MessageEventArgs.MessageType.Warning);

        }
        /// <summary>
        /// Overrid fpr Init, called before setting to Chart
        /// </summary>
        protected override void OnChartChanging()
        {

            // Reverses OnChartChanged for the outgoing chart. Removing its sub-members disposes
            // the axis group presenters and removes their canvases from the control.
            base.OnChartChanging();

            RemoveMember(Chart.SubMember);

            Chart.ClearDisplay -= Chart_ClearDisplay;
            Chart.ChartPositionChanged -= Chart_ChartPositionChanged;
            Chart.DoRescale -= Chart_DoRescale;
            // Clears the delegate installed in OnChartChanged, so the old chart no longer calls
            // into this presenter.
            Chart.RefreshChartTimes = null;

            // The point zoom and orbit events exist only on XYZChart, so they are detached only
            // when the chart is one.
            if (Chart is XYZChart chart)
            {
                chart.UsePointZoomChanged -= XYZChart_PropertyChanged;
                chart.UseDefaultOrbitChanged -= XYZChart_PropertyChanged;
            }

            Chart.DisplayColorChanged -= XYZChart_PropertyChanged;
            Chart.ForeColorChanged -= XYZChart_PropertyChanged;
            Chart.NameChanged -= XYZChart_PropertyChanged;

            //sub connectors
            foreach (TriggerGroupPresenter subconnector in triggerGroups)
            {
                subconnector.MarkerContentChanged -= TriggerMarkerContentChanged;
                subconnector.InvokeEvent -= SubConnector_InvokeEvent;
                subconnector.Member_Clicked -= SubPresenter_Clicked;
                subconnector.Dispose();
            }
            // The presenters are disposed in the loop above, and the list is then emptied for the
            // next chart.
            triggerGroups.Clear();

            Chart.TriggerGroupBindingsChanged -= Chart_TriggerGroupBindingsChanged;
            Chart.MarkerContainerBindingsChanged -= Chart_MarkerContainerBindingsChanged;
            // Setting null removes the project container's markers from all presenters and
            // unsubscribes its handler.
            ParentProjectMarkerContainer = null;
        }



        /// <summary>
        /// Call after Setting a Chart (plot Chart Data and add all Member, axis...)
        /// </summary> 
        protected override void OnChartChanged()
        {
            base.OnChartChanged();
            if (Chart != null)
            {
                AddMember(Chart.SubMember);
                // Ignores the start and end arguments and returns the window from tposAbs to
                // tposAbs plus DisplayWidth. For example, tposAbs 1000 with DisplayWidth 500 gives
                // (1000, 1500). DisplayWidth is read each time the delegate runs.
                Chart.RefreshChartTimes = (tStart, tend, tposAbs) =>
                {
                    return new Tuple<long, long>(tposAbs, tposAbs + Chart.DisplayWidth);
                };


                Chart.ClearDisplay += Chart_ClearDisplay;
                Chart.DoRescale += Chart_DoRescale;

                // Called after AddMember, so the axis group presenters for the chart's groups
                // already exist when display data is requested.
                Chart.GetDisplay();


                // The project lookup delegate may be unset; in that case no project markers are
                // shown.
                if (Chart.GetMarkerContainerFromProject != null)
                {
                    ParentProjectMarkerContainer = Chart.GetMarkerContainerFromProject(false);
                }

                //Subkonnektoren
                // Subcons from bindings:
                foreach (TriggerGroup subc in Chart.GetConnectedTriggerGroups())
                {
                    // Each trigger group bound to the chart gets a presenter. Its events are
                    // detached again in OnChartChanging.
                    var subconnector = new TriggerGroupPresenter(subc);
                    subconnector.MarkerContentChanged += TriggerMarkerContentChanged;
                    subconnector.InvokeEvent += SubConnector_InvokeEvent;
                    subconnector.Member_Clicked += SubPresenter_Clicked;
                    triggerGroups.Add(subconnector);
                }

                Chart.ChartPositionChanged += Chart_ChartPositionChanged;
                // Starts every trigger group on the same window that RefreshChartTimes returns.
                foreach (TriggerGroupPresenter sc in triggerGroups)
                {
                    sc.SetPosition(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
                }


                if (Chart is XYZChart chart)
                {
                    chart.UsePointZoomChanged += XYZChart_PropertyChanged;
                    chart.UseDefaultOrbitChanged += XYZChart_PropertyChanged;
                }


                Chart.DisplayColorChanged += XYZChart_PropertyChanged;
                Chart.ForeColorChanged += XYZChart_PropertyChanged;
                Chart.NameChanged += XYZChart_PropertyChanged;
                Chart.TriggerGroupBindingsChanged += Chart_TriggerGroupBindingsChanged;
                Chart.MarkerContainerBindingsChanged += Chart_MarkerContainerBindingsChanged;
                // Runs after all subscriptions, so the canvases and control start in line with the
                // chart's current settings.
                SetChartProperties();
                Chart.ClearPositionStack();

            }
        }
        /// <summary>
        /// A single handler for several chart events. Each of them reapplies all chart properties
        /// instead of only the one that changed.
        /// </summary>
        private void XYZChart_PropertyChanged(object sender, EventArgs e)
        {
            SetChartProperties();
        }


        /// <summary>
        /// Reapplies camera and highlight settings to every canvas that exists, then copies the
        /// chart's display colour, name and fore colour onto the control.
        /// </summary>
        private void SetChartProperties()
        {
            foreach (AxisGroupPresenter_XYZ axisGroupPresenter_4AXYZ in AxisGroupPresenter)
            {
                if (axisGroupPresenter_4AXYZ.Canvas != null)
                {
                    RefreshCanvasSettings(axisGroupPresenter_4AXYZ.Canvas);
                }
            }

            _ChartControl.BackColor = Chart.DisplayColor;
            _ChartControl.Title = Chart.Name;
            _ChartControl.ForeColor = Chart.ForeColor;
        }



        private void Chart_ChartPositionChanged(object sender, ChartTimePosEventArgs e)
        {
            // Loops over a snapshot of the list, so the loop does not fail if the list changes
            // while positions are being set.
            foreach (TriggerGroupPresenter subconnector in triggerGroups.ToArray())
            {
                subconnector.SetPosition(e.ChartStartTime, e.ChartEndTime);
            }
        }



        private void Chart_DoRescale(object sender, EventArgs e)
        {

            // Resets the width to the chart default before each axis group rescales.
            Chart.DisplayWidth = Chart.DefaultDisplayWidth;
            foreach (AxisGroupPresenter_XYZ axisGroupPresenter in AxisGroupPresenter)
            {
                axisGroupPresenter.Rescale();
            }

        }


        /// <summary>
        /// Override if Style is changed
        /// </summary> 
        protected override void OnBeforeStyleChanged()
        {
            base.OnBeforeStyleChanged();

            // Unsubscribes from the outgoing style. OnStyleChanged subscribes to the incoming one.
            Style.PropertyChanged -= Style_PropertyChanged;
        }



        /// <summary>
        /// Override if Style is changed
        /// </summary> 
        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
            // SetStyleProperties checks for a null Style itself; only the subscription needs the
            // guard here.
            SetStyleProperties();
            if (Style != null)
            {
                Style.PropertyChanged += Style_PropertyChanged;
            }
        }



        /// <summary>
        /// Every canvas that the control creates comes from the OpenGL factory.
        /// </summary>
        private ChartControl CreateChartControl()
        {
            IChartFactory chartFactory = new OpenGLChartFactory();

            return new ChartControl(chartFactory);
        }




        #region Members + Like

        private void AddMember(IEnumerable<MeasurementMemberBase> Member)
        {
            // The try block wraps the whole loop: an exception stops the remaining members and is
            // passed to Errorhandler.
            try
            {
                foreach (MeasurementMemberBase member in Member)
                {
                    AddMember(member);
                }
            }
            catch (Exception e)
            {
                Errorhandler(e);
            }
        }

        /// <summary>
        /// Dispatches on the runtime type. Members that are neither AxisGroup nor MarkerContainer
        /// are ignored.
        /// </summary>
        private void AddMember(MeasurementMemberBase Member)
        {
            if (Member is AxisGroup axisGroup)
            {
                AddMember(axisGroup);
            }
            else if (Member is MarkerContainer markerContainer)

            {
                AddMember(markerContainer);
            }
        }

        private void AddMember(AxisGroup axisGroup)
        {
            // Each axis group gets a fresh canvas, configured before the presenter takes it over.
            I3DCanvas canvas = _ChartControl.AddChart();

            RefreshCanvasSettings(canvas);

            var agp = new AxisGroupPresenter_XYZ(canvas, axisGroup);
            agp.Member_Clicked += SubPresenter_Clicked;
            agp.RefreshChannelData += AxisGroupPresenter_XYZ_RefreshChannelData;
            agp.MoveMarker += MoveMarker;
            // The marker context menu builders are handed over as delegates, and RemoveMember sets
            // them back to null.
            agp.PrepairUpdateMarkerPositionItem = PrepairUpdateMarkerPositionItem;
            agp.PrepairGotoMarkerPositionItem = PrepairGotoMarkerPositionItem;
            agp.PrepairAddMarkerItems = PrepairAddMarkerItems;
            AxisGroupPresenter.Add(agp);

        }

        /// <summary>
        /// Requires Chart to be an XYZChart, because both casts throw otherwise. UsePointZoom
        /// drives highlighting, and UseDefaultOrbit picks the camera mode.
        /// </summary>
        private void RefreshCanvasSettings(I3DCanvas canvas)
        {
            canvas.HighlightSelectedPoint = ((XYZChart)Chart).UsePointZoom;
            if (((XYZChart)Chart).UseDefaultOrbit)
            {
                canvas.CameraMode = CameraMoveMode.Default;

            }
            else
            {
                // When the default orbit is off, orbit and both panning modes are combined as
                // flags.
                canvas.CameraMode = CameraMoveMode.Orbit | CameraMoveMode.Panning | CameraMoveMode.DefaultPanning;

            }
        }


        private void AddMember(MarkerContainer markerContainer)
        {
            // The chart's own marker containers share the handler that the project container uses,
            // so their markers are added and removed the same way.
            markerContainer.MemberContentChanged += MarkerContainer_MemberContentChanged;
            foreach (TimeMarker timeMarker in markerContainer.SubMember.OfType<TimeMarker>())
            {
                AddMember(timeMarker);
            }
        }

        private void AddMember(TimeMarker timeMarker)
        {
            // Adds the marker to the axis group presenters that exist at this moment.
            foreach (AxisGroupPresenter_XYZ agc in AxisGroupPresenter)
            {
                agc.AddMarker(timeMarker);
            }
        }

        private void RemoveMember(IEnumerable<MeasurementMemberBase> Member)
        {
            foreach (MeasurementMemberBase member in Member)
            {
                RemoveMember(member);
            }
        }

        private void RemoveMember(MeasurementMemberBase Member)
        {
            if (Member is AxisGroup axisGroup)
            {
                RemoveMember(axisGroup);
            }
            else if (Member is MarkerContainer markerContainer)
            {
                RemoveMember(markerContainer);
            }
        }

        private void RemoveMember(AxisGroup axisGroup)
        {
            // Matches the presenter by reference to its AxisGroup; an unknown group does nothing.
            AxisGroupPresenter_XYZ agc = AxisGroupPresenter.FirstOrDefault(x => x.AxisGroup == axisGroup);
            if (agc != null)
            {
                // The canvas is captured before the presenter is disposed, so it can still be
                // removed from the control afterwards.
                I3DCanvas canvas = agc.Canvas;
                agc.Member_Clicked -= SubPresenter_Clicked;
                agc.RefreshChannelData -= AxisGroupPresenter_XYZ_RefreshChannelData;
                agc.MoveMarker -= MoveMarker;
                agc.PrepairUpdateMarkerPositionItem = null;
                agc.PrepairGotoMarkerPositionItem = null;
                agc.PrepairAddMarkerItems = null;
                AxisGroupPresenter.Remove(agc);
                agc.Dispose();

                _ChartControl.RemoveChart(canvas);
            }
        }

        private void RemoveMember(MarkerContainer markerContainer)
        {
            // Removes the markers first and then unsubscribes, so no handler call can add them
            // back in between.
            foreach (TimeMarker timeMarker in markerContainer.SubMember.OfType<TimeMarker>())
            {
                RemoveMember(timeMarker);
            }
            markerContainer.MemberContentChanged -= MarkerContainer_MemberContentChanged;
        }

        private void RemoveMember(TimeMarker timeMarker)
        {
            foreach (AxisGroupPresenter_XYZ axisGroup in AxisGroupPresenter)
            {
                axisGroup.RemoveMarker(timeMarker);
            }
        }

        internal void AddTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter)
        {
            // Trigger cursors go to every axis group presenter, the same way as time markers.
            foreach (AxisGroupPresenter_XYZ agc in AxisGroupPresenter)
            {
                agc.CreateTriggerCursor(triggerMarkerPresenter);
            }
        }

        internal void RemoveTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter)
        {
            foreach (AxisGroupPresenter_XYZ agc in AxisGroupPresenter)
            {
                agc.RemoveTriggerCursor(triggerMarkerPresenter);
            }
        }
        #endregion




        private void Chart_DisplayColorChanged(object sender, EventArgs e)
        {
            _ChartControl.BackColor = Chart.DisplayColor;
        }



        /// <summary>
        /// Event handler for the chart memberContentChanged-event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Eventdatas (e.g. added memeber)</param>
        protected override void Chart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // The base handler runs first. Additions are then handled before removals.
            base.Chart_MemberContentChanged(sender, e);
            AddMember(e.Added);
            RemoveMember(e.Removed);
        }




        private void Chart_ClearDisplay(object sender, EventArgs e)
        {
            foreach (AxisGroupPresenter_XYZ agc in AxisGroupPresenter)
            {
                agc.ClearDisplay();
            }
        }




        /// <summary>
        /// Any style property change reapplies all style-driven settings.
        /// </summary>
        private void Style_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetStyleProperties();

        }

        private void SetStyleProperties()
        {
            if (Style != null)
            {
                if (_ChartControl != null)
                {
                    // Orientation is the inverse of StackedAxes: stacked axes give false, and
                    // unstacked axes give true.
                    _ChartControl.Orientation = !(Style.StackedAxes);
                    _ChartControl.EnableToolTip = Style.ToolTipEnabled;
                    _ChartControl.ShowTitle = Style.ShowName;


                }
            }
        }

        private void MarkerContainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Added and Removed may each be null. Members that are not TimeMarker are ignored.
            if (e.Added != null)
            {
                foreach (MeasurementMemberBase member in e.Added)
                {
                    if (member is TimeMarker timeMarker)
                    {
                        AddMember(timeMarker);
                    }
                }
            }
            if (e.Removed != null)
            {
                foreach (MeasurementMemberBase member in e.Removed)
                {
                    if (member is TimeMarker timeMarker)
                    {
                        RemoveMember(timeMarker);
                    }
                }
            }
        }

        private void TriggerMarkerContentChanged(object sender, TriggerMarksConntentChangedEventArgs e)
        {

            // Each added or removed trigger marker becomes or stops being a cursor on every
            // canvas.
            foreach (TriggerMarkerPresenter  item in e.Added)
            {
                AddTriggerCursor(item);
            }
            foreach (TriggerMarkerPresenter item in e.Removed)
            {
                RemoveTriggerCursor(item);
            }

        }

        private void Chart_MarkerContainerBindingsChanged(object sender, MarkerContainerContentChangedEventArgs e)
        {
            // A new binding replaces the current container. The property setter first removes the
            // old container's markers.
            if (e.Added != null)
            {
                ParentProjectMarkerContainer = e.Added;
            }
            // A removal counts only when it names the container that is currently shown.
            if (e.Removed == ParentProjectMarkerContainer)
            {
                ParentProjectMarkerContainer = null;
            }
        }

        private void Chart_TriggerGroupBindingsChanged(object sender, TriggerGroupContentChangedEventArgs e)
        {

            // The added group is ignored if a presenter for it already exists, so the same group
            // never gets a second presenter.
            if (e.Added != null && triggerGroups.Find(tgc => tgc.TriggerGroup == e.Added) == null)
            {
                var subconnector = new TriggerGroupPresenter(e.Added);
                subconnector.MarkerContentChanged += TriggerMarkerContentChanged;
                subconnector.InvokeEvent += SubConnector_InvokeEvent;
                subconnector.Member_Clicked += SubPresenter_Clicked;
                // A new trigger group starts on the chart's current window, like the groups set up
                // in OnChartChanged.
                subconnector.SetPosition(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
                triggerGroups.Add(subconnector);
            }
            if (e.Removed != null)
            {
                foreach (TriggerGroupPresenter sc in triggerGroups)
                {
                    if (sc.TriggerGroup == e.Removed)
                    {
                        sc.RemoveAllMarker();
                        sc.MarkerContentChanged -= TriggerMarkerContentChanged;
                        sc.InvokeEvent -= SubConnector_InvokeEvent;
                        sc.Member_Clicked -= SubPresenter_Clicked;
                        sc.Dispose();
                        triggerGroups.Remove(sc);
                        // Returning right after Remove stops the foreach from continuing over the
                        // changed list, so only the first matching presenter is removed.
                        return;
                    }
                }
            }
        }


        private void AxisGroupPresenter_XYZ_RefreshChannelData(object sender, Channel e)
        {

            // A channel refresh from any axis group re-requests display data for the whole chart.
            Chart?.GetDisplay();
        }

        private void _ChartControl_CanUseFullFunctionsChanged(object sender, EventArgs e)
        {
            try
            {
                // Reacts only when full functions become unavailable. Any exception from the
                // warning is swallowed.
                if (sender is ChartControl chartControl && !chartControl.CanUseFullFunctions)
                {
                    RaiseNoFullFunctions();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets a context menu item to update the marker on the 3D-chart
        /// </summary>
        /// <param name="newTimestamp">New timestamps of the marker</param>
        /// <param name="parentAxisGroup">AxisGroup to update</param>
        /// <returns>Context menu item that updates the marker position</returns>
        protected ContextMenuItem PrepairUpdateMarkerPositionItem(long newTimestamp, AxisGroup parentAxisGroup)
        {
            // Forwards to the base overload, with the axis group first and both float arguments
            // set to zero.
            return PrepairUpdateMarkerPositionItem(parentAxisGroup, newTimestamp, 0f, 0f);
        }

        internal override void ActivateXYZPointZoomMode()
        {
            try
            {
                if (Chart is XYZChart chart)
                {
                    // Toggles the flag. The chart's UsePointZoomChanged event then reaches
                    // XYZChart_PropertyChanged, which updates every canvas.
                    chart.UsePointZoom = !chart.UsePointZoom;
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        internal override void ActivatePanningXYZMode()
        {
            try
            {
                if (Chart is XYZChart chart)
                {
                    // Toggles the flag. UseDefaultOrbitChanged then reapplies the camera mode on
                    // every canvas.
                    chart.UseDefaultOrbit = !chart.UseDefaultOrbit;
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unhooks only while the control is still alive, and the chart reference is cleared
            // last.
            if (_ChartControl != null && !_ChartControl.IsDisposed)
                _ChartControl.CanUseFullFunctionsChanged -= _ChartControl_CanUseFullFunctionsChanged;
            Chart = null;
        }
    }
}
