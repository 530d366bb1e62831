/*
 * Numbered causes from Unknown (0) to 8, grouped by area: motor, feedback, load, drive modulo and
 * position resolution.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum AxisMainBuilderCause
    {
        Unknown = 0,
        Motor_Select = 1,        
        Motor_Reset = 2,        
        Feedback_Reset = 3,        
        Feedback_Settings= 4,        
        Load_Settings = 5,
        DriveModulo_OnOff = 6,
        DriveModulo_StorageMode = 7,        
        PositionResolution_Changed = 8
    }
}
