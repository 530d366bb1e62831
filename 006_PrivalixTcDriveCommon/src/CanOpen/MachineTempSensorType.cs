namespace Privalix.TcDriveCommon.CanOpen.Gp
{
    /// <summary>
    /// Where a servo drive reads the motor temperature sensor from (the drive's temperature sensor
    /// configuration object; 1 and 2 are the sensor in or on the feedback).
    /// </summary>
    public enum MachineTempSensorType
    {
        /// <summary>The sensor is integrated in the feedback and read through it.</summary>
        FeedbackIntegr = 1,
    }
}
