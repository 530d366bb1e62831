using System;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.ControlBaseModels.MarkerTable
{
    /// <summary>
    /// A member item shown with a point in the member's colour.
    /// </summary>
    public class ColoredPointMemberTreeElementItem : MemberTreeElementItem
    {
        public ColoredPointMemberTreeElementItem(MeasurementMemberBase member)
            : base(member)
        {
        }

        public System.Drawing.Color PointColor => ReferencedMember?.DisplayColor ?? System.Drawing.Color.Empty;

        /// <summary>Whether the view draws the member's colour as a dot beside the item.</summary>
        public bool CanShowColoredDot { get; set; }

        protected override void OnBeforeReferencedMemberChanged()
        {
            if (ReferencedMember != null)
                ReferencedMember.DisplayColorChanged -= Member_DisplayColorChanged;
            base.OnBeforeReferencedMemberChanged();
        }

        protected override void OnReferencedMemberChanged()
        {
            if (ReferencedMember != null)
                ReferencedMember.DisplayColorChanged += Member_DisplayColorChanged;
            base.OnReferencedMemberChanged();
        }

        private void Member_DisplayColorChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(PointColor));
        }
    }

    /// <summary>
    /// The item of a marker, with the marker's direction as its image.
    /// </summary>
    public class MarkerTreeItem : ColoredPointMemberTreeElementItem
    {
        public MarkerTreeItem(BaseMarker marker)
            : base(marker)
        {
            Bmp = marker.Orientation == CursorAlignment.Vertical ? "XMarker" : "YMarker";
        }
    }
}
