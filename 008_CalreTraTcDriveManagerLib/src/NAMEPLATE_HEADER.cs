/*
 * Defines the binary parts of a nameplate: the four-byte definition of an item, the raw data of an
 * item, and the header. The header's byte-array constructor reads a fixed 24-byte layout, and
 * GetBytes writes the same fields in the same order, so a parsed header can be written back. An
 * item definition holds a data type, a unit numerator and denominator and a decimal count, and
 * maps the data type to a byte size per element. Both Clone methods return copies that share no
 * arrays with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using CalreTra.TcBaseData;

using CalreTra.TcDriveBase;
using Privalix.TcMbxGateway;



namespace CalreTra.TcDriveManagerLib
{
    #region Nameplate Item

    /// <summary>
    /// Item definition
    /// </summary>
    public class NAMEPLATE_ITEM_DEF
    {
        /// <summary>
        /// Holds a DataTypeType value; GetDataByteSize uses it to choose the element size.
        /// </summary>
        public byte dataType;
        public byte unitSiNumerator;
        public byte unitSiDenominator;
        public byte unitPrefix; //byte[0..7]: quantity of decimal places towards the left, byte[8..255]: quantity of decimal places towards the right

        public NAMEPLATE_ITEM_DEF()
        {
        }

        public NAMEPLATE_ITEM_DEF(DataTypeType datatypeEnum,
            DataSheetDataUnitType unitSiNumeratorEnum,
            DataSheetDataUnitType unitSiDenominatorEnum,
            int nDecimals)
        {
            this.dataType = (byte)datatypeEnum;
            this.unitSiNumerator = (byte)unitSiNumeratorEnum;
            this.unitSiDenominator = (byte)unitSiDenominatorEnum;
            // A negative decimal count is stored as 256 + nDecimals, e.g. -1 becomes 255 and -3
            // becomes 253; counts from 0 to 255 are stored unchanged.
            this.unitPrefix = nDecimals < 0 ? (byte)(nDecimals + 1 + 255) : (byte)nDecimals;
        }

        /// <summary>
        /// Writes the fields in declaration order: data type, unit numerator, unit denominator,
        /// prefix.
        /// </summary>
        internal byte[] GetBytes()
        {
            byte[] pByte = new byte[4]
            {
                dataType, unitSiNumerator, unitSiDenominator, unitPrefix
            };

            return pByte;
        }

        /// <summary>
        /// Returns the element count times 1, 2, 4 or 8 bytes, chosen by data type, e.g. uint16
        /// with 3 elements gives 6; a data type that is not listed gives 0 whatever the count.
        /// </summary>
        internal int GetDataByteSize(int nEleCount = 1)
        {
            if (this.dataType == (byte)DataTypeType.boolean ||
                this.dataType == (byte)DataTypeType.int8 ||
                this.dataType == (byte)DataTypeType.uint8 ||
                this.dataType == (byte)DataTypeType.visibleString ||
                this.dataType == (byte)DataTypeType.uint81 ||
                this.dataType == (byte)DataTypeType.PARAMETER_DATATYPE_UNICODE16)
            {
                return nEleCount;
            }
            else if (this.dataType == (byte)DataTypeType.int16 ||
                this.dataType == (byte)DataTypeType.uint16 ||
                this.dataType == (byte)DataTypeType.uint161 ||
                this.dataType == (byte)DataTypeType.PARAMETER_DATATYPE_UNICODE32)
            {
                return 2 * nEleCount;
            }
            else if (this.dataType == (byte)DataTypeType.int32 ||
                this.dataType == (byte)DataTypeType.uint32 ||
                this.dataType == (byte)DataTypeType.uint321 ||
                this.dataType == (byte)DataTypeType.real32 ||
                this.dataType == (byte)DataTypeType.PARAMETER_DATATYPE_DT ||
                this.dataType == (byte)DataTypeType.PARAMETER_DATATYPE_TIME)
            {
                return 4 * nEleCount;
            }
            else if (this.dataType == (byte)DataTypeType.int64 ||
                this.dataType == (byte)DataTypeType.uint64 ||
                this.dataType == (byte)DataTypeType.real64 ||
                this.dataType == (byte)DataTypeType.PARAMETER_DATATYPE_BIT128 ||
                this.dataType == (byte)DataTypeType.uint641 ||
                this.dataType == (byte)DataTypeType.PARAMETER_DATATYPE_DATE)
            {
                return 8 * nEleCount;
            }

            return 0;
        }

        internal NAMEPLATE_ITEM_DEF Clone()
        {
            // Every field is a byte, so the shallow copy is fully independent of the source.
            return (NAMEPLATE_ITEM_DEF)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Item data
    /// </summary>
    public class NAMEPLATE_DATA
    {
        /// <summary>
        /// Data
        /// </summary>
        public byte[] dataByteArr;

        internal NAMEPLATE_DATA Clone()
        {
            // The byte array is copied element by element, so changing the clone leaves the source
            // intact; a null array stays null in the clone.
            NAMEPLATE_DATA data = new NAMEPLATE_DATA();

            if (dataByteArr != null)
            {
                data.dataByteArr = new byte[dataByteArr.Length];
                Array.Copy(dataByteArr, data.dataByteArr, dataByteArr.Length);
            }

            return data;
        }
    }

    #endregion

    #region Nameplate header

    /// <summary>
    /// Nameplate header
    /// </summary>
    public class NAMEPLATE_HEADER
    {
        /// <summary>
        /// Length of the serialized header: 8 owner bytes, FileID, Version, 6 reserved bytes and
        /// four 2-byte fields, 8 + 1 + 1 + 6 + 8 = 24.
        /// </summary>
        public readonly static int nNamePlateHeaderLen = 24;

        private static readonly string defaultOwner = "Privalix";
        /// <summary>
        /// Not serialized; it is used to turn Owner into text and to build the default owner bytes.
        /// The parameterless constructor leaves it null, so such an instance needs Owner set before
        /// GetBytes.
        /// </summary>
        private System.Text.Encoding encoding;

        /// <summary>
        /// Owner identifier
        /// </summary>
        public byte[] Owner;

        /// <summary>
        /// File identifier
        /// </summary>
        public byte FileID;

        /// <summary>
        /// Version
        /// </summary>
        public byte Version;

        /// <summary>
        /// Reserved bytes
        /// </summary>
        public byte[] reserved;
        
        /// <summary>
        /// CRC length in bytes
        /// </summary>
        public ushort nQuickCRCLenInByte;

        /// <summary>
        /// CRC for quick read
        /// </summary>
        public ushort nQuickCRC16CCITT;

        /// <summary>
        /// Nameplate file length in bytes
        /// </summary>
        public ushort nFileSize;

        /// <summary>
        /// Total CRC for full validation
        /// </summary>
        public ushort nTotalCRC16CCITT;


        public NAMEPLATE_HEADER()
        {
        }

        /// <summary>
        /// Reads the header from the start of the array; bytes past offset 24 are ignored.
        /// </summary>
        public NAMEPLATE_HEADER(byte[] byteArr, System.Text.Encoding encoding)
        {
            this.encoding = encoding;
             
            int nByteArrLen = byteArr.Length;
            // An array shorter than 24 bytes, including an empty one, throws before any field is
            // read.
            if (nByteArrLen == 0 || nByteArrLen < NAMEPLATE_HEADER.nNamePlateHeaderLen)
            {
                throw new Exception("No header is found.");
            }

            this.Owner = new byte[8];
            Array.Copy(byteArr, this.Owner, 8);

            this.FileID = byteArr[8];
            this.Version = byteArr[9];

            this.reserved = new byte[6];
            Array.Copy(byteArr, 10, this.reserved, 0, 6);

            // The four 2-byte fields are read with BitConverter, so they use the platform's byte
            // order, the same order GetBytes writes them in.
            this.nQuickCRCLenInByte = BitConverter.ToUInt16(byteArr, 16);
            this.nQuickCRC16CCITT = BitConverter.ToUInt16(byteArr, 18);
            this.nFileSize = BitConverter.ToUInt16(byteArr, 20);
            this.nTotalCRC16CCITT = BitConverter.ToUInt16(byteArr, 22);
        }

        public string GetOwnerInString()
        {
            if (this.Owner != null)
            {
                return Extra.ConvertByteArrayToString(this.Owner, this.encoding);
            }
            return null;
        }

        /// <summary>
        /// nQuickCRCLenInByte, both CRCs and nFileSize stay 0, so GetByteSize of a new nameplate is
        /// just the header length until the file size is set.
        /// </summary>
        public static NAMEPLATE_HEADER NewHeader(System.Text.Encoding encoding)
        {
            NAMEPLATE_HEADER ret = new NAMEPLATE_HEADER()
            {
                encoding = encoding,
                Owner = encoding.GetBytes(defaultOwner),
                FileID = 1,
                Version = 1,
                reserved = new byte[6]
            };

            return ret;
        }

        internal byte[] GetBytes()
        {
            System.Collections.Generic.List<byte> ret = new System.Collections.Generic.List<byte>();

            // A missing owner or reserved array is created here and stored on the instance, so
            // GetBytes also fills these fields.
            if (this.Owner == null)
                this.Owner = this.encoding.GetBytes(defaultOwner);

            ret.AddRange(this.Owner);
            ret.Add(this.FileID);
            ret.Add(this.Version);

            if (this.reserved == null)
                this.reserved = new byte[6];

            ret.AddRange(this.reserved);
            // The ushort fields follow in the order the byte-array constructor reads them, at
            // offsets 16, 18, 20 and 22.
            ret.AddRange(BitConverter.GetBytes(this.nQuickCRCLenInByte));
            ret.AddRange(BitConverter.GetBytes(this.nQuickCRC16CCITT));
            ret.AddRange(BitConverter.GetBytes(this.nFileSize));
            ret.AddRange(BitConverter.GetBytes(this.nTotalCRC16CCITT));

            return ret.ToArray();
        }
    }
    #endregion
}
