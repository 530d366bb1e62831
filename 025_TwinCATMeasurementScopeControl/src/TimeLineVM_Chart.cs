/*
 * Drives the timeline for one Chart. It reads the record range and the visible window
 * (PositionAbsolute plus DisplayWidth) from the chart and keeps an ImageMarker and a percentage
 * Position in step with them. OnBeforeScopeMemberChanged detaches the handlers and
 * OnScopeMemberChanged attaches them to the new chart, so the two bracket each change of
 * ScopeMember. An axis-attached marker holds an absolute time, and Position is derived from the
 * window. Otherwise the marker holds the percentage itself. The time-axis inversion is mirrored
 * into PosViewerVM.InvertedView.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control
{
    internal class TimeLineVM_Chart : TimeLineVM
    {
        public TimeLineVM_Chart(Chart chart) : base( chart )
        {
        }

        /// <summary>
        /// This is null when the scope member is not a Chart, and the overridden times then report
        /// 0.
        /// </summary>
        public Chart ScopeChart => ScopeMember as Chart;

        protected override long RecordStartTime => ScopeChart == null ? 0 : ScopeChart.StartTime;
        protected override long RecordEndTime => ScopeChart == null ? 0 : ScopeChart.EndTime;

        public override long DisplayWidth => ScopeChart == null ? 0 : ScopeChart.DisplayWidth;
        public override long PositionAbsolute => ScopeChart == null ? 0 : ScopeChart.PositionAbsolute;

        private void TimeAxis_InvertedChanged( object sender, EventArgs e )
        {
            if ( sender is TimeAxis timeAxis )
            {
                PosViewerVM.InvertedView = timeAxis.Inverted;
            }
        }

        private void ScopeChart_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                // If several ImageMarkers arrive in one change, the last one becomes the tracked
                // marker.
                foreach (var imgMarker in e.Added.OfType<ImageMarker>())
                {
                    ImageMarker = imgMarker;
                }

                foreach( var timeAxis in e.Added.OfType<TimeAxis>())
                {
                    timeAxis.InvertedChanged += TimeAxis_InvertedChanged;
                    // The current inversion is copied at once, so the viewer does not wait for the
                    // next flip.
                    PosViewerVM.InvertedView = timeAxis.Inverted;
                }
            }

            if (e.Removed != null)
            {
                foreach (var imgMarker in e.Removed.OfType<ImageMarker>())
                {
                    // Only the tracked marker is cleared; removing any other marker leaves it in
                    // place.
                    if (ImageMarker == imgMarker)
                    {
                        ImageMarker = null;
                    }
                }

                foreach (var timeAxis in e.Removed.OfType<TimeAxis>())
                {
                    timeAxis.InvertedChanged -= TimeAxis_InvertedChanged;
                }
            }
        }
        private void ScopeChart_DisplayWidthChanged(object sender, EventArgs e)
        {
            RaiseRefreshPictureAmount();
            _UpdateImagesAsync();
            _UpdateTimeLabels();
            if (ImageMarker != null && ImageMarker.AttachToAxis && ScopeChart != null)
            {
                // An attached marker keeps its time and only its percentage changes. Example: a
                // marker at 1500 in a window starting at 1000 is at 25 for width 2000 and at 50
                // for width 1000.
                Position = ((double)(ImageMarker.TimePosition - ScopeChart.PositionAbsolute) / (double)ScopeChart.DisplayWidth) * 100;
            }
            RaisePropertyChanged(nameof(DisplayWidth));
        }
        private void ScopeChart_PositionAbsoluteChanged( object sender, EventArgs e )
        {
            _UpdateTimeLabels();
            _CleanOutOfRangeImages();
            // Images are reloaded only when the chart is not live, is at least Connected and has a
            // positive window start. Out-of-range images are cleaned either way.
            if(ScopeChart != null && !ScopeChart.Live && ScopeChart.ScopeState >= API.ScopeViewState.Connected && ScopeChart.PositionAbsolute > 0)
            {
                _UpdateImagesAsync();
            }

            if (ImageMarker != null && ImageMarker.AttachToAxis && ScopeChart != null)
            {
                Position = ((double)(ImageMarker.TimePosition - ScopeChart.PositionAbsolute) / (double)ScopeChart.DisplayWidth) * 100;
            }
            RaisePropertyChanged(nameof(PositionAbsolute));
        }
        private void ScopeChart_StartTimeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(RecordStartTime));
            if (ScopeChart != null && !ScopeChart.Live && ScopeChart.ScopeState >= API.ScopeViewState.Connected && ScopeChart.StartTime > 0)
            {
                _UpdateImagesAsync();
            }
        }
        private void ScopeChart_EndTimeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(RecordEndTime));
        }

        protected override void OnBeforeScopeMemberChanged()
        {
            base.OnBeforeScopeMemberChanged();

            // Handlers come off the chart still held, before ScopeMember is replaced, so the old
            // chart no longer calls into this view model.
            ScopeChart.DisplayWidthChanged -= ScopeChart_DisplayWidthChanged;
            ScopeChart.PositionAbsoluteChanged -= ScopeChart_PositionAbsoluteChanged;
            ScopeChart.StartTimeChanged -= ScopeChart_StartTimeChanged;
            ScopeChart.EndTimeChanged -= ScopeChart_EndTimeChanged;
            ScopeChart.SubMemberContentChanged -= ScopeChart_SubMemberContentChanged;
            ImageMarker = null;
           
            // Only the first TimeAxis inside any AxisGroup is unhooked, which is the same one
            // OnScopeMemberChanged hooks.
            var tAxis = ScopeChart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<TimeAxis>()).FirstOrDefault();

            if (tAxis != null)
                tAxis.InvertedChanged -= TimeAxis_InvertedChanged;
        }
        protected override void OnScopeMemberChanged()
        {
            RaisePropertyChanged(nameof(ScopeMember));
            if (ScopeChart != null)
            {
                ScopeChart.DisplayWidthChanged += ScopeChart_DisplayWidthChanged;
                ScopeChart.PositionAbsoluteChanged += ScopeChart_PositionAbsoluteChanged;
                ScopeChart.SubMemberContentChanged += ScopeChart_SubMemberContentChanged;
                ScopeChart.StartTimeChanged += ScopeChart_StartTimeChanged;
                ScopeChart.EndTimeChanged += ScopeChart_EndTimeChanged;

                // The first ImageMarker in any MarkerContainer becomes the tracked marker, or null
                // if there is none.
                ImageMarker = ScopeChart.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()).FirstOrDefault();

                var tAxis = ScopeChart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<TimeAxis>()).FirstOrDefault();

                if (tAxis != null)
                {
                    tAxis.InvertedChanged += TimeAxis_InvertedChanged;

                    PosViewerVM.InvertedView = tAxis.Inverted;
                }
            }

            // The base call runs last, after the new chart's handlers, marker and inversion are in
            // place.
            base.OnScopeMemberChanged();
        }

        internal override void MoveToPosition(double position)
        {
            base.MoveToPosition(position);
            
            if (ImageMarker.AttachToAxis)
            {
                if (ScopeChart != null)
                {
                    // Converts the percentage back to time: window start 1000, width 2000 and
                    // Position 25 give 1500. The marker is only written when the time differs.
                    // This path requires a tracked marker.
                    var pos = ScopeChart.PositionAbsolute + (long)((double)ScopeChart.DisplayWidth * (Position / 100));
                    if (pos != ImageMarker.TimePosition)
                    {
                        ImageMarker.TimePosition = pos;
                    }
                }
            }
            else
            {
                // A detached marker stores the percentage rather than a time.
                ImageMarker.Position = Position;
            }
        }

        protected override void _MoveToPosition(long timeStamp)
        {
            if( ScopeChart is Chart chart && ImageMarker != null)
            {  
                // A timestamp outside the visible window first makes the chart jump there with
                // offset 0.2. The percentage below is then taken against the window as read after
                // that call.
                if(timeStamp > chart.PositionAbsolute + chart.DisplayWidth || timeStamp < chart.PositionAbsolute)
                {
                    chart.JumpToWithOffset(timeStamp, 0.2 );
                }

                if( ImageMarker.AttachToAxis == true)                
                {
                    // An attached marker is clamped to the recorded range, so a time before
                    // RecordStartTime or after RecordEndTime lands on that bound.
                    if (RecordStartTime > timeStamp)
                        timeStamp = RecordStartTime;
                    else if (RecordEndTime < timeStamp)
                        timeStamp = RecordEndTime;

                    ImageMarker.TimePosition = timeStamp;
                }
                else
                {
                    // Example: window start 1000, width 2000 and timestamp 2000 give 50.
                    ImageMarker.Position = ((double)(timeStamp - chart.PositionAbsolute) * 100) / (double)chart.DisplayWidth;
                }
            }
        }
        protected override void RecalcPosition()
        {
            if (ImageMarker != null)
            {
                if (ImageMarker.AttachToAxis)
                {
                    if (ScopeChart != null)
                    {
                        Position = (((double)(ImageMarker.TimePosition - ScopeChart.PositionAbsolute) / (double)ScopeChart.DisplayWidth)) * 100;
                    }
                }
                else
                {
                    Position = ImageMarker.Position;
                }
            }
        }
    }
    
}
