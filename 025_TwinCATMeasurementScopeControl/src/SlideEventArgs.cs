/*
 * Carries the direction, speed and image count of a requested slide, which PositionViewer reads to
 * animate its images sideways.
 */
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control
{
    public class SlideEventArgs : System.EventArgs
    {
        internal SlideEventArgs(API.Direction direction, Speed speed, int amount)
        {
            this.direction = direction;
            this.speed = speed;
            this.amount = amount;
        }

        internal API.Direction direction { get; private set; }

        internal Speed speed { get; private set; }

        internal int amount { get; private set; }
    }
}
