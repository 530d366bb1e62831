/*
 * Drives the timeline across a whole ScopeProject recording, using one ImageMarker given at
 * construction. The window always starts at the record start. Its width is RecordTime while the
 * state is below Running, and EndRecordTime minus StartRecordTime from then on. The marker is
 * moved only through its TimePosition, and Position is that time as a percentage of the window.
 * Record-time, start-time and state events refresh labels, images and Position. They are hooked
 * and unhooked around each change of ScopeMember.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control
{
    internal class TimeLineVM_Project : TimeLineVM
    {
        public TimeLineVM_Project(ScopeProject scopeProject, ImageMarker imageMarker) : base( scopeProject )
        {
            ImageMarker = imageMarker;
        }

        public ScopeProject ScopeProject => ScopeMember as ScopeProject;

        protected override long RecordStartTime => ScopeProject == null ? 0 : ScopeProject.StartRecordTime;
        protected override long RecordEndTime => ScopeProject == null ? 0 : ScopeProject.EndRecordTime;

        public override long DisplayWidth => ScopeProject == null ? 0 : ( ScopeProject.ScopeState < API.ScopeViewState.Running ? ScopeProject.RecordTime : ScopeProject.EndRecordTime - ScopeProject.StartRecordTime );

        public override long PositionAbsolute => RecordStartTime;

        protected override void RecalcPosition()
        {
            if (ScopeProject != null && ImageMarker != null)
            {
                // Example: record start 5000, width 10000 and a marker at 7500 give Position 25.
                Position = ((double)(ImageMarker.TimePosition - RecordStartTime) / (double)DisplayWidth) * 100;
            }
        }

        internal override void MoveToPosition(double position)
        {
            base.MoveToPosition(position);
            // This is the inverse of RecalcPosition: Position 25 over start 5000 and width 10000
            // gives 7500. The marker is written only if the time differs, and a tracked marker is
            // required.
            var pos = RecordStartTime + (long)((double)DisplayWidth * (Position / 100));

            if(pos != ImageMarker.TimePosition)
            {
                ImageMarker.TimePosition = pos;
            }
        }

        protected override void _MoveToPosition(long timeStamp)
        {
            // The timestamp is clamped to the recorded range. With a range of 5000–15000, 3000
            // sets 5000 and 20000 sets 15000.
            if(ScopeProject.StartRecordTime > timeStamp)
            {
                ImageMarker.TimePosition =  ScopeProject.StartRecordTime;
                return;
            }
            else if(ScopeProject.EndRecordTime < timeStamp)
            {
                ImageMarker.TimePosition = ScopeProject.EndRecordTime;
                return;
            }
            ImageMarker.TimePosition = timeStamp;
        }

        protected override void OnBeforeScopeMemberChanged()
        {
            base.OnBeforeScopeMemberChanged();

            // Handlers come off the project still held, before ScopeMember is replaced.
            ScopeProject.RecordTimeChanged -= ScopeProject_RecordTimeChanged;
            ScopeProject.SubMemberContentChanged -= ScopeProject_SubMemberContentChanged;
            ScopeProject.StartRecordTimeChanged -= ScopeProject_StartRecordTimeChanged;
            ScopeProject.ProjectStateChanged -= ScopeProject_ProjectStateChanged;
        }
        protected override void OnScopeMemberChanged()
        {
            base.OnScopeMemberChanged();

            if (ScopeProject != null)
            {
                ScopeProject.RecordTimeChanged += ScopeProject_RecordTimeChanged;
                ScopeProject.SubMemberContentChanged += ScopeProject_SubMemberContentChanged;
                ScopeProject.StartRecordTimeChanged += ScopeProject_StartRecordTimeChanged;
                ScopeProject.ProjectStateChanged += ScopeProject_ProjectStateChanged;
            }

        }

        /// <summary>
        /// This is the shared refresh after a range change. Position is recomputed last, after
        /// images and labels follow the new range.
        /// </summary>
        void refreshTimeContext()
        {
            RaiseRefreshPictureAmount();
            _CleanOutOfRangeImages();
            _UpdateTimeLabels();
            RecalcPosition();
        }
        private void ScopeProject_RecordTimeChanged(object sender, EventArgs e)
        {
           refreshTimeContext();
        }
        private void ScopeProject_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            if (e.Removed != null)
            {
                  // Only removal of the tracked marker clears it. Added content never supplies a
                  // new marker here.
                  if(e.Removed.Contains(ImageMarker) )
                  {
                      ImageMarker = null;
                  }
            }
        }
        private void ScopeProject_StartRecordTimeChanged( object sender, EventArgs e )
        {
            _UpdateTimeLabels();
            _CleanOutOfRangeImages();
            RecalcPosition();
        }
        private void ScopeProject_ProjectStateChanged(object sender, EventArgs e)
        {
            // Only a change into Running refreshes, because that is when DisplayWidth switches
            // from RecordTime to the recorded span.
            if(ScopeProject != null && ScopeProject.ScopeState == API.ScopeViewState.Running )
            {
                refreshTimeContext();
            }
        }
    }
}
