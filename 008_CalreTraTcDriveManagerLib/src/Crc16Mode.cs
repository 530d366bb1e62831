namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// The underlying value of each member is the bit-reversed polynomial, not the polynomial
    /// listed in its summary.
    /// </summary>
    public enum Crc16Mode : ushort
    {
        /// <summary>
        /// preset: 0x0000
        /// xorout: 0x0000
        /// polynom: 0x8005
        /// </summary>
        Standard = 0xA001,
        /// <summary>
        /// preset: 0x0000
        /// xorout: 0x0000
        /// polynom: 0x1021
        /// </summary>
        CcittKermit = 0x8408
    }
}
