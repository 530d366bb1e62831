/*
 * Decodes a raw attribute word and a raw status word into named bit fields. Each class keeps the
 * raw value as its only state. The constructor and the setter, when the value changes, call init
 * to rebuild every derived property from it. Clone builds a new instance from the same raw value,
 * and ToString prints that value in hex.
 */
using System;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using System.Security.Policy;

namespace CalreTra.TcDriveManagerLib
{
    public class SercosAttrInfo
    {
        /// <summary>
        /// Raw 32-bit attribute word; ConversionFactor, DataLength, IsCommand,
        /// DataTypeAndDisplayFormat, Comma and the three write-protect flags are all recomputed
        /// from it by init.
        /// </summary>
        uint nAttr = 0;

        public SercosAttrInfo(uint nAttr)
        {
            this.nAttr = nAttr;
            init();
        }

        public SercosAttrInfo Clone()
        {
            return new SercosAttrInfo(nAttr);
        }

        /// <summary>
        /// Masks and shifts the word into fields: bits 0-15 factor, 16-18 length, 19 command, 20-22
        /// type/format, 24-27 comma, 28-30 write protects. Example 0x30050002 gives factor 2,
        /// length 5, IsCommand false, type 0, comma 0, CP2 true, CP3 true, CP4 false.
        /// </summary>
        private void init()
        {
            ConversionFactor = (UInt16)((nAttr & 0x0000ffff));

            DataLength = (byte)((nAttr & 0x00070000) >> 16);

            IsCommand = (nAttr & 0x00080000) >> 19 == 1;

            DataTypeAndDisplayFormat = (byte)((nAttr & 0x00700000) >> 20);

            Comma = (byte)((nAttr & 0x0F000000) >> 24);

            IsWriteProtectCP2 = (nAttr & 0x10000000) >> 28 == 1;

            IsWriteProtectCP3 = (nAttr & 0x20000000) >> 29 == 1;

            IsWriteProtectCP4 = (nAttr & 0x40000000) >> 30 == 1;
        }

        public uint Attr
        {
            get
            {
                return nAttr;
            }
            set
            {
                // Re-decodes only when the value differs; assigning the same word leaves the
                // derived properties untouched.
                if (nAttr != value)
                {
                    nAttr = value;
                    init();
                }
            }
        }

        public UInt16 ConversionFactor { get; private set; }

        public byte DataLength { get; private set; }

        public bool IsCommand { get; private set; }

        public byte DataTypeAndDisplayFormat { get; private set; }

        public uint Reserved1 { get; private set; }

        public byte Comma { get; private set; }

        public bool IsWriteProtectCP2 { get; private set; }

        public bool IsWriteProtectCP3 { get; private set; }

        public bool IsWriteProtectCP4 { get; private set; }

        public uint Reserved2 { get; private set; }

        public override string ToString()
        {
            return string.Format("0x{0:X8}", Attr);
        }
    }

    class SercosStatusInfo
    {
        /// <summary>
        /// Raw 16-bit status word from which init derives every flag.
        /// </summary>
        private UInt16 status = 0;

        public SercosStatusInfo(UInt16 status)
        {
            this.status = status;
            init();
        }

        public SercosStatusInfo Clone()
        {
            return new SercosStatusInfo(status);
        }

        /// <summary>
        /// Two flags are active-low: IsCommandExecuted and IsDataValid are true when their bits are
        /// clear. Example: status 0x0003 gives set and enabled true, executed true because bit 2 is
        /// 0, error false, data valid true because bit 8 is 0.
        /// </summary>
        private void init()
        {
            IsCommandSet = (status & 1) == 1;
            IsCommandEnabled = (status & 2) == 2;
            IsCommandExecuted = (status & 4) == 0;
            HasCommandError = (status & 8) == 8;
            // Bits 4-7 and 9-15 are kept as raw numbers rather than flags.
            Reserved1 = (byte)((status & 0x00F0) >> 4);
            IsDataValid = (status & 0x0100) == 0;
            Reserved2 = (byte)((status & 0xFE00) >> 9);
        }

        public UInt16 Status
        {
            get
            {
                return status;
            }
            set
            {
                if (status != value)
                {
                    status = value;
                    init();
                }
            }
        }

        public bool IsCommandSet { get; private set; }

        public bool IsCommandEnabled { get; private set; }

        public bool IsCommandExecuted { get; private set; }

        public bool HasCommandError { get; private set; }

        public byte Reserved1 { get; private set; }

        public bool IsDataValid { get; private set; }
        
        public byte Reserved2 { get; private set; }

        public override string ToString()
        {
            return string.Format("0x{0:X4}", Status);
        }
    }
}
