/*
 * Holds one flag per data migration check; each flag is set only from within this assembly and
 * starts false, and the class has no logic.
 */
namespace CalreTra.TcDriveManagerLib
{
    public class DataMigrationError
    {
        public bool NoChannelConfigFound { get; internal set; }
        public bool NoMotorConfigFound { get; internal set; }
        public bool NoMotorParametersFound { get; internal set; }
        public bool NoInverterConfigFound { get; internal set; }
        public bool NotConvertable { get; internal set; }
        public bool ConfiguredBrakeResistorCannotBeFoundInDatabase { get; internal set; }
        public bool NoFeedback1ParametersFound { get; internal set; }
        public bool NoFeedback2ParametersFound { get; internal set; }
     
    }
}
