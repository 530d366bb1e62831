using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Information regarding the Mouse Move event 
    /// </summary>
    public class TooltipInformation
    {
        /// <summary>
        /// Information regarding the Mouse Move event 
        /// </summary>
        public TooltipInformation(string text, Point location)
        {
            // Both values are fixed at construction; the setters are private.
            this.Text = text;
            this.Location = location;
            
        }
        /// <summary>
        /// Gets the text for the current tooltip
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the location of the tooltip
        /// </summary>
        public Point Location { get; private set; }

    }
}
