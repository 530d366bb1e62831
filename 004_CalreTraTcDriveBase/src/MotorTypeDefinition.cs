namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Motor type of a motor addendum (the data sheet's MotorType number): 0 rotary PMSM, 1 rotary
    /// PMSM with the drive built in, 50 linear PMSM, 100 rotary stepper, 200 linear actuator. The
    /// callers name some types in several ways; those names share the value.
    /// </summary>
    public enum MotorTypeDefinition
    {
        /// <summary>A motor that is not in the database, configured by hand.</summary>
        ManuelConfig = -2,
        UNDEFINED_VIRTUAL_MOTOR_TYPE = -1,
        RotaryPmsmMotor = 0,
        RotaryPmsm = RotaryPmsmMotor,
        PMSMStandard = RotaryPmsmMotor,
        Standard = RotaryPmsmMotor,
        StandardPrivalix = RotaryPmsmMotor,
        RotaryPmsmMotorWithDriveElectronics = 1,
        RotaryPmsmDriveIncluded = RotaryPmsmMotorWithDriveElectronics,
        PMSMDrive = RotaryPmsmMotorWithDriveElectronics,
        LinearPmsm = 50,
        LinearPmsmMotorcoil = LinearPmsm,
        RotaryStepper = 100,
        LinearActuator = 200,
    }
}
