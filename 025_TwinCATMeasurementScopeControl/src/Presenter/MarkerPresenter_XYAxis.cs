/*
 * Keeps one charting cursor point per channel of a marker, limited to channels with exactly two
 * acquisition interpreters, and places each point from the marker's current values. New values
 * arrive through the marker's NewMarkerValues event, which runs updateMarkerValues. That method
 * creates points on demand, wires their move, axis and drag events back here, and raises
 * UpdateAxes so a listener can assign axes. Axis changes then add or remove each point from the
 * chart that owns its axes. A point's visibility combines its channel's Enabled flag, its style's
 * Visible flag and the ValidateVisiblePoint event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Presenter for markers drawn on two-axis charts; the shared _ChartingPoints map ties each
    /// channel to its point and is the state every handler below walks.
    /// </summary>
    internal class MarkerPresenter_XYAxis : MarkerPresenter
    {
        public delegate bool DelUseChannel(Channel channel);

        /// <summary>
        /// Optional filter consulted for every value entry, including entries whose key is not a
        /// Channel, which pass null; returning false skips the entry, and leaving it null accepts
        /// all.
        /// </summary>
        public DelUseChannel UseChannel;

        /// <summary>
        /// Holds one point per channel; Dispose sets it to null, which is why several members check
        /// it before use.
        /// </summary>
        internal Dictionary<Channel, CursorPoint> _ChartingPoints;

        /// <summary>
        /// Raised once for each newly created point, before its position is set, so a subscriber
        /// can assign its axes.
        /// </summary>
        public event EventHandler<CursorPoint> UpdateAxes;

        public MarkerPresenter_XYAxis(Marker marker)
            : base(marker)
        {
            _ChartingPoints = new Dictionary<Channel, CursorPoint>();
            // The constructor creates no points itself; they appear only when values are processed
            // in updateMarkerValues.
            marker.NewMarkerValues += Marker_NewMarkerValues;
        }

        private void Marker_NewMarkerValues(object sender, EventArgs e)
        {
            updateMarkerValues();
        }

        internal void updateMarkerValues()
        {
            if (Marker == null)
                return;

            // A null or empty result hides every existing point without removing it, so a later
            // non-empty update can show them again through VisiblePoint.
            Dictionary<MeasurementMemberBase, object> dictionary = Marker.GetAllValues();

            if (dictionary == null || dictionary.Count == 0)
            {
                foreach (CursorPoint value in _ChartingPoints.Values)
                {
                    value.Visible = false;
                }
            }
            else
            {
                foreach (KeyValuePair<MeasurementMemberBase, object> entry in dictionary)
                {
                    Channel channel = null;
                    if (entry.Key is Channel)
                        channel = (entry.Key as Channel);

                    if (UseChannel != null && !UseChannel(channel))
                        continue;

                    // Only channels with exactly two acquisition interpreters get a point; one,
                    // three or more are ignored, as are keys that are not channels.
                    if (channel != null && channel.SubMember.OfType<AcquisitionInterpreter>().Count() == 2)
                    {
                        // A point is built only on the first value for a channel; later updates
                        // reuse it and just move it.
                        if (!_ChartingPoints.ContainsKey(channel))
                        {
                            CursorPoint value = new CursorPoint
                            {
                                Color = Marker.DisplayColor,
                                LineWidth = Marker.Width
                            };
                            // Tag carries the marker's Guid; OnBeforeMarkerChanged clears it and
                            // OnMarkerChanged rewrites it when the presenter's marker is replaced.
                            value.Tag = Marker?.Guid;
                            value.DashStyle = Marker.LineStyle;
                            CursorPoint cursorPoint = value;
                            cursorPoint.Move += CursorPoint_Move;

                            if (Marker is TimeMarker)
                            {
                                // The TimeMarker's marker type is cast straight to the charting
                                // enum, so the two enums are matched by numeric value.
                                cursorPoint.MarkerType = (TwinCAT.Scope2.Charting.ChartingBase.MarkerType)(Marker as TimeMarker).MarkerType;
                            }

                            cursorPoint.YAxisChanged += CursorPoint_YAxisChanged;
                            cursorPoint.XAxisChanged += CursorPoint_XAxisChanged;
                            cursorPoint.GetDragData += Cursor_GetDragData;

                            // The point is put into the map before UpdateAxes fires, so
                            // axis-change handlers triggered by a subscriber already find it when
                            // _UpdateCharting walks the map.
                            _ChartingPoints.Add(channel, cursorPoint);

                            // These channel and style subscriptions are removed again in
                            // RemoveChannelCursor, RemoveChartingCursor and Dispose; a style
                            // assigned to the channel later is not subscribed here.
                            channel.EnabledChanged += ConnectedChannel_EnabledChanged;

                            if (channel.Style != null)
                            {
                                channel.Style.VisibleChanged += Style_VisibleChanged;
                            }

                            UpdateAxes?.Invoke(this, cursorPoint);
                        }

                        // Each entry's value is read as a map from interpreter to raw value, and
                        // the interpreter's Usage decides which coordinate it feeds.
                        foreach (KeyValuePair<AcquisitionInterpreter, object> interpreterValue in entry.Value as Dictionary<AcquisitionInterpreter, object>)
                        {
                            double result = 0.0;
                            // TryParse leaves result at 0 on failure, so a bool becomes 1 or 0 and
                            // any other unparsable value stays 0; a null value also fails and is
                            // then skipped by the null checks below.
                            if (!double.TryParse(interpreterValue.Value?.ToString(), out result) && interpreterValue.Value is bool)
                            {
                                result = (((!(bool)interpreterValue.Value)) ? 0 : 1);
                            }

                            switch (interpreterValue.Key.Usage)
                            {
                                case DataUsage.X:
                                    if (interpreterValue.Value != null)
                                        _ChartingPoints[channel].XPosition = result * interpreterValue.Key.ScaleResult + interpreterValue.Key.OffsetResult;
                                    break;
                                case DataUsage.Y:
                                    if (interpreterValue.Value != null)
                                        _ChartingPoints[channel].YPosition = result * interpreterValue.Key.ScaleResult + interpreterValue.Key.OffsetResult;
                                    // Interpreters with any other usage leave the point's position
                                    // unchanged.
                                    break;
                            }

                            // Requests that all points be shown; the setter acts only when some
                            // point is hidden and no ValidateVisiblePoint handler cancels, and
                            // each channel's own enabled and style flags still apply.
                            VisiblePoint = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the codes 37 and 39 are forwarded, cast to MoveDirection; every other code is
        /// ignored.
        /// </summary>
        private void CursorPoint_Move(object sender, int e)
        {
            if (e == 37 || e == 39)
                RaiseMoveMarker(this.Marker, (MoveDirection)e);
        }

        /// <summary>
        /// A point is shown only when its channel is enabled, its style is visible and
        /// newVisibility is true; channels without a point or without a style are left alone.
        /// </summary>
        private void UpdateVisibility(Channel channel, bool newVisibility)
        {
            if (_ChartingPoints.ContainsKey(channel) && channel.Style != null)
                _ChartingPoints[channel].Visible = (channel.Enabled && channel.Style.Visible) & newVisibility;
        }

        /// <summary>
        /// Several channels may share one style, so every entry with that style is updated, each
        /// time asking the validation event with true.
        /// </summary>
        private void Style_VisibleChanged(object sender, EventArgs e)
        {
            if (sender is ChannelStyle style)
            {
                foreach (var item in _ChartingPoints)
                {
                    if (item.Key.Style == style)
                    {
                        UpdateVisibility(item.Key, Validate_VisiblePoint(true));
                    }
                }
            }
        }

        private void ConnectedChannel_EnabledChanged(object sender, EventArgs e)
        {
            if (sender is Channel channel)
            {
                UpdateVisibility(channel, Validate_VisiblePoint(true));
            }
        }

        /// <summary>
        /// Reconciles each point's chart membership with its axes: with only one axis set the point
        /// is removed from that axis's chart, with both on the same chart it is added there, and
        /// with axes on different charts it is removed from both. A point with neither axis is left
        /// untouched.
        /// </summary>
        private void _UpdateCharting()
        {
            if (_ChartingPoints != null)
            {
                foreach (CursorPoint value in _ChartingPoints.Values)
                {
                    {
                        if (value.XAxis != null && value.YAxis == null)
                        {
                            value.XAxis.ParentChart.RemoveCursor(value);
                        }
                        else if (value.YAxis != null && value.XAxis == null)
                        {
                            value.YAxis.ParentChart.RemoveCursor(value);
                        }
                        else if (value.XAxis != null || value.YAxis != null)
                        {
                            if (value.XAxis.ParentChart == value.YAxis.ParentChart)
                            {
                                value.YAxis.ParentChart.AddCursor(value);
                            }
                            else
                            {
                                value.YAxis.ParentChart.RemoveCursor(value);
                                value.XAxis.ParentChart.RemoveCursor(value);
                            }
                        }
                    }
                }
            }
        }

        private void CursorPoint_XAxisChanged(object sender, EventArgs e)
        {
            _UpdateCharting();
        }

        private void CursorPoint_YAxisChanged(object sender, EventArgs e)
        {
            _UpdateCharting();
        }

        /// <summary>
        /// Reads true when there are no points or every point is visible, so a single hidden point
        /// makes it false.
        /// </summary>
        public bool VisiblePoint
        {
            get
            {
                bool result = true;
                if (_ChartingPoints != null && _ChartingPoints.Values.Count > 0)
                {
                    result = !(_ChartingPoints.Values.Any(x => !x.Visible));
                }
                return result;
            }
            set
            {
                // Comparing with the getter means setting true while all points are already
                // visible does nothing, and a change goes ahead only if no ValidateVisiblePoint
                // handler cancels it.
                if (_ChartingPoints != null && VisiblePoint != value && Validate_VisiblePoint(value))
                {
                    foreach (var item in _ChartingPoints.Keys)
                    {
                        UpdateVisibility(item, value);
                    }
                }
            }
        }

        /// <summary>
        /// Raises ValidateVisiblePoint with the requested state and returns true unless a handler
        /// set Cancel; with no subscribers it returns true.
        /// </summary>
        private bool Validate_VisiblePoint(bool visible)
        {
            var e = new ValidatingEventArgs(visible);
            ValidateVisiblePoint?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ValidateVisiblePoint;

        /// <summary>
        /// Unsubscribes the channel, disposes its point's charting elements and drops the map
        /// entry; a channel without a point is ignored.
        /// </summary>
        internal void RemoveChannelCursor(Channel channel)
        {
            if (_ChartingPoints.ContainsKey(channel))
            {
                channel.EnabledChanged -= ConnectedChannel_EnabledChanged;
                if (channel.Style != null)
                    channel.Style.VisibleChanged -= Style_VisibleChanged;

                RemoveCursorPoint(_ChartingPoints[channel]);
                _ChartingPoints.Remove(channel);
            }
        }

        protected override void Marker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The switch runs for every point on each change; MarkerType applies only when the
            // marker is a TimeMarker, and other property names change nothing.
            Invoke((MethodInvoker)delegate
            {
                foreach (CursorPoint value in _ChartingPoints.Values)
                {
                    switch (e.PropertyName)
                    {
                        case "DisplayColor":
                            value.Color = Marker.DisplayColor;
                            break;
                        case "Width":
                            value.LineWidth = Marker.Width;
                            break;
                        case "MarkerType":
                            if (!(Marker is TimeMarker marker))
                            {
                                continue;
                            }

                            value.MarkerType = (TwinCAT.Scope2.Charting.ChartingBase.MarkerType)marker.MarkerType;
                            break;
                        case "Visible":
                            value.Visible = Marker.Visible;
                            break;
                        case "LineStyle":
                            value.DashStyle = Marker.LineStyle;
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Tears down all points but keeps the presenter usable: the map is emptied rather than set
        /// to null, so a later updateMarkerValues builds fresh points.
        /// </summary>
        internal void RemoveChartingCursor()
        {
            foreach (Channel key in _ChartingPoints.Keys)
            {
                key.EnabledChanged -= ConnectedChannel_EnabledChanged;
                if (key.Style != null)
                {
                    key.Style.VisibleChanged -= Style_VisibleChanged;
                }
            }

            foreach (CursorPoint item in _ChartingPoints.Values)
            {
                RemoveCursorPoint(item);
                item.Tag = null;
            }

            _ChartingPoints.Clear();
        }

        /// <summary>
        /// Detaches the move and drag handlers and clears both axes before disposing the point's
        /// charting elements.
        /// </summary>
        private void RemoveCursorPoint(CursorPoint cursorPoint)
        {
            cursorPoint.Move -= CursorPoint_Move;
            cursorPoint.GetDragData -= Cursor_GetDragData;

            cursorPoint.XAxis = null;
            cursorPoint.YAxis = null;

            cursorPoint.DisposeChartingPoints();
            cursorPoint.Tag = null;
        }

        /// <summary>
        /// Highlights every point; any exception thrown while doing so is swallowed.
        /// </summary>
        protected override void Marker_HighlightEvent(object sender, EventArgs e)
        {
            try
            {
                if (_ChartingPoints != null)
                {
                    foreach (CursorPoint item in _ChartingPoints.Values)
                    {
                        item.Highlight();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears each point's Tag before the marker is replaced; OnMarkerChanged below writes the
        /// new marker's Guid, or null when there is no marker.
        /// </summary>
        protected override void OnBeforeMarkerChanged()
        {
            base.OnBeforeMarkerChanged();
            if (_ChartingPoints != null)
            {
                foreach (CursorPoint value in _ChartingPoints.Values)
                {
                    value.Tag = null;
                }
            }
        }

        protected override void OnMarkerChanged()
        {
            base.OnMarkerChanged();
            if (_ChartingPoints != null)
            {
                foreach (CursorPoint value in _ChartingPoints.Values)
                {
                    value.Tag = Marker?.Guid;
                }
            }
        }

        /// <summary>
        /// On explicit disposal it unsubscribes from all channels and styles, disposes every
        /// point's charting elements, and sets the map and marker to null; the disposed flag stops
        /// a second pass.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    foreach (Channel key in _ChartingPoints.Keys)
                    {
                        key.EnabledChanged -= ConnectedChannel_EnabledChanged;
                        if (key.Style != null)
                            key.Style.VisibleChanged -= Style_VisibleChanged;
                    }
                    foreach (CursorPoint value in _ChartingPoints.Values)
                    {
                        value.DisposeChartingPoints();
                        value.Tag = null;
                    }
                    _ChartingPoints.Clear();
                    _ChartingPoints = null;
                    Marker = null;
                }
            }
            disposed = true;
        }
    }
}
