/*
 * Holds a direction flag for moving a marker, fixed at construction.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public class MoveMarkerArgs
    {
        public MoveMarkerArgs(bool moveForwards)
        {
            MoveForward = moveForwards;
        }

        public bool MoveForward { get; private set; }
    }
}
