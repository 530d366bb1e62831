/*
 * Presents a cut track marker as an enabled vertical cursor with a scissors picture header, line
 * width 2 and the model's colour.
 */
using System.Drawing;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.Control.Properties;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Measurement.Scope.Control;

public class CutTrackMarkerVM : TrackMarkerVM
{
    public CutTrackMarkerVM(CutTrackMarker model, Marker view, Axis axis)
        : base(model, view, axis)
    {
    }

    protected override void UpdateMarkerStyle()
    {
        // If either the view or the model marker is null, the style update does nothing.
        if (ViewMarker != null && ModelMarker != null)
        {
            this.ViewMarker.Enabled = true;
            this.ViewMarker.Cursor.Enabled = true;
            this.ViewMarker.Orientation = CursorDirection.Vertical;
            this.ViewMarker.HeaderType = HeaderType.Picture;
            this.ViewMarker.Image.Image = Resources.Scissors;
            this.ViewMarker.LineWidth = 2f;
            // The colour is read from the model on each style update, and a new brush is created
            // every time.
            this.ViewMarker.Color = new SolidBrush(this.ModelMarker.MarkerColor);
        }
    }

    protected override void UpdateHeaderWidth()
    {
        // The header width is always 24.
        HeaderWidth = 24;
    }
}
