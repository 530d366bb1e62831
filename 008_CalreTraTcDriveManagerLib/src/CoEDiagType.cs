using System;
using System.Collections.Generic;
using System.Text;
using CalreTra.TcBaseData;


/// <summary>
/// Flag bit assignment:
///
///   /-------------------------------------------------------\
///   | Bit  | 15  14  13  12| 11  10   9   8|  7   6   5   4 |  3   2   1   0 |
///   | Info |xx   xx   xx   xx| Number of para| xx   xx   xx   xx | Type of diagnosis |
///   \-------------------------------------------------------/
///   | Bit  | 31  30  29  28| 27  26  25  24| 23  22  21  20| 19  18  17  16|
///   | Info |xx   xx   xx   xx| xx   xx   xx   xx|  xx   xx   xx   xx | xx   xx   xx   xx |
///   \-------------------------------------------------------/
/// The meaning of the Flag bits are as follows:
/// Bit0        Type of diagnosis; see following table
/// Bit1-3      Type of diagnosis; see following table
/// Bit4        Time Stamp: 0 = system time (DC mode) for the manufacturer's own devices, UTC for 3rd party CoE slaves
///                         1 = local time
/// Bit5-7      reserved = 0
/// Bit8-11     Number of parameters (0-15)
/// Bit12-15    reserved = 0
/// Bit0-3      Type of diagnosis
///             Value  Diag message
///                 0  [None]
///                 1  [Info message]
///                 2  [Warning]
///                 3  [Error]
///                 4  [Internal error] This diagnosis is reserved for the manufacturer's error messages.
///                 5  [Error, Reset: channel, module] Condition: the message can only appear following module initialization.
///                 6  [Error, PDO invalid] Condition: the message can only appear following the PDO mapping.
///                 7  [Error, Ident invalid] Condition: the message can only appear following module initialization.
///                 8  [Error, Reset: Channel] Condition: the message can only appear following initialization of the channel.
///
/// </summary>
namespace CalreTra.TcDriveManagerLib
{

    public class CoEDiagTypeFlag
    {
        public ushort DiagType;
        public bool IsLocalTimeStamp;
        public ushort resv;
        public ushort NumberOfParameters;

        public CoEDiagTypeFlag(ushort nFlag)
        {
            // Bits 0-3 give the diagnosis type, so the value is always in 0..15; bit 4 selects
            // local time over system or UTC time.
            DiagType = (ushort)(nFlag & 0xf);
            IsLocalTimeStamp = Convert.ToBoolean((nFlag & 0x10) >> 4);
            // This mask keeps 8 bits (8-15) rather than 4, so any set bits in 12-15 raise the
            // count above 15; e.g. 0x1203 gives 0x12 = 18 parameters.
            NumberOfParameters = (ushort)((nFlag >> 8) & 0xff);
        }
    }


    public class CoEDiagParameter
    {
        public ushort FlagSwitch;
        public ushort DataTypeIndex;
        public ushort ParameterByteSize;
        public bool? ShowTextID;
        public byte[] Parameter;
        public ushort TotalByteSize;


        //        Each parameter has a 2-byte flag that contains information on the data type of the parameter, as well as the byte size of the data if required.
        //The flag contents are formatted as follows:
        //15  14  13  12  11  10  9   8   7   6   5   4   3   2   1   0
        //   Format specifier    Byte size of data

        //Format specifier (Bit 15-12)
        // * 0: Data type is an integer data type in accordance with the DataType specifier and corresponding to the
        //      EtherCAT specification (values of the DataType specifier are identical to the CoE Index; see 5.2.3).
        // * 1: Data type is HEX array type (OCTET_STRING). The specific array is of a length that can be derived
        //      from the E2P library of the corresponding module.
        // * 2: Data type is "string".
        // * 4: Data type is UINT16. Corresponds to a parameter that varies according to specific modules or that
        //      can take variable values at runtime.

        public CoEDiagParameter(byte[] byteArr, int nStartByteId)
        {
            // The flag word is read little-endian (on the usual x86 platform); the parameter data
            // starts right after it, at nStartByteId + 2.
            ushort flagSwitch = BitConverter.ToUInt16(byteArr, nStartByteId); // uint16

            // High bit marker for format specifier (bit15-12)
            this.FlagSwitch = (ushort)((flagSwitch & 0xF000) >> 12);

            // Specifiers other than 0-4 leave DataTypeIndex and ParameterByteSize at 0, so the
            // parameter takes just its 2 flag bytes and prints as empty text.
            if (this.FlagSwitch == 0)
            {
                // For format 0 the low 12 bits are a CoE data type index and the size is implied
                // by that type; any type not listed below (bool, 8-bit) is treated as one byte.
                this.DataTypeIndex = (ushort)(flagSwitch & 0x0FFF);
                this.ParameterByteSize = 1;
                if (this.DataTypeIndex == CoE.DEFTYPE_UNSIGNED16 || this.DataTypeIndex == CoE.DEFTYPE_INTEGER16)
                    this.ParameterByteSize = 2;
                else if (this.DataTypeIndex == CoE.DEFTYPE_UNSIGNED32 || this.DataTypeIndex == CoE.DEFTYPE_INTEGER32 || this.DataTypeIndex == CoE.DEFTYPE_REAL32)
                    this.ParameterByteSize = 4;
                else if (this.DataTypeIndex == CoE.DEFTYPE_REAL64 || this.DataTypeIndex == CoE.DEFTYPE_INTEGER64 || this.DataTypeIndex == CoE.DEFTYPE_UNSIGNED64)
                    this.ParameterByteSize = 8;
            }
            else if (this.FlagSwitch == 1) // OCTETSTRING
            {
                this.DataTypeIndex = CoE.DEFTYPE_OCTET_STRING;
                // For formats 1-4 the low 12 bits are the byte size, e.g. flag 0x2005 is a 5-byte
                // string.
                this.ParameterByteSize = (ushort)(flagSwitch & 0x0FFF);
            }
            else if (this.FlagSwitch == 2) // STRING
            {
                this.DataTypeIndex = CoE.DEFTYPE_VISIBLE_STRING;
                this.ParameterByteSize = (ushort)(flagSwitch & 0x0FFF);
            }
            else if (this.FlagSwitch == 3) // UNICODE STRING
            {
                this.DataTypeIndex = CoE.DEFTYPE_UNICODE_STRING;
                this.ParameterByteSize = (ushort)(flagSwitch & 0x0FFF);
            }
            else if (this.FlagSwitch == 4) // UINT16 vary according to specific modules
            {
                this.DataTypeIndex = CoE.DEFTYPE_UNSIGNED16;
                this.ParameterByteSize = (ushort)(flagSwitch & 0x0FFF);
                // Only format 4 sets ShowTextID, so GetParameterText prints it as a text id before
                // any numeric type check.
                ShowTextID = true;
            }
            if (this.ParameterByteSize > 0)
            {
                this.Parameter = new byte[this.ParameterByteSize];
                // Throws ArgumentException when the telegram holds fewer bytes than the declared
                // size.
                Array.Copy(byteArr, nStartByteId + 2, this.Parameter, 0, this.ParameterByteSize);
            }
            // The caller advances by this to reach the next parameter; e.g. a UINT32 gives 2 + 4 =
            // 6.
            this.TotalByteSize = (ushort)(2 + ParameterByteSize);
        }

        /// <summary>
        /// paraFormat "s" or "x" (case-insensitive) selects decimal or hex for integers; strings
        /// and octet strings only print for "s", anything else yields an empty string.
        /// </summary>
        public string GetParameterText(string paraFormat)
        {
            if (this.DataTypeIndex == CoE.DEFTYPE_OCTET_STRING)
            {
                if (string.Compare(paraFormat, "s", true) == 0)
                {
                    if (this.Parameter != null)
                        return BitConverter.ToString(this.Parameter).Replace("-", " ");
                }
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_VISIBLE_STRING || this.DataTypeIndex == CoE.DEFTYPE_UNICODE_STRING)
            {
                if (string.Compare(paraFormat, "s", true) == 0)
                {
                    if (this.Parameter != null)
                        return Extra.ConvertByteArrayToString(Parameter, CoE.Encoding);
                }
            }
            else if (this.ShowTextID.HasValue && this.ShowTextID.Value)
            {
                ushort nTextID = 0;
                if (this.Parameter != null)
                {
                    // Format 4 byte sizes below 2 make this read throw.
                    nTextID = BitConverter.ToUInt16(Parameter, 0); // 11014.  -> Copy to local buffer beforehand!!!!!!
                    if (string.Compare(paraFormat, "s", true) == 0)
                        return nTextID.ToString();
                    else if (string.Compare(paraFormat, "x", true) == 0)
                        return nTextID.ToString(paraFormat);

                }
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_BOOLEAN)
            {
                return BitConverter.ToBoolean(Parameter, 0).ToString();
            }
            else if (this.DataTypeIndex == 2)
            {
                SByte val = (SByte)Parameter[0];
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_INTEGER16)
            {
                Int16 val = BitConverter.ToInt16(Parameter, 0);
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_INTEGER32)
            {
                Int32 val = BitConverter.ToInt32(Parameter, 0);
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == 5)
            {
                byte val = Parameter[0];
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_UNSIGNED16)
            {
                UInt16 val = BitConverter.ToUInt16(Parameter, 0);
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_UNSIGNED32)
            {
                UInt32 val = BitConverter.ToUInt32(Parameter, 0);
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_REAL32)
            {
                return BitConverter.ToSingle(Parameter, 0).ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_REAL64)
            {
                return BitConverter.ToDouble(Parameter, 0).ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_INTEGER64)
            {
                Int64 val = BitConverter.ToInt64(Parameter, 0);
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }
            else if (this.DataTypeIndex == CoE.DEFTYPE_UNSIGNED64)
            {
                UInt64 val = BitConverter.ToUInt64(Parameter, 0);
                if (string.Compare(paraFormat, "x", true) == 0)
                    return val.ToString(paraFormat);
                else
                    return val.ToString();
            }

            // Reached for unhandled types and for formats a branch does not accept.
            return string.Empty;
        }
    }
    public class CoEDiagType
    {
        public ushort DiagCodeIdentify { get; set; }
        public ushort? SlotNr { get; set; } // diag type 0xe802
        public ushort? ChannelNr { get; set; } // diag type 0xe002
        public CoEDiagTypeFlag Flags { get; set; }    // Diag State Flags
        public ushort TextID { get; set; }
        public ulong TimeStamp { get; set; }
        public List<CoEDiagParameter> CoEDiagParameters { get; private set; }

        // This class is used for stream parse for diag telegram
        public CoEDiagType(byte[] byteArr)
        {
            if (byteArr != null)
            {
                this.DiagCodeIdentify = BitConverter.ToUInt16(byteArr, 0);
                if (this.DiagCodeIdentify == 0xe802) // slot diag
                {
                    ushort nValue = BitConverter.ToUInt16(byteArr, 2);
                    // A number of 0 leaves SlotNr null; any other value is stored one lower, so
                    // slot 1 becomes 0.
                    if (nValue > 0)
                        SlotNr = (ushort)(nValue - 1); // convert to 0 index
                }
                else if (this.DiagCodeIdentify == 0xe002) // channel diag
                {
                    ushort nValue = BitConverter.ToUInt16(byteArr, 2);
                    if (nValue > 0)
                        ChannelNr = (ushort)(nValue - 1); // convert to 0 index
                }

                // Each field is read only if the array holds all its bytes; a short array leaves
                // later fields at their defaults and Flags null, so no parameters are parsed.
                if (byteArr.Length > (0x4 + 1))
                    this.Flags = new CoEDiagTypeFlag(BitConverter.ToUInt16(byteArr, 4));
                if (byteArr.Length > (0x6 + 1))
                    this.TextID = BitConverter.ToUInt16(byteArr, 6);
                if (byteArr.Length > (0x8 + 7))
                    this.TimeStamp = BitConverter.ToUInt64(byteArr, 8);

                ushort nCount = 0;
                // CoEDiagParameters stays null, not empty, when there are no flags or zero
                // parameters.
                if (this.Flags != null && this.Flags.NumberOfParameters > 0)
                {
                    this.CoEDiagParameters = new List<CoEDiagParameter>();
                    int nStartIndex = 16;
                    while (nCount < this.Flags.NumberOfParameters)
                    {
                        // Stops quietly when fewer than 3 bytes remain after the start, so the
                        // list can hold fewer entries than NumberOfParameters.
                        if(nStartIndex+2 >= byteArr.Length)
                            break;
                        CoEDiagParameter coeDiagPara = new CoEDiagParameter(byteArr, nStartIndex);
                        CoEDiagParameters.Add(coeDiagPara);

                        // A zero-size parameter still advances by 2, so the loop always makes
                        // progress.
                        nStartIndex += coeDiagPara.TotalByteSize;
                        nCount++;
                    }
                }
            }
        }
    }
}
