namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Each level is a separate bit. ALY_BETA sits at 0x1000, apart from the low levels.
    /// </summary>
    public enum Scope2ProductLevel : ushort
    {
        NONE = 0x0000,
        EXPIREDDEMO = 0x0001,
        DEMO = 0x0002,
        LICENSED = 0x0004,
        BASE = 0x0008,
        PROFESSIONAL_TRIAL = 0x0010,
        PROFESSIONAL = 0x0020,
        ULTIMATE_TRIAL = 0x0040,
        ULTIMATE = 0x0080,
        ALY_BETA = 0x1000,
        /// <summary>
        /// No level could be determined (as opposed to NONE, no licence).
        /// </summary>
        UNDEFINED = 0xFFFF,
        // The scope view levels by their licence codes.
        Level151 = 151,
        Level260 = 260,
        Level300 = 300,
        Level303 = 303,
        Level304 = 304,
        Level320 = 320,
        Level323 = 323,
        MeasurmentWithoutLicence = 0x0100,
        TE7001 = 0x0200,
        TE7002 = 0x0400,
    }
}
