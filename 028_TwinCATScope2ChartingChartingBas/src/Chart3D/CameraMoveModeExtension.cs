/*
 * Extension methods that test CameraMoveMode flag values with a bitwise AND, either requiring
 * every bit of a mask (AllFlags) or at least one bit (AnyFlag).
 */
namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public static class CameraMoveModeExtension
    {
        public static bool AllowOrbit(this CameraMoveMode Mode)
        {
            return (Mode & CameraMoveMode.Orbit) == CameraMoveMode.Orbit;
        }

        public static bool AllowPanning(this CameraMoveMode Mode)
        {
            return Mode.AllFlags(CameraMoveMode.Panning);
        }

        /// <summary>
        /// True when Orbit, Panning or both are set; a mode with neither yields false.
        /// </summary>
        public static bool AllowAny(this CameraMoveMode Mode)
        {
            return Mode.AnyFlag(CameraMoveMode.Orbit | CameraMoveMode.Panning);
        }
        
        public static bool IsDefaultPanning(this CameraMoveMode Mode)
        {
            return Mode.AllFlags(CameraMoveMode.DefaultPanning);
        }

        /// <summary>
        /// When Compare is zero this returns false, while AllFlags returns true for the same mask.
        /// </summary>
        public static bool AnyFlag(this CameraMoveMode Mode, CameraMoveMode Compare)
        {
            return (Mode & Compare) != 0;
        }
        
        public static bool AllFlags(this CameraMoveMode Mode, CameraMoveMode Compare)
        {
            return (Mode & Compare) == Compare;
        }
    }
}
