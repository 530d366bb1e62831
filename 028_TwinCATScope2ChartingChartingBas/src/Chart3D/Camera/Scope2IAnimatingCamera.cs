/*
 * Plain enums with explicit values for repeat behaviour and animation style in the camera
 * namespace.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    public enum RepeatMode
    {
        OneTime = 0,
        Repeating = 1,
        Ring = 2,
        Toggling = 3
    }

    public enum AnimationMode
    {
        Realistic = 0,
        Linear = 1,
        Radial = 2
    }
}
