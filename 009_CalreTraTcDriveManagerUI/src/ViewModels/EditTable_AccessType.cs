namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The rows of a data sheet's edit table: the X axis values and the Y axis values.
    /// </summary>
    public enum EditTable_AccessType
    {
        DataNameTable_X_Axis = 0,
        DataNameTable_Y_Axis = 1,
    }
}
