namespace CalreTra.TcDriveManagerLib
{
    /// <summary>Codes shared by the drive helpers.</summary>
    internal static class IDriveHelper
    {
        /// <summary>Bits of the SoE drive status word (S-0-0135).</summary>
        internal enum StatusBitsStepCode : ushort
        {
            /// <summary>Bits 14 and 15: the drive's ready, power and enable state the NC reads.</summary>
            NcStateMask = 0xC000,
        }
    }
}
