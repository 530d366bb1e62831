/*
 * Builds two color lists, one for channels and one for markers, and fills each with a fixed
 * default palette of named System.Drawing colors when constructed.
 */
using System.Drawing;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class ColorCollection
    {
        #region Constructor

        /// <summary>
        /// Both lists must be created before LoadDefaultColors runs, because it adds to them
        /// through the properties.
        /// </summary>
        public ColorCollection()
        {
            MarkerColors = new ColorList();
            ChannelColors = new ColorList();
            LoadDefaultColors();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get-only, so the list instances set in the constructor cannot be replaced.
        /// </summary>
        public ColorList MarkerColors { get; }
        public ColorList ChannelColors { get; }
        #endregion

        #region Private Methods

        private void LoadDefaultColors()
        {
            // Fifteen channel colors, added in the order listed.
            this.ChannelColors.AddRange(new Color[]
            {
                Color.Green,
                Color.Blue,
                Color.Orange,
                Color.Lime,
                Color.DodgerBlue,
                Color.Magenta,
                Color.Olive,
                Color.Cyan,
                Color.Brown,
                Color.OliveDrab,
                Color.Navy,
                Color.Pink,
                Color.RosyBrown,
                Color.DeepSkyBlue,
                Color.DarkRed,
            });

            // Seven marker colors; Orange, Lime and Cyan also appear in the channel palette.
            this.MarkerColors.AddRange(new Color[]
            {
                Color.Orange,
                Color.Lime,
                Color.LightBlue,
                Color.HotPink,
                Color.Cyan,
                Color.Purple,
                Color.ForestGreen,
            });
        }


        #endregion
    }
}
