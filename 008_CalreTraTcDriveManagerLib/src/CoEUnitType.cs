using System;

namespace CalreTra.TcDriveManagerLib
{
    public class CoEUnitType
    {
        // PhysicalUnitsStructure CoE content contains 5 bytes, the defination was following:
        // Byte 0_1 Numerator Code and Prefix
        // Byte 1_2 Denominatore Code and resv
        // Byte 3_4_5 is undefined

        // This class was used to phase CoE 0x2064 Subindex 2 content   
        private ulong unitValue;

        /// <summary>
        /// Only the low 32 bits are used: bits 8-15 denominator, 16-23 numerator, 24-31 prefix;
        /// bits 0-7 are ignored.
        /// </summary>
        public CoEUnitType(ulong unitValue)
        {
            this.unitValue = unitValue;
            ushort value = (ushort)(unitValue & 0xffff);

            this.DenominatorCode = (byte)((value >> 8) & 0xff);
            value = (ushort)((unitValue >> 16) & 0xffff);
            this.NumeratorCode = (byte)(value & 0xff);
            this.Prefix = (byte)((value >> 8) & 0xff);
            // Values 0xEE-0xFF become negative (0xFF -> -1, 0xEE -> -18); 0x80-0xED stay positive.
            if (this.Prefix >= 0xee)
                this.Prefix = this.Prefix - 0xff - 1;  // convert UInt8 int to SInt8    (255 -> -1)
        }

        public ulong RawCode
        {
            get
            {
                return this.unitValue;
            }
        }


        public int Prefix { get; private set; }

        public byte DenominatorCode { get; private set; }

        public byte NumeratorCode { get; private set; }

        public CoEUnitType Clone()
        {
            // A shallow copy is enough because all fields are value types.
            return (CoEUnitType)this.MemberwiseClone();
        }
    }


    public class CoEExtUnitType
    {
        // MANUFACTURERCHANGEABLEVARIABLE Structure CoE content contains 8 bytes, the defination was following:
        // Byte 0_1 IndexDenominator (Index 227, subindex 1 value)
        // Byte 1 SubIndexDenominator (Index 227, subindex 1 value))
        // Byte 2_3 IndexNumerator (Index 227, subindex 2 value)
        // Byte 3 SubIndexNumerator (Index 227, subindex 2 value)
        // Byte 4 Prefix (Index 227, subindex 3 value)
        // Byte 5_6_7 is undefined

        // This class is constructor parameter is t a 8 bytes ulong values,
        // constructor parameter is only equal to Index227DataStream
        // This class was used to phase CoE 0x2064 Subindex 1 content   
        private ulong extUnitValue;

        public CoEExtUnitType(ulong extUnitValue)
        {
            this.extUnitValue = extUnitValue;
            this.Init();
        }
        public ulong RawCode
        {
            get
            {
                return this.extUnitValue;
            }
        }

        public int NumeratorIndex { get; private set; }

        public int NumeratorSubIndex { get; private set; }

        public int DenominatorIndex { get; private set; }

        public int DenominatorSubIndex { get; private set; }
        public int Prefix;

        /// <summary>
        /// Fields are taken from bit offsets 8, 24, 32, 48 and 56; bits 0-7 and 40-47 are never
        /// read.
        /// </summary>
        private void Init()
        {
            ulong value = this.extUnitValue;

            // Byte 0 -> IndexDenominator (Index 227, subindex 1 value)
            // Byte 1 -> SubIndexDenominator (Index 227, subindex 1 value))
            this.DenominatorIndex = (int)((value >> 8) & (ulong)0xffff);
            this.DenominatorSubIndex = (ushort)((value >> 24) & (ulong)0xff);

            // Byte 2 -> IndexNumerator (Index 227, subindex 2 value)
            // Byte 3 -> SubIndexNumerator (Index 227, subindex 2 value)
            this.NumeratorIndex = (int)((value >> 32) & (ulong)0xffff);
            this.NumeratorSubIndex = (ushort)((value >> 48) & (ulong)0xff);

            // Byte 4 -> Prefix (Index 227, subindex 3 value)
            this.Prefix = (ushort)((value >> 56) & (ulong)0xff);
            // Same signed mapping as CoEUnitType: 0xEE-0xFF map to -18..-1.
            if (Prefix >= 0xee)
                this.Prefix = this.Prefix - 0xff - 1;  // convert UInt8 int to SInt8    (255 -> -1) 
        }

        public CoEExtUnitType Clone()
        {
            return (CoEExtUnitType)this.MemberwiseClone();
        }
    }
}
