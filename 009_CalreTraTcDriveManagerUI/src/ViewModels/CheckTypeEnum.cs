/*
 * Numbers the drive parts that can be checked. The values are explicit, so reordering members
 * keeps their numbers.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum CheckTypeEnum
    {
        Motor = 0,
        Feedback1 = 1,
        MotorBrake = 2,
        Feedback2 = 3,
        Load = 4,
        ExternalBrakeResistor = 5
    }
}
