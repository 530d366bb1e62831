namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Unit type of a motor temperature sensor, the high byte of the data sheet's sensor kind
    /// (the low byte is the sensor type).
    /// </summary>
    public enum TempSensorUnitType
    {
        /// <summary>No evaluation unit is known.</summary>
        None = 0,

        /// <summary>A real sensor of the given type, with the type's default characteristic.</summary>
        RealDevice = 1,

        /// <summary>The sensor's value is sent as an 8-bit telegram.</summary>
        BIT8 = 2,
    }
}
