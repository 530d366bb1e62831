using System;
using System.IO;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>Prints the checksums of a file's bytes with each CRC of the engine.</summary>
    public class CrcVerb : IVerb
    {
        public string Name => "crc";
        public string Usage => "<file>";

        public int Run(string[] args)
        {
            // The whole file is read into memory at once.
            byte[] data = File.ReadAllBytes(args[0]);
            // 32-bit checksums print as 8 hex digits and 16-bit ones as 4.
            Console.WriteLine("CRC-32 (table):        0x" + Crc32.ComputeChecksum(data).ToString("X8"));
            Console.WriteLine("CRC-32 (bitwise):      0x" + new CRC32().calc(data).ToString("X8"));
            Console.WriteLine("CRC-16 CCITT (bitwise): 0x" + new CRC16_CCITT().calc(data).ToString("X4"));
            // These two runs differ only in the initial CRC value, so on the same bytes their
            // results generally differ.
            Console.WriteLine("CRC-16 CCITT 0xFFFF:   0x" + Crc16Ccitt.ComputeChecksum(InitialCrcValue.NonZero1, data).ToString("X4"));
            Console.WriteLine("CRC-16 CCITT 0x0000:   0x" + Crc16Ccitt.ComputeChecksum(InitialCrcValue.Zeros, data).ToString("X4"));
            Console.WriteLine("CRC-16 (standard):     0x" + new Crc16(Crc16Mode.Standard).ComputeChecksum(data).ToString("X4"));
            Console.WriteLine("CRC-16 (Kermit):       0x" + new Crc16(Crc16Mode.CcittKermit).ComputeChecksum(data).ToString("X4"));
            return 0;
        }
    }
}
