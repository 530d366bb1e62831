/*
 * Mirrors a scope marker onto a single reference marker of a three-dimensional chart. Assigning
 * ChartingMarker moves the click, move and drag subscriptions from the old object to the new one,
 * raises ChartingMarkerChanged and copies the marker's full style across. Afterwards each marker
 * property change copies only the matching setting, and move requests from the chart are forwarded
 * as next or back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class MarkerPresenter_XYZAxis : MarkerPresenter
    {
        private IReferenceMarker _ChartingMarker;

        public IReferenceMarker ChartingMarker
        {
            get
            {
                return _ChartingMarker;
            }
            // Unsubscribing runs only for a non-null previous object, assigning null still raises
            // ChartingMarkerChanged, and assigning the same object does nothing.
            set
            {
                if (_ChartingMarker != value)
                {
                    if (_ChartingMarker != null)
                        OnBeforeChartingMarkerChanged();

                    _ChartingMarker = value;
                    OnChartingMarkerChanged();
                }
            }
        }

        internal MarkerPresenter_XYZAxis(Marker marker)
            : base(marker)
        {
            // A default reference marker is created at once, so the subscriptions and style are in
            // place from construction.
            ChartingMarker = new BaseRefMarker();
        }

        protected internal virtual void OnBeforeChartingMarkerChanged()
        {
            ChartingMarker.MouseClicked -= ChartElement_Clicked;
            ChartingMarker.MoveMarkerPosition -= ChartingMarker_MoveMarkerPosition;
            ChartingMarker.GetDragData -= new EventHandler<DragDataEventArgs>(Cursor_GetDragData);
        }

        public event EventHandler ChartingMarkerChanged;

        /// <summary>
        /// The event is raised before the new object is wired, so subscribers see it before its
        /// handlers are attached.
        /// </summary>
        protected internal virtual void OnChartingMarkerChanged()
        {
            ChartingMarkerChanged?.Invoke(this, EventArgs.Empty);
            if (ChartingMarker != null)
            {
                ChartingMarker.MouseClicked += ChartElement_Clicked;
                ChartingMarker.MoveMarkerPosition += ChartingMarker_MoveMarkerPosition;
                ChartingMarker.GetDragData += Cursor_GetDragData;
            }
            RefreshStyle();
        }

        protected override void Marker_HighlightEvent(object sender, EventArgs e)
        {
            try
            {
                ChartingMarker?.Highlight();
            }
            catch (Exception)
            {
            }
        }

        private void ChartingMarker_MoveMarkerPosition(object sender, MoveMarkerArgs e)
        {
            // MoveForward true maps to next, false to back.
            RaiseMoveMarker(Marker, e.MoveForward ? MoveDirection.next : MoveDirection.back);
        }

        protected override void Marker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ChartingMarker != null && Marker != null)
            {
                switch (e.PropertyName)
                {
                    case "Width":
                        ChartingMarker.LineWidth = Marker.Width;
                        // Point size follows line width at twice its value, e.g. a width of 3
                        // gives points of size 6.
                        ChartingMarker.PointSize = Marker.Width * 2;
                        break;
                    case "DisplayColor":
                        ChartingMarker.MarkerColor = Marker.DisplayColor;
                        break;
                    case "TimePosition":
                        ChartingMarker.ReferencedIndex = Marker.TimePosition;
                        break;
                    case "Visible":
                        ChartingMarker.Visible = Marker.Visible;
                        break;
                    case "Marker3DType":
                        // The 3D marker parts exist only on a TimeMarker, and its value is cast
                        // straight to the charting enum.
                        if (!(Marker is TimeMarker marker1))
                        {
                            break;
                        }

                        ChartingMarker.VisibleMarkerParts = (Scope2.Charting.ChartingBase.Chart3D.MarkerParts)marker1.Marker3DType;
                        break;
                    case "LineStyle":
                        ChartingMarker.LineStyle = Marker.LineStyle;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies every style setting in one go, matching the per-property cases in
        /// Marker_PropertyChanged; it does nothing while either object is null.
        /// </summary>
        private void RefreshStyle()
        {
            if (ChartingMarker != null && Marker != null)
            {
                ChartingMarker.LineWidth = Marker.Width;
                ChartingMarker.MarkerColor = Marker.DisplayColor;
                ChartingMarker.PointSize = Marker.Width * 2;
                ChartingMarker.ReferencedIndex = Marker.TimePosition;
                ChartingMarker.Visible = Marker.Visible;
                ChartingMarker.LineStyle = Marker.LineStyle;
                if (Marker is TimeMarker)
                {
                    ChartingMarker.VisibleMarkerParts = (Scope2.Charting.ChartingBase.Chart3D.MarkerParts)(Marker as TimeMarker).Marker3DType;
                }
            }
        }

        protected override void OnMarkerChanged()
        {
            base.OnMarkerChanged();
            RefreshStyle();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Setting ChartingMarker to null after base disposal unsubscribes the handlers and
            // raises ChartingMarkerChanged.
            ChartingMarker = null;
        }
    }
}
