/*
 * Decodes CoE SDO information replies from raw byte arrays into typed fields. SdoObjectsCount
 * looks up per-list object counts by list type code. SdoInfoObjDesc splits an object description
 * into a six-byte header and a name. SdoInfoEntryDesc splits an entry description into a ten-byte
 * header and a data area whose optional unit, default, minimum, maximum and name are found from
 * the ValueInfo flags and BitLength. Multi-byte fields are read with BitConverter, so they follow
 * host byte order.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using System;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// SDO infos are represented via some objects (for example SDO Info Object Description, Sdo Info Entry Description, SDO Info Value Entry, etc)
    /// </summary>
    internal class SdoObjectsCount
    {
        public UInt16 AllObjectCount;
        public UInt16 RxPdoObjectCount;
        public UInt16 TxPdoObjectCount;
        public UInt16 BackupObjectCount;
        public UInt16 StartupObjectCount;

        /// <summary>
        /// Any list type code not matched returns 0.
        /// </summary>
        internal int GetCount(UInt16 nListType)
        {
            if (nListType == CoE.INFO_LIST_TYPE_ALL)
            {
                return AllObjectCount;
            }
            else if (nListType == CoE.INFO_LIST_TYPE_RXPDO)
            {
                return RxPdoObjectCount;
            }
            else if(nListType == CoE.INFO_LIST_TYPE_TXPDO)
            {
                return TxPdoObjectCount;
            }
            else if(nListType == CoE.INFO_LIST_TYPE_BACKUP)
            {
                return BackupObjectCount;
            }
            else if (nListType == CoE.INFO_LIST_TYPE_SET)
            {
                return StartupObjectCount;
            }
            return 0;
        }
    }

    internal class SdoInfoObjDesc
    {
        public UInt16 Index;
        public UInt16 DataType;
        public Byte MaxSubIndex;
        public Byte ObjectCode;
        private Byte[] NameByteArr;

        public SdoInfoObjDesc(Byte[] byteArr)
        {

            // Needs seven or more bytes; for shorter or null input every field stays zero and the
            // name null, so GetName returns null.
            if (byteArr != null && byteArr.Length > 6)
            {
                // The header holds the index at bytes 0–1, the data type at 2–3, the max subindex
                // at 4 and the object code at 5.
                this.Index = BitConverter.ToUInt16(byteArr, 0);
                this.DataType = BitConverter.ToUInt16(byteArr, 2);
                this.MaxSubIndex = byteArr[4];
                this.ObjectCode = byteArr[5];

                int nStartParamIdx = 6;
                int nByteArrLength = byteArr.Length;
                this.NameByteArr = new Byte[nByteArrLength - nStartParamIdx];
                for (int i = nStartParamIdx; i < nByteArrLength; i++)
                {
                    NameByteArr[i - nStartParamIdx] = byteArr[i];
                }
            }
        }

        public String GetName()
        {
            if (this.NameByteArr != null && this.NameByteArr.Length > 0)
            {
                // Uses the shared CoE.Encoding, whereas the entry description's GetName takes its
                // encoding from the caller.
                return  Extra.ConvertByteArrayToString(this.NameByteArr, CoE.Encoding);
            }
            return null;
        }
    }

    /// <summary>
    /// This object describes one particular entry of an object (CoE)  
    /// 
    /// ref. IEC 61158-5-12
    /// </summary>
    internal class SdoInfoEntryDesc
    {
        public UInt16 Index; 
        public Byte SubIndex;
        public Byte ValueInfo; 
        public UInt16 DataType;
        public UInt16 BitLength;
        public UInt16 ObjAccess;

        public Byte[] DataByteArr;
        
        public SdoInfoEntryDesc(Byte[] byteArr)
        {
           
            // Needs eleven or more bytes: index 0–1, subindex 2, value info 3, data type 4–5, bit
            // length 6–7, access 8–9, with the rest copied into DataByteArr.
            if (byteArr != null && byteArr.Length > 10)
            {
                this.Index = BitConverter.ToUInt16(byteArr, 0);
                this.SubIndex = byteArr[2];
                this.ValueInfo = byteArr[3];
                this.DataType = BitConverter.ToUInt16(byteArr, 4);
                this.BitLength = BitConverter.ToUInt16(byteArr, 6);
                this.ObjAccess = BitConverter.ToUInt16(byteArr, 8);

                int nStartParamIdx = 10;
                int nByteArrLength = byteArr.Length;
                this.DataByteArr = new Byte[nByteArrLength - nStartParamIdx];
                for (int i = nStartParamIdx; i < nByteArrLength; i++)
                {
                    DataByteArr[i - nStartParamIdx] = byteArr[i];
                }
            }
        }

        /// <summary>
        /// Bit 3 flags a 4-byte unit at the start of DataByteArr; bits 4, 5 and 6 flag the default,
        /// minimum and maximum, each BitLength bits long and stored in that order.
        /// </summary>
        public Boolean IsUnitIncluded { get { return ((this.ValueInfo & 0x08) >> 3) == 0x01; } }
        public UInt32? GetUnitType()
        {
            if(this.IsUnitIncluded && this.DataByteArr!=null && this.DataByteArr.Length >= 4)
            {
              return  BitConverter.ToUInt32(this.DataByteArr, 0); 
            }
            return null; 
        }
        public Boolean IsDefaultValueIncluded {  get { return ((this.ValueInfo & 0x10) >> 4) == 0x01; } }
        public Boolean IsMinValueIncluded {  get { return ((this.ValueInfo & 0x20) >> 5) == 0x01; } }
        public Boolean IsMaxValueIncluded {  get { return ((this.ValueInfo & 0x40) >> 6) == 0x01; } }


        /// <summary>
        /// The default directly follows the unit, so it starts on byte 4 or byte 0 and is copied
        /// bytewise; a 12-bit length rounds up to 2 bytes. The strict length check needs one byte
        /// more than the value.
        /// </summary>
        public Byte[] GetDefaultValueBytes()
        {
            int nUnit = IsUnitIncluded ? 4 : 0;
            int nLength = (int)Math.Ceiling((double)BitLength / 8);

            if (this.IsDefaultValueIncluded && this.DataByteArr != null && this.DataByteArr.Length > (nUnit + nLength))
            {
                Byte[] defaultByteArr = new Byte[nLength];
                for (int i = nUnit; i < (nUnit + nLength); i++)
                {
                    defaultByteArr[i - nUnit] = this.DataByteArr[i];
                }
                DMUtil.Restrict(defaultByteArr, this.BitLength);
                return defaultByteArr; 
            }
            return null;
        }

        public Byte[] GetMinValueBytes()
        {
            int nLength = (int)Math.Ceiling((double)BitLength / 8);
            // The offset is kept in bits because a default of BitLength bits need not end on a
            // byte boundary; e.g. a unit plus a 12-bit default give 44 bits and nShiftBytes 5, so
            // with nLength 2 the data must exceed 7 bytes.
            int nShiftParam = 0;

            if (this.IsUnitIncluded)
            {
                nShiftParam = 32; //bit length of unit is 4 bytes = 32bits
            }
            if (this.IsDefaultValueIncluded)
            {
                nShiftParam += BitLength; // default val
            }

            int nShiftBytes = nShiftParam / 8;
            if (this.IsMinValueIncluded && this.DataByteArr != null && this.DataByteArr.Length > nShiftBytes + nLength)
            {
                // DMUtil.ShiftRight gets the bit offset, and the first nLength bytes of its result
                // are taken as the minimum.
                Byte[] shiftedArr = DMUtil.ShiftRight(this.DataByteArr, nShiftParam);
                Byte[] minValByteArr = new Byte[nLength];
                for (int i = 0; i < nLength; i++)
                {
                    minValByteArr[i] = shiftedArr[i];
                }
                DMUtil.Restrict(minValByteArr, this.BitLength);
                return minValByteArr; 
            }
            return null;
        }

        public Byte[] GetMaxValueBytes()
        {
            int nLength = (int)Math.Ceiling((double)BitLength / 8);
            // Same layout as the minimum, plus the minimum's bits; e.g. 16-bit values with unit,
            // default and minimum give 32 + 16 + 16 = 64 bits.
            int nShiftParam = 0;

            if (this.IsUnitIncluded)
            {
                nShiftParam = 32; //bit length of unit is 4 bytes = 32bits
            }
            if (this.IsDefaultValueIncluded)
            {
                nShiftParam += BitLength; // default val
            }
            if (this.IsMinValueIncluded)
            {
                nShiftParam += BitLength; // min val
            }

            int nShiftBytes = nShiftParam / 8;
            if (this.IsMaxValueIncluded && this.DataByteArr!= null && this.DataByteArr.Length > nShiftBytes+ nLength)
            {
                Byte[] shiftedArr = DMUtil.ShiftRight(this.DataByteArr, nShiftParam);
                Byte[] maxValByteArr = new Byte[nLength];
                for(int i = 0; i < nLength; i++)
                {
                    maxValByteArr[i] = shiftedArr[i];
                }
                DMUtil.Restrict(maxValByteArr, this.BitLength);
                return maxValByteArr;
            }
            return null;
        }

        /// <summary>
        /// The name follows every value present; e.g. 16-bit values with all four flags give 32 +
        /// 48 = 80 bits, so the data must exceed 10 bytes.
        /// </summary>
        public String GetName(Encoding encoding)
        {
            int nLength = (int)Math.Ceiling((double)BitLength / 8);
            int nShiftParam = 0;
            if (this.IsUnitIncluded)
            {
                nShiftParam = 32; //bit length of unit is 4 bytes = 32bits
            }
            if (this.IsDefaultValueIncluded)
            {
                nShiftParam += BitLength; // default val
            }
            if (this.IsMinValueIncluded)
            {
                nShiftParam += BitLength; // min val
            }
            if (this.IsMaxValueIncluded)
            {
                nShiftParam += BitLength; // max val
            }

            int nShiftBytes = nShiftParam / 8;

            // No flag is needed here; with no value flags the shift is 0 and the whole data area
            // is decoded.
            if (this.DataByteArr != null && this.DataByteArr.Length > nShiftBytes)
            {
                return Extra.ConvertByteArrayToString(DMUtil.ShiftRight(this.DataByteArr, nShiftParam), encoding);
            }

            return null;

        }
    }
}
