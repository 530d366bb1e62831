using System;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Standard reflected CRC-32 setup: polynomial 0x04C11DB7, initial remainder and final XOR both
    /// 0xFFFFFFFF, input bytes and result bit-reversed.
    /// </summary>
    public class CRC32 : CRCSlow
    {
        public CRC32() : base(32, 0x04C11DB7, 0xffffffff, 0xffffffff, true, true)
        {
        }
    }

    /// <summary>
    /// CRC16-CCITT (aka CRC16-CCITT-0-FALSE)
    /// </summary>
    public class CRC16_CCITT : CRCSlow
    {
        /// <summary>
        /// Polynomial 4129 is 0x1021; starts at 0xFFFF, no final XOR and no reflection of input or
        /// output.
        /// </summary>
        public CRC16_CCITT() : base(16, 4129, 0xFFFF, 0, false, false)
        {
        }
    }

    /// <summary>
    /// Bitwise CRC engine with no lookup table, so any width up to 32 and any polynomial, seed, XOR
    /// and reflection mix can be used. Every byte costs eight shift steps.
    /// </summary>
    public class CRCSlow
    {
        // The constructor just sets up some properties of the CRC.
        //
        // The width is the number of bits in the CRC polynomial, not including the ALWAYS IMPLIED "top" (W+1)th bit. 
        // For example, 0x04C11DB7, the 32-bit polynomial in hexadecimal.
        //
        // This implementation does not currently work with widths greater than 32.
        public CRCSlow(uint WIDTH, uint POLYNOMIAL, uint INITIAL_REMAINDER, uint FINAL_XOR_VALUE, 
            bool REFLECT_DATA, bool REFLECT_REMAINDER) 
        {
            m_POLYNOMIAL = POLYNOMIAL;
            m_INITIAL_REMAINDER = INITIAL_REMAINDER;
            m_FINAL_XOR_VALUE = FINAL_XOR_VALUE;
            m_REFLECT_DATA = REFLECT_DATA;
            m_REFLECT_REMAINDER = REFLECT_REMAINDER;

            m_WIDTH = WIDTH;
            // For width 32 this is 1 << 31, which is negative as an int; the uint cast keeps the
            // bit pattern 0x80000000.
            m_TOP_BIT = (uint)(1 << ((int)m_WIDTH - 1));

            // Shifting an int by 32 wraps to a shift of 0 in C#, so (1 << 32) - 1 would give 0.
            // Full width therefore needs the explicit all-ones mask.
            if (m_WIDTH < 32) 
            {
                m_BitMask = (uint)((1 << (int)m_WIDTH) - 1);
            }
            else 
            {
                m_BitMask = 0xFFFFFFFF;
            }
        }

        public uint calc(byte[] Buffer) 
        {
            return calc(Buffer, m_INITIAL_REMAINDER, false);
        }

        // Returns the given buffer's calculated CRC. 
        // If bContinue is true, continues to calculate the CRC using the last calculated
        // CRC as a buffer seed, and ignoring the initial remainder given in the constructor.
        public uint calc(byte[] Buffer, uint initialRemainder, bool bContinue = false) 
        {
            if (bContinue) 
            {
                // Reverses the finishing step of an earlier result (XOR, then reflection) so that
                // result can be used as the running remainder. Example for CRC32: 0xFFFFFFFF ^
                // 0xFFFFFFFF gives back the raw remainder 0.
                initialRemainder = reflectRemainder(initialRemainder ^ m_FINAL_XOR_VALUE);
            }

            uint nRemainder = initialRemainder;

            // A null buffer is treated like an empty one: the seed gets the finishing step and is
            // returned.
            if (Buffer != null)
            {
                for (uint c = 0; c < Buffer.Length; c++)
                {
                    nRemainder = calcByte(Buffer[c], nRemainder);
                }
            }

            // Finishing order is reflect first, then XOR. The bContinue path above undoes these in
            // the opposite order.
            return reflectRemainder(nRemainder) ^ m_FINAL_XOR_VALUE;
        }


		// Return the given byte's calculated CRC (0.. m_Width bits).
		//
		// Lookup tables not used in this implementation, because it is more restrictive
		// and less tolerant in terms of allowed parameters.
		private uint calcByte(byte nByte, uint nRemainder) 
        {
            // Puts the data byte into the top eight bits of the remainder. This needs a width of
            // at least 8, because a negative shift count would be masked by the language and give
            // a wrong alignment.
            nRemainder ^= (uint)(reflectData(nByte, 0x08) << ((int)m_WIDTH - 8));

            // Perform modulo-2 division, a bit at a time.
            for (byte bBit = 8; bBit > 0; bBit--) 
            {
                // Try to divide the current data bit.
                if ((nRemainder & m_TOP_BIT) > 0)
                {
                    nRemainder = ((nRemainder << 1) ^ m_POLYNOMIAL);
                }
                else 
                {
                    nRemainder = (nRemainder << 1);
                }
            }

            // Trim off higher bits FROM LEFT SIDE
            return nRemainder & m_BitMask;
        }


        // Return the given bit's calculated CRC (0..m_Width bits).
        //
        // Lookup tables not used in this implementation, because it is more restrictive
        // and less tolerant in terms of allowed parameters.
        // NOTE: WHEN USING THIS FUNCTION, BE SURE YOU UNDERSTAND ALL OF THE PARAMETERS!!!
        private uint calcBits(byte nByte, uint nRemainder, byte nBitsToCalc)  
        {
            // Bit counts below 8 are raised to 8. The reflected path in reflectData always
            // reverses a full 8 bits.
            if (nBitsToCalc < 8) 
            {
                nBitsToCalc = 8;
            }

            nRemainder ^= (uint)(reflectData(nByte, nBitsToCalc) << ((int)m_WIDTH - 8));

            // Perform modulo-2 division, a bit at a time.
            for (byte bBit = nBitsToCalc; bBit > 0; bBit--) 
            {
                // Try to divide the current data bit.
                if ((nRemainder & m_TOP_BIT) > 0) 
                {
                    nRemainder = (nRemainder << 1) ^ m_POLYNOMIAL;
                }
                else 
                {
                    nRemainder <<= 1;
                }
            }

            // Trim off higher bits FROM LEFT SIDE
            return nRemainder & m_BitMask;
        }


        private byte reflectData(byte nData, byte nBitsToCalc = 8)
        {
            if (m_REFLECT_DATA)
            {
                nData = (byte)crcReflect(nData, 8);
            }
            else 
            {
                // Left-aligns a short bit stream in the byte. With 8 bits the shift is 0 and the
                // byte is unchanged.
                nData <<= 8 - nBitsToCalc; // for non-standard stream lengths
            }

            return nData;
        }


        private uint reflectRemainder(uint nData)
        {
            if (m_REFLECT_REMAINDER) 
            {
                nData = crcReflect(nData, m_WIDTH);
            }

            return nData;
        }


        // Returns the lowest nBits bits of the given value in reversed order.
        private uint crcReflect(uint data, uint nBits)
        {
            uint nResult = 0;
            for (uint b = 0; b < nBits; b++)
            {
                // Example for nBits 4: data 0b0001 becomes 0b1000. Bits above nBits are ignored.
                if ((data & 1) > 0)
                    nResult |= (uint)(1 << ((int)nBits - 1 - (int)b));
                data >>= 1;	// to the right
            }

            return nResult;
        }


        //
        // The CRC parameter definitions are here.  Look at the constructor to better understand
        // how all of the parameters work.
        //

        // The CRC's polynomial. Set this to setup the polynomial in normal notation.
        // For example, m_POLYNOMIAL = 0x04C11DB7.
        private uint m_POLYNOMIAL;

        // The CRC's initial remainder. (Mandatory setting for slow but generic version of CRC)
        private uint m_INITIAL_REMAINDER;	

        // Write the CRC as the XOR value parameter. Usually, m_FINAL_XOR_VALUE = 0xFFFFFFFF, 0x00000000, or 
        // the current value of the remainder (making CRCs continuable).
        private uint m_FINAL_XOR_VALUE;

        // The CRC's reflectData flag.
        private bool m_REFLECT_DATA;

        // The CRC's reflectRemainder flag.
        private bool m_REFLECT_REMAINDER;

        // These variables are calculated in the constructor.
        private uint m_WIDTH;  // The CRC's bit-width.
        private uint m_TOP_BIT;
        private uint m_BitMask;   // Trims off bits from left (right would be easier, but on left for backward compatibility!)
    } // class CRCSlow
}
