/*
 * Three table-driven CRC calculators. Each fills a 256-entry table once and then folds input bytes
 * through it one at a time. Crc16 builds its table per instance, least-significant bit first,
 * using the numeric value of the mode as the polynomial. Crc16Ccitt (most-significant bit first)
 * and Crc32 (least-significant bit first) are static and fill their tables in static constructors
 * before first use. Every ComputeChecksumBytes converts the result with BitConverter, so the byte
 * order follows the platform's endianness.
 */
using System;
using System.Collections.Concurrent;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    public class Crc16
    {
        readonly ushort[] table = new ushort[256];

        public Crc16(Crc16Mode mode)
        {
            ushort poly = (ushort)mode;
            ushort value;
            ushort	temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    // Reflected generation tests bit 0 and shifts right. For example, table[0x80]
                    // ends up equal to poly, because its single set bit reaches position 0 only on
                    // the eighth step, while value is still 0.
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ poly);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }

        public ushort ComputeChecksum(params byte[] bytes)
        {
            // The register starts at zero and no final XOR is applied, so an empty input
            // (including a params call with no arguments) returns 0; a null array throws on
            // bytes.Length.
            ushort crc = 0;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The register's low byte is mixed with the next input byte to pick the table
                // entry, while the remaining high byte shifts down into the low position.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(params byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            return BitConverter.GetBytes(crc);
        }
    }


    /// <summary>
    /// CRC-16 CCITT：
    /// Width：16
    /// Poly：0x1021
    /// Convert Input：false
    /// Convert Output：false
    /// Xor：0x0000
    /// </summary>
    public static	class	Crc16Ccitt
    {
        static readonly	ushort[]	table			=	new	ushort[256];
        const ushort poly = 4129;

        public static	ushort	ComputeChecksum(InitialCrcValue initialValue, byte[] bytes)
        {
            ushort	crc	=	(ushort)initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Operator precedence makes this (crc >> 8) ^ (0x00FF & bytes[i]), so the
                // register's high byte meets the input byte to form the index.
                byte index = (byte)(crc >> 8 ^ 0x00FF & bytes[i]);
                // The shift is done in int, so the cast back to ushort drops the bits pushed above
                // bit 15.
                crc = (ushort)(crc << 8 ^ table[index]);
            }
            return crc;
        }

        public static	byte[]	ComputeChecksumBytes(InitialCrcValue initialValue, byte[] bytes)
        {
            ushort	crc	=	ComputeChecksum(initialValue, bytes);
            return BitConverter.GetBytes(crc);
        }

        static Crc16Ccitt()
        {
            ushort	temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                Int32 crc = 0;
                // Each index goes into the high byte so that bit 15 is tested first; for i = 1 the
                // set bit reaches 0x8000 on the eighth step and table[1] becomes poly, 0x1021.
                temp = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((crc ^ temp) & 0x8000) != 0)
                    {
                        crc = crc << 1 ^ poly;
                    }
                    else
                    {
                        crc <<= 1;
                    }
                    temp <<= 1;
                }
                table[i] = (ushort)crc;
            }
        }
    }

    public static	class	Crc32
    {
        static readonly	uint[]	table	=	new	uint[256];

        const UInt32 poly = 0xEDB88320;

        public static	uint ComputeChecksum(byte[] bytes)
        {
            // Starts with all ones and inverts on return, so an empty array yields ~0xFFFFFFFF,
            // which is 0.
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte index = (byte)(((crc) & 0xff) ^ bytes[i]);
                crc = (uint)((crc >> 8) ^ table[index]);
            }
            return ~crc;
        }

        public static	byte[]	ComputeChecksumBytes(byte[] bytes)
        {
            uint crc = ComputeChecksum(bytes);
            return BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// Same reflected scheme as Crc16 but 32 bits wide; table[128] equals poly because its only
        /// set bit reaches bit 0 on the last of the eight shifts.
        /// </summary>
        static Crc32()
        {
            UInt32 temp = 0;
            for (uint i = 0; i < table.Length; ++i)
            {
	            temp = i;
	            for (int j = 8; j > 0; --j)
	            {
		            if ((temp & 1) == 1)
		            {
			            temp = (uint)((temp >> 1) ^ poly);
		            }
		            else
		            {
			            temp >>= 1;
		            }
	            }
	            table[i] = temp;
            }
        }
    }
}
