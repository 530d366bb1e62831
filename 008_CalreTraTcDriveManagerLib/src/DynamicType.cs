/*
 * Internal enum: unknown as 0, then speed, acceleration and jerk as 1 to 3.
 */
namespace CalreTra.TcDriveManagerLib
{
    internal enum DynamicType
    {
        Unknown = 0,
        Speed = 1,
        Acceleration = 2,
        Jerk = 3
    }
}
