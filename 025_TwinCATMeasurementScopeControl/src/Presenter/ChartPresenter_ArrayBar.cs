/*
 * Shows markers on array-bar charts by handing each one to every AxisGroupPresenter_ArrayBar and
 * deciding per group whether its charting marker is visible. In this class's handlers, the project
 * marker container (one not held directly by the chart) supplies time markers, while chart-owned
 * containers supply only non-time markers. Marker position, full-array and presenter events all
 * lead back to RefreshMarkerVisibility. That method shows a marker only at the right edge of the
 * visible time window, and hides duplicates across unstacked groups that share an index range. A
 * bar-orientation change re-runs OnChartChanging and then OnChartChanged, which rebuilds markers
 * with the orientation flag to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ControlBase;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
using CursorAlignment = TwinCAT.Measurement.ControlBaseModels.CursorAlignment;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class ChartPresenter_ArrayBar : ChartPresenter_Bar
    {

        #region Constructor

        public ChartPresenter_ArrayBar(GraphicLibrary GraphicLib, Action<Exception> DXMemoryError) : base(GraphicLib, DXMemoryError)
        {
        }

        #endregion

        #region Marker

        /// <inheritdoc />
        protected virtual void AddMarker(Marker marker, bool InvertOrientation)
        {
            // Each array-bar axis group gets its own presenter for the marker, and position,
            // full-array and presenter-visibility events are hooked so later changes re-evaluate
            // visibility. RemoveMarker detaches these same handlers. Axis group presenters of
            // other types are skipped.
            foreach (AxisGroupPresenter_ArrayBar axisGroupPresenter in axisGroups.OfType<AxisGroupPresenter_ArrayBar>())
            {
                MarkerPresenter_SingleAxis markerPresenter = axisGroupPresenter.AddMarker(marker, InvertOrientation);
                marker.TimePositionChanged += Marker_TimePositionChanged;
                if (marker is TimeMarker timeMarker)
                {
                    timeMarker.ShowFullArrayChanged += TimeMarker_ShowFullArrayChanged;
                }
                markerPresenter.RefreshVisibility += Mp_RefreshVisibility;
                RefreshMarkerVisibility();
            }
        }

        /// <summary>
        /// Forwards a presenter's visibility request to the presenter-level refresh, which
        /// recomputes every group whatever sender is passed.
        /// </summary>
        private void Mp_RefreshVisibility(object sender, EventArgs e)
        {
            RefreshMarkerVisibility(sender as MarkerPresenter);
        }

        /// <summary>
        /// Removes the graphical depiction  of the given <see cref="Marker"/>
        /// </summary>
        /// <param name="marker">The <see cref="Marker"/> which should be removed</param>
        protected override void RemoveMarker(Marker marker)
        {
            // Detaches the handlers attached by AddMarker before the base removes the graphics; a
            // null marker goes straight to the base call.
            if (marker != null)
            {
                foreach (MarkerPresenter_SingleAxis mp in GetMarker(marker).OfType<MarkerPresenter_SingleAxis>())
                {
                    mp.RefreshVisibility -= Mp_RefreshVisibility;
                }

                if (marker is TimeMarker timeMarker)
                {
                    timeMarker.ShowFullArrayChanged -= TimeMarker_ShowFullArrayChanged;
                }
                marker.TimePositionChanged -= Marker_TimePositionChanged;
            }
            base.RemoveMarker(marker);
        }

        /// <inheritdoc />
        protected override void OnChartChanging()
        {
            base.OnChartChanging();
            // Unhooks the orientation handler from the outgoing chart so the subscription made
            // again in OnChartChanged does not pile up across chart switches or orientation
            // refreshes.
            if (Chart is ArrayBarChart arrayBarChart)
            {
                // Bar orientation changed
                arrayBarChart.BarOrientationChanged -= ArrayBarChart_BarOrientationChanged;
            }
        }

        /// <summary>
        /// Refresh project markers of a given axis group
        /// </summary>
        /// <param name="axisGroupPresenter"></param>
        protected override void RefreshProjectMarkerOnAxisGroup(AxisGroupPresenter axisGroupPresenter)
        {
            // The project container comes through an optional callback; if there is no callback or
            // no container, nothing is added. Every marker it holds, time or not, goes to this one
            // array-bar group.
            MarkerContainer container = Chart.GetMarkerContainerFromProject?.Invoke(false);

            if (container != null)
            {
                if (axisGroupPresenter is AxisGroupPresenter_ArrayBar itemAgp)
                {
                    Boolean InvertOrientation = this.UseInvertedMarkerOrientation(container);
                    foreach (Marker marker in container.SubMember.OfType<Marker>())
                    {
                        itemAgp.AddMarker(marker, InvertOrientation);
                    }
                    RefreshMarkerVisibility();
                }
            }
        }

        /// <inheritdoc />
        protected override void OnChartChanged()
        {
            base.OnChartChanged();
            if (Chart is ArrayBarChart arrayBarChart)
            {
                // Bar orientation changed
                arrayBarChart.BarOrientationChanged += ArrayBarChart_BarOrientationChanged;

                // Chart-owned containers supply only their non-time markers here, through the
                // single-argument overload. Time markers are taken from the project container
                // below, with the orientation flag computed for that container.
                foreach (Marker marker in Chart.GetSubMember<MarkerContainer>().GetSubMember<Marker>().Where(x => !(x is TimeMarker)))
                {
                    this.AddMarker(marker);
                }

                // take the main marker container to get the markers in the chart configuration
                MarkerContainer markerContainer = Chart.GetMarkerContainerFromProject?.Invoke(false);

                if (markerContainer != null)
                {
                    Boolean InvertOrientation = this.UseInvertedMarkerOrientation(markerContainer);
                    foreach (TimeMarker timeMarker in markerContainer.GetSubMember<TimeMarker>())
                    {
                        this.AddMarker(timeMarker, InvertOrientation);
                    }
                }

                Chart.ClearPositionStack();
            }
        }

        protected override void RemoveAxisGroup(AxisGroup axisGroup)
        {
            base.RemoveAxisGroup(axisGroup);
            // Dropping a group can change which remaining group counts as first for a shared index
            // range, so visibility is recomputed.
            this.RefreshMarkerVisibility();
        }

        /// <summary>
        /// Refreh the visibility of a <see cref="Marker"/>
        /// </summary>
        /// <param name="marker">The marker to handle</param>
        protected virtual void RefreshMarkerVisibility(Marker marker)
        {
            // A null marker is ignored; otherwise each single-axis presenter of the marker
            // triggers a full refresh.
            if (marker != null)
            {
                foreach (MarkerPresenter_SingleAxis markerPresenter in GetMarker(marker).OfType<MarkerPresenter_SingleAxis>())
                    this.RefreshMarkerVisibility(markerPresenter);
            }
        }

        /// <inheritdoc />
        protected override void RefreshMarkerVisibility(MarkerPresenter markerPresenter)
        {
            // Re-evaluates every axis group. With unstacked axes, only the first group in
            // axisGroups whose index axis has the same display range and inversion shows markers.
            // For example, groups A and B both showing 0..99, not inverted, leave B's markers
            // hidden. With stacked axes, or in a group without an index axis, visible stays true.
            if (Chart != null && Chart.Style != null)
            {
                foreach (AxisGroupPresenter agp in axisGroups)
                {
                    Boolean visible = true;
                    
                    if (Chart != null && Chart.Style != null)
                    {
                        if (!Chart.Style.StackedAxes)
                        {
                            if (agp is AxisGroupPresenter_ArrayBar itemAgp)
                            {
                                AxisPresenter_IndexAxis agp_IndexAxis = itemAgp.IndexAxisPresenter;
                                if (agp_IndexAxis != null)
                                {
                                    AxisGroupPresenter_ArrayBar firstAgp = axisGroups.OfType<AxisGroupPresenter_ArrayBar>().Where(x => x.IndexAxisPresenter != null).FirstOrDefault(x => x.IndexAxisPresenter.ChartingAxis.DisplayRange == agp_IndexAxis.ChartingAxis.DisplayRange &&
                                                                  x.IndexAxisPresenter.Axis.Inverted == agp_IndexAxis.Axis.Inverted);
                                    visible = agp == firstAgp;
                                }
                            }
                        }

                    }

                    foreach (MarkerPresenter_SingleAxis mp in agp.Markers.OfType<MarkerPresenter_SingleAxis>())
                    {
                        // Only visible markers that are not in this group's own member tree are
                        // driven here; markers the group contains are left as they are.
                        if (!agp.AxisGroup.Contains(mp.Marker, recursive: true) &&
                            mp.Marker.Visible)
                        {
                            mp.ChartingMarker.Visible = visible && IsMarkerInsideView(mp.Marker);
                        }
                    }
                }
            }
        }

  

        /// <summary>
        /// Checks whether or not the marker is within the visible time interval
        /// </summary>
        /// <param name="marker">The marker which should be validated</param>
        /// <returns>True or false</returns>
        protected virtual Boolean IsMarkerInsideView(TwinCAT.Measurement.Scope.API.Model.Marker marker)
        {
            if (marker.Visible)
            {
                // Time markers set to show the full array are never placed by this check.
                if (marker is TimeMarker timeMarker && timeMarker.ShowFullArray)
                {
                    return false;
                }

                // endTime is the right edge of the window: PositionAbsolute 1000 plus DisplayWidth
                // 500 gives 1500, so a marker at 1500 shows. If the data ends earlier, say EndTime
                // 1200, the window overshoots and a marker at 1200 shows. Every other position
                // returns false, even one inside the window.
                long endTime = (Chart.PositionAbsolute + Chart.DisplayWidth);
                if (marker.TimePosition == endTime)
                {
                    return true;
                }
                else if (endTime > Chart.EndTime && marker.TimePosition == Chart.EndTime)
                {
                    return true;
                }
            }
            return false;
        }

        /// <inheritdoc />
        protected override void AddedMarkerContainer(MarkerContainer markerContainer)
        {
            base.AddedMarkerContainer(markerContainer);
            Boolean InvertOrientation = this.UseInvertedMarkerOrientation(markerContainer);
            // add markers from axes / project (non-charting-markers)
            IEnumerable<Marker> m;
            // A project container contributes only its time markers here; a chart-owned container
            // contributes everything except time markers, so neither source is added twice.
            if (this.IsProjectContainer(markerContainer))
            {
                m = markerContainer.GetSubMember<TimeMarker>();
            }
            else
            {
                m = markerContainer.GetSubMember<Marker>().Where(x => !(x is TimeMarker));
            }
            foreach (Marker marker in m)
            {
                this.AddMarker(marker, InvertOrientation);
            }
        }

        /// <summary>
        /// A container counts as the project container when it is not a direct child of the chart;
        /// a null container or a missing chart gives false.
        /// </summary>
        private Boolean IsProjectContainer(MarkerContainer markerContainer)
        {
            return markerContainer != null && Chart != null && !Chart.Contains(markerContainer, recursive: false);
        }

        /// <summary>
        /// Inversion is true only when the chart is an ArrayBarChart with vertical bars and the
        /// container is the project container; every other case returns false.
        /// </summary>
        private Boolean UseInvertedMarkerOrientation(MarkerContainer markerContainer)
        {
            if (markerContainer != null)
            {
                if (Chart is ArrayBarChart arrayBarChart)
                {
                    if (arrayBarChart.BarOrientation == CursorAlignment.Vertical)
                    {
                        if (this.IsProjectContainer(markerContainer))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <inheritdoc />
        protected override void Markercontainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            base.Markercontainer_MemberContentChanged(sender, e);
            // A null sender, or one that is not a container, gives false for both flags and blocks
            // all additions below.
            Boolean isProject = this.IsProjectContainer(sender as MarkerContainer);
            Boolean InvertOrientation = this.UseInvertedMarkerOrientation(sender as MarkerContainer);

            // handle added markers
            foreach (Marker marker in e.Added.OfType<Marker>())
            {
                if (isProject || !(marker is TimeMarker))
                {
                    if (sender is MarkerContainer markerContainer)
                    {
                        // Added markers are taken only if the sending container holds them
                        // directly, not through nested members.
                        if (markerContainer.Contains(marker, recursive: false))
                        {
                            this.AddMarker(marker, InvertOrientation);
                        }
                    }
                }
            }

            // handle removed markers
            foreach (Marker marker in e.Removed.OfType<Marker>())
            {
                // Removal uses the same type filter but no containment check, since a removed
                // marker is no longer in its container.
                if (isProject || !(marker is TimeMarker))
                {
                    this.RemoveMarker(marker);
                }
            }
        }

        /// <inheritdoc />
        protected override void RefreshMarker(MarkerContainer markerContainer)
        {
            // After the base refresh, matching markers are added again. The project container
            // supplies every marker type here, and a chart-owned container supplies only non-time
            // markers.
            base.RefreshMarker(markerContainer);
            if (markerContainer != null)
            {
                Boolean isProject = this.IsProjectContainer(markerContainer);
                Boolean InvertOrientation = this.UseInvertedMarkerOrientation(markerContainer);
                foreach (Marker marker in markerContainer.GetSubMember<Marker>())
                {
                    if (isProject || !(marker is TimeMarker))
                    {
                        this.AddMarker(marker, InvertOrientation);
                    }
                }
            }
        }

        #endregion

        #region Event

        private void ArrayBarChart_BarOrientationChanged(Object sender, EventArgs e)
        {
            // Running the chart change pair drops the old orientation subscription, subscribes
            // again and re-adds markers, so UseInvertedMarkerOrientation sees the new
            // BarOrientation.
            this.OnChartChanging();
            this.OnChartChanged();
        }

        private void Marker_TimePositionChanged(object sender, EventArgs e)
        {
            // A sender that is not a Marker becomes null, which RefreshMarkerVisibility(Marker)
            // ignores.
            this.RefreshMarkerVisibility(sender as Marker);
        }

        private void TimeMarker_ShowFullArrayChanged(object sender, EventArgs e)
        {
            this.RefreshMarkerVisibility(sender as Marker);
        }

        #endregion

        #region overrides

        /// <inheritdoc />
        protected override AxisGroupPresenter CreateAxisGroupPresenter(AxisGroup ag, long displayWidth, uint resolution, Boolean v, Chart chart, int idx)
        {
            // Every axis group on this chart gets the array-bar presenter, which the marker and
            // visibility code above relies on.
            return new AxisGroupPresenter_ArrayBar(ag, chart, displayWidth, resolution, v, idx);
        }

        protected override void RefreshXAchesAfterPanning(ChartCanvasBase canvas, float relativeMoveX)
        {
            // Runs through Invoke and only for a chart with no master chart (MasterChart equal to
            // Guid.Empty). Each X axis shifts against the drag by the rounded fraction of its
            // range. Range 0..100 with relativeMoveX 0.1 gives diff -10 and a fixed manual range
            // of -10..90, with autoscale turned off.
            Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                if (Chart.MasterChart == Guid.Empty)
                {
                    foreach (Axis axis in canvas.ParentChart.XAxes)
                    {
                        Double diff = axis.DisplayRange.Difference * relativeMoveX * -1;
                        diff = Math.Round(diff);
                        Double min = axis.DisplayRange.Min.ExplicitDouble + diff;
                        Double max = axis.DisplayRange.Max.ExplicitDouble + diff;
                        ValueRange vr = new ValueRange(min, max);
                        axis.Autoscale = false;
                        axis.ManualRange = vr;
                    }
                }
            }));
        }

        protected override Boolean CanAddChartTimemarker => false; // never show chart timemarker in array-bar-charts

        protected override List<ContextMenuItem> PrepairAddMarkerItems(AxisGroup parentAxisGroup, Int64 timestamp, Single xValue, Single yValue)
        {
            // When the axis group has an index axis, an "Add Indexmarker" menu is appended, with
            // targets on the chart or on the axis group.
            List<ContextMenuItem> items = base.PrepairAddMarkerItems(parentAxisGroup, timestamp, xValue, yValue);
            IndexAxis indexAxis = parentAxisGroup.FirstOrDefault<IndexAxis>();
            if (indexAxis != null)
            {
                ContextMenuItem indexItem = new ContextMenuItem("Add Indexmarker");
                indexItem.SubMenus.Add(new ContextMenuItem("Chart", (x, y) => addIndexMarker(indexAxis, this.Chart, xValue, yValue)));
                indexItem.SubMenus.Add(new ContextMenuItem("Axis", (x, y) => addIndexMarker(indexAxis, parentAxisGroup, xValue, yValue)));
                items.Add(indexItem);
            }
            return items;
        }

        private void addIndexMarker(IndexAxis indexAxis, MeasurementMemberContainerBase markerContainerParent, Single xValue, Single yValue)
        {
            // The marker value comes from the pointer coordinate along the index axis: xValue for
            // an X-oriented axis, otherwise yValue.
            if (indexAxis.Orientation == AxisOrientation.X)
            {
                this.addXMarker(markerContainerParent, xValue);
            }
            else
            {
                this.addYMarker(markerContainerParent, yValue);
            }
        }


        #endregion

        internal override void SetChartParams(Chart CChart)
        {
            base.SetChartParams(CChart);
            if (CChart != null)
            {
                // AutoZoom is switched on after the base has applied its parameters; a null chart
                // skips it.
                CChart.AutoZoom = true;
            }
        }
    }
}
