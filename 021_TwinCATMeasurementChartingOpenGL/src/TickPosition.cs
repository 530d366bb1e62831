/*
 * Holds one tick's projected position and whether it lies inside the view; the axis fills a list
 * of these per layout pass, draws labels only for entries flagged inside, and checks the middle
 * entry to decide on the title.
 */
namespace TwinCAT.Measurement.Charting.Open_GL
{
    using System;

    internal class TickPosition
    {
        /// <summary>
        /// Defaults to true, so positions built with the three-coordinate constructor count as
        /// visible.
        /// </summary>
        internal Boolean InsideView { get; set; } = true;

        internal TickPosition(Double xPosition, Double yPosition, Double zPosition)
        {
            XPosition = xPosition;
            YPosition = yPosition;
            ZPosition = zPosition;
        }

        internal TickPosition(Boolean insideView, Double xPosition, Double yPosition, Double zPosition)
            : this(xPosition, yPosition, zPosition)
        {
            InsideView = insideView;
        }

        internal Double XPosition { get; set; }

        internal Double YPosition { get; set; }

        internal Double ZPosition { get; set; }

        internal Double[] GetPosition()
        {
            // Builds a fresh array on each call, so changing the result leaves the stored
            // coordinates as they are.
            return new Double[] { XPosition, YPosition, ZPosition };
        }
    }
}
