/*
 * Defines a track marker named "Cut" and drawn in opaque red, placed at a given position or at
 * zero by default.
 */
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Communications.Properties;

namespace TwinCAT.Analytics.DataScout
{


    public class CutTrackMarker : TrackMarker
    {
        #region Constructors
        /// <summary>
        /// Chains to the positional constructor so the name and color are set in one place.
        /// </summary>
        public CutTrackMarker()
            : this(0)
        {
        }

        public CutTrackMarker(long position) :
            base(position)
        {
            this.Name = "Cut";
            // Alpha 255 makes the marker fully opaque.
            this.MarkerColor = System.Drawing.Color.FromArgb(255, 240, 10, 10);
        }

        #endregion


    }
}
