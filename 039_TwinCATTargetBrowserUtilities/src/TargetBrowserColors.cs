using System.Windows.Media;

namespace TwinCAT.TargetBrowser.Utilities
{
    /// <summary>
    /// Class provides color configurations for the browser.
    /// </summary>
    public class TargetBrowserColors
    {
        /// <summary>
        /// Create an instance of TargetBrowserColors for the Light-Theme.
        /// </summary>
        public static TargetBrowserColors LightTheme
        {
            get { return new TargetBrowserColors(); }
        }

        /// <summary>
        /// Create an instance of TargetBrowserColors for the Dark-Theme.
        /// </summary>
        public static TargetBrowserColors DarkTheme
        {
            get
            {
                // Only these properties are overridden; anything not set here keeps the light
                // default from the constructor.
                return new TargetBrowserColors()
                {
                    BackgroundColor = Color.FromArgb(255, 37, 37, 38),
                    ControlDarkBackground = Color.FromArgb(255, 45, 45, 48),
                    TextColor = Color.FromArgb(255, 241, 241, 241),
                    LightSeparatorColor = Color.FromArgb(255, 208, 208, 208),
                    SelectionColor = Color.FromArgb(255, 51, 153, 255),
                    ControlLightBackground = Color.FromArgb(255, 63, 63, 70)
                };
            }
        }

		/// <summary>
		/// Constructor initializes all colors to its default values (as used by the light theme).
		/// </summary>
        public TargetBrowserColors()
        {
            // FromRgb gives fully opaque colours, matching the alpha of 255 used in the dark
            // theme.
            BackgroundColor = Color.FromRgb(255, 255, 255);
            ControlDarkBackground = Color.FromRgb(201, 210, 225);
            TextColor = Color.FromRgb(0, 0, 0);
            LightSeparatorColor = Color.FromRgb(255, 255, 255);
            SelectionColor = Color.FromRgb(255, 232, 166);
            ControlLightBackground = Color.FromRgb(238, 241, 246);
        }

		/// <summary>
		/// Ivar BackgroundColor.
		/// </summary>
        public Color BackgroundColor { get; set;}

		/// <summary>
		/// Ivar ControlDarkBackground.
		/// </summary>
        public Color ControlDarkBackground { get; set; }

		/// <summary>
		/// Ivar TextColor.
		/// </summary>
        public Color TextColor { get; set; }

		/// <summary>
		/// Ivar LightSeparatorColor.
		/// </summary>
        public Color LightSeparatorColor { get; set; }

		/// <summary>
		/// Ivar SelectionColor.
		/// </summary>
        public Color SelectionColor { get; set; }

		/// <summary>
		/// Ivar ControlLightBackground.
		/// </summary>
        public Color ControlLightBackground { get; set; }
    }
}
