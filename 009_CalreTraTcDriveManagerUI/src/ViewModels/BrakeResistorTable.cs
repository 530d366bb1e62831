namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Input modes of the brake resistor's manual data rows (a row's ConfigMode; the rows are made with mode 0).
    /// </summary>
    public static class BrakeResistorTable
    {
        public enum ConfigModeType
        {
            InputAllData = 0,
        }
    }
}
