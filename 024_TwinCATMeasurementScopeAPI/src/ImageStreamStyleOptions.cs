/*
 * Lets an options editor show and change the magnifier style of the image stream. It reads and
 * writes ScopeUserSettings.Instance.ImageStreamStyle on every access instead of keeping a copy, so
 * its values are shared with every other user of that settings object.
 */
using System.ComponentModel;
using System.Drawing;
using TwinCAT.Scope2.Communications;


namespace TwinCAT.Measurement.Scope.API
{
    public class ImageStreamStyleOptions
    {
        [Description("Set Plum to use Autocolor")]
        [Category("Magnifier Style")]
        [DisplayName("Border Color")]
        public Color BorderColor
        {
            get
            {
                return ScopeUserSettings.Instance.ImageStreamStyle.DisplayColor;
            }
            set
            {
                ScopeUserSettings.Instance.ImageStreamStyle.DisplayColor = value;
            }
        }
        /// <summary>
        /// The setter stores any int as given. This class does not check it against the values
        /// listed in the Description.
        /// </summary>
        [Description("Amount of the images in the Magnifier. Possible Values: 1, 3 or 5")]
        [Category("Magnifier Style")]
        [DisplayName("Picture Amount")]
        public int ImageAmount
        {
            get
            {
                return ScopeUserSettings.Instance.ImageStreamStyle.MagnifierPictureAmount;
            }
            set
            {
                ScopeUserSettings.Instance.ImageStreamStyle.MagnifierPictureAmount = value;
            }
        }
    }
}
