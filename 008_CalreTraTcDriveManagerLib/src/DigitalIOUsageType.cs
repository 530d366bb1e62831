namespace CalreTra.TcDriveManagerLib
{
    using System.Xml.Serialization;
    /// <summary>
    /// Bit groups mark functions: bit 0 is limit switch, bit 4 probe unit, bit 8 hardware enable,
    /// bit 12 ready to operation, bit 16 diagnostic.
    /// </summary>
    public enum DigitalIOUsageType
    {
        /// <summary>
        /// The joint of LimitSwitchPn
        /// </summary>
        LimitSwitch = ( 1 << 0 ),

        /// <summary>
        /// The Bit 1 of LimitSwitch
        /// </summary>
        PostiveLimitSwitch = ( 1 << 0 ) | ( 1 << 1 ),

        /// <summary>
        /// The Bit 2 of LimitSwitch
        /// </summary>
        NegativeLimitSwitch = ( 1 << 0 ) | ( 1 << 2 ),


        /// <summary>
        /// The Pin of HardwareEnable Pin
        /// </summary>
        ELJP70xx_HardwareEnable = ( 1 << 1 ) | ( 1 << 2 ),


        /// <summary>
        /// The instance of ProbeUnit
        /// </summary>
        ProbeUnit = ( 1 << 4 ),

        /// <summary>
        /// The Bit 1 of ProbeUnit
        /// </summary>
        ProbeUnit1 = ( 1 << 4 ) | ( 1 << 5 ),

        /// <summary>
        /// The Bit 2 of ProbeUnit
        /// </summary>
        ProbeUnit2 = ( 1 << 4 ) | ( 1 << 6 ),


        /// <summary>
        /// The HardwareEnable function.
        /// </summary>
        HardwareEnable = ( 1 << 8 ),


        /// <summary>
        /// The ReadyToOperation function.
        /// </summary>
        ReadyToOperation = ( 1 << 12 ),

        /// <summary>
        /// The Bit 13 of ReadyToOperation
        /// </summary>
        ReadyToOperationInput = ( 1 << 12 ) | ( 1 << 13 ),

        /// <summary>
        /// The Bit 14 of ReadyToOperation
        /// </summary>
        ReadyToOperationOutput = ( 1 << 12 ) | ( 1 << 14 ),


        /// <summary>
        /// The diagnostic function.
        /// </summary>
        DiagnosticOutput = ( 1 << 16 ),
        // Names of the drive manager's pages that no member above stands for.
        ResetToOperational,
        HardwarePowerAxisNegative,

    }
}
