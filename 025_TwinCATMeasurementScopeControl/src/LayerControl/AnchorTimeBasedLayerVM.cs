using System;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// A layer entry whose data is anchored in time (a chart, or a chart layer with a repeat data
    /// collector): follows the anchor member and shows its start and duration as the short
    /// information.
    /// </summary>
    public abstract class AnchorTimeBasedLayerVM : SingleLayerVM
    {
        private AnchorTimeBase _AnchorTimestampMember;

        protected AnchorTimeBasedLayerVM(MeasurementMemberContainerBase relatedMember, ScopeProjectBase scopeProject) : base(relatedMember, scopeProject)
        {
        }

        public AnchorTimeBase AnchorTimestampMember
        {
            get { return this._AnchorTimestampMember; }
            set
            {
                // Assigning the same instance does nothing, so the handlers are never attached
                // twice.
                if (!object.ReferenceEquals(this._AnchorTimestampMember, value))
                {
                    // The old member is unsubscribed while it is still in the property, because
                    // OnBeforeAnchorTimestampMemberChanged reads it from there; overrides must do
                    // the same.
                    if (this._AnchorTimestampMember != null)
                        this.OnBeforeAnchorTimestampMemberChanged();
                    this._AnchorTimestampMember = value;
                    this.OnAnchorTimestampMemberChanged();
                }
            }
        }

        protected virtual void OnBeforeAnchorTimestampMemberChanged()
        {
            this.AnchorTimestampMember.AnchorTimestampChanged -= this.AnchorTimestampMember_Changed;
            this.AnchorTimestampMember.DurationLengthChanged -= this.AnchorTimestampMember_Changed;
        }

        protected virtual void OnAnchorTimestampMemberChanged()
        {
            this.RaisePropertyChanged("AnchorTimestampMember");
            if (this.AnchorTimestampMember != null)
            {
                this.AnchorTimestampMember.AnchorTimestampChanged += this.AnchorTimestampMember_Changed;
                this.AnchorTimestampMember.DurationLengthChanged += this.AnchorTimestampMember_Changed;
            }
            this._RefreshShortInformation();
        }

        /// <summary>E.g. "Start: 14.11.2023 22:13:20.000, duration: 00:00:02.500"; empty without an anchor.</summary>
        protected override void _RefreshShortInformation()
        {
            // DurationLength is taken as ticks of 100 ns: 25,000,000 ticks give "00:00:02.500".
            this.LayerShortInformation = this.AnchorTimestampMember == null ? string.Empty : string.Format("Start: {0}, duration: {1}",
                TimeNDateConversions.DateToDMYHMSF(this.AnchorTimestampMember.AnchorTimestamp),
                new TimeSpan(this.AnchorTimestampMember.DurationLength).ToString(@"hh\:mm\:ss\.fff"));
        }

        private void AnchorTimestampMember_Changed(object sender, EventArgs e)
        {
            this._RefreshShortInformation();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.AnchorTimestampMember = null;
            base.Dispose(disposing);
        }
    }
}
