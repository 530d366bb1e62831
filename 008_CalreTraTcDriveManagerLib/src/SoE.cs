/*
 * Reads and writes SERCOS-over-EtherCAT (SoE) drive parameters by their IDN, and builds SoEData
 * descriptions of the parameters a drive reports. Element reads and writes go through the ADS
 * client from the base class, using index group SERCOS_INDEXGROUP and an offset built from
 * channel, IDN and element flag. ReadVal and WriteVal can fall back to a mailbox gateway when that
 * client is absent. Command starts use a second ADS client that follows the main client's address
 * whenever SetTcAdsClient runs. GetOnlineSoEDataList reads the IDN list from IDN 0x11 and calls
 * GetOnlineSoEData for each entry, which combines name, attribute, unit and limit reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using NameType = CalreTra.TcBaseData.NameType;
using CalreTra.TcDriveBase;
using TwinCAT.Ads;
using System.Threading;
using Privalix.TcMbxGateway;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Apart from StartStopCommand's start path, every ADS access uses the inherited adsClient, and
    /// the gateway paths use mbxGatewayAccess as set by SetMbxGatewayAccess.
    /// </summary>
    public class SoE : TcEcProtocalBase
    {
        #region Constants
        /// <summary>
        /// Codes compared against SercosAttrInfo.DataLength: 1 to 3 are fixed sizes, and anything
        /// above 3 (the V codes) is treated as variable length by GetOnlineSoEData.
        /// </summary>
        internal static Byte SERCOSATTRIB_LEN_RESERVED = 0;
        internal static Byte SERCOSATTRIB_LEN_2BYTE = 1;
        internal static Byte SERCOSATTRIB_LEN_4BYTE = 2;
        internal static Byte SERCOSATTRIB_LEN_8BYTE = 3;
        internal static Byte SERCOSATTRIB_LEN_V1BYTE = 4;
        internal static Byte SERCOSATTRIB_LEN_V2BYTE = 5;
        internal static Byte SERCOSATTRIB_LEN_V4BYTE = 6;
        internal static Byte SERCOSATTRIB_LEN_V8BYTE = 7;


        /// <summary>
        /// Codes compared against SercosAttrInfo.DataTypeAndDisplayFormat to choose the .NET type
        /// of a value.
        /// </summary>
        internal static Byte SERCOSATTRIB_TYPE_BIN = 0;
        internal static Byte SERCOSATTRIB_TYPE_UNSIGNED = 1;
        internal static Byte SERCOSATTRIB_TYPE_SIGNED = 2;
        internal static Byte SERCOSATTRIB_TYPE_HEX = 3;
        internal static Byte SERCOSATTRIB_TYPE_ASCII = 4;
        internal static Byte SERCOSATTRIB_TYPE_ID = 5;
        internal static Byte SERCOSATTRIB_TYPE_FLOAT = 6;
        internal static Byte SERCOSATTRIB_TYPE_RESERVED = 7;

        /// <summary>
        /// Each element flag is added to the offset (nIndex | nChn &lt;&lt; 24), so one index group
        /// addresses every element of every IDN on every channel.
        /// </summary>
        internal static UInt32 SERCOS_INDEXGROUP = 0xF420;
        internal static UInt32 SERCOS_ELEMENT_DATASTATE = 0x10000;
        internal static UInt32 SERCOS_ELEMENT_NAME = 0x20000;
        internal static UInt32 SERCOS_ELEMENT_ATTRIBUTE = 0x40000;
        internal static UInt32 SERCOS_ELEMENT_UNIT = 0x80000;
        internal static UInt32 SERCOS_ELEMENT_MIN = 0x100000;
        internal static UInt32 SERCOS_ELEMENT_MAX = 0x200000;
        internal static UInt32 SERCOS_ELEMENT_VALUE = 0x400000;
        internal static UInt32 SERCOS_ELEMENT_DEFAULT = 0x800000;
        internal static UInt32 SERCOS_COMMAND = 0x83f0000;
        internal static UInt16 MAX_SERCOS_NAME_LEN = 60;
        internal static UInt16 MAX_SERCOS_UNIT_LEN = 60;
        internal static int SERCOS_PASSWORDPARA_INDEX = 267;
        #endregion

        internal static System.Text.Encoding Encoding { get { return encDOS; } }
        /// <summary>
        /// Code page 850 is used to decode names, units and string values read from the drive.
        /// </summary>
        private static System.Text.Encoding encDOS = System.Text.Encoding.GetEncoding(850);        
        /// <summary>
        /// Second ADS client used only to start commands; InitResetAdsClientForCommand creates it
        /// with ADS_TIMEOUT_FORCOMMAND and keeps it on the main client's address.
        /// </summary>
        protected TcDM2Ads adsClientForCommand;

        public static string GetIDNstr(UInt16 idnShort)
        {
            // Item1 selects the prefix; for example 0x8011 splits into (1, 0, 17) and gives
            // "P-0-0017", while 0x0011 gives "S-0-0017".
            var idnStruct = GetIDNStruct(idnShort);
            if (idnStruct.Item1 == 0) // standard
            {
                return string.Format("S-{0}-{1:D4}", idnStruct.Item2, idnStruct.Item3);
            }
            else // Product
            {
                return string.Format("P-{0}-{1:D4}", idnStruct.Item2, idnStruct.Item3);
            }
        }

        public static Tuple<int, int, int> GetIDNStruct(UInt16 idnShort)
        {
            // Bit 15 is the standard/product flag, bits 12 to 14 the parameter set, and bits 0 to
            // 11 the number within the set.
            var iStandard = (idnShort >> 15) & 0x01;
            var iSet = (idnShort >> 12) & 0x07;
            var iOffset = idnShort & 0xFFF;
            return new Tuple<int, int, int>(iStandard, iSet, iOffset);
        }

        public static UInt16 GetIDNfromStr(string idnStr)
        {
            UInt16 idnShort = 0;
            try
            {
                // Parses the text form made by GetIDNstr: "S-1-0005" gives 5 | (1 << 12) = 0x1005,
                // and "P-1-0005" also sets bit 15, giving 0x9005.
                string[] arr = idnStr.Split('-');
                if (arr != null && arr.Length == 3)
                {
                    int iSet = int.Parse(arr[1]);
                    int iOffset = int.Parse(arr[2]);
                    // A prefix other than S or P, compared case-insensitively, leaves the result 0
                    // instead of throwing.
                    if (0 == string.Compare(arr[0], "S", true))
                    {
                        idnShort = (ushort)(iOffset | (iSet << 12));
                    }
                    else if (0 == string.Compare(arr[0], "P", true))
                    {
                        idnShort = (ushort)(iOffset | (iSet << 12) | (1 << 15));
                    }
                }
                else
                {
                    // Text without exactly two dashes is taken as a plain decimal IDN such as
                    // "4101"; parse failures propagate to the caller.
                    idnShort = ushort.Parse(idnStr);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return idnShort;
        }

        private void InitResetAdsClientForCommand()
        {
            try
            {
                // Does nothing until a main client exists, because the command client copies its
                // address.
                if (adsClient != null)
                {
                    if (adsClientForCommand == null)
                    {
                        adsClientForCommand = new TcDM2Ads(ADS_TIMEOUT_FORCOMMAND);
                    }
                    // Reconnects when the command client is down or points at a different target
                    // than the main client, so commands reach the same device as ordinary reads.
                    if (!adsClientForCommand.IsConnected || adsClientForCommand.Address != adsClient.Address)
                    {
                        if (adsClientForCommand.IsConnected)
                        {
                            adsClientForCommand.Disconnect();
                        }
                        // The wait is bounded to 5000 ms and its result is not checked, so
                        // execution continues even if the connection is not yet complete.
                        adsClientForCommand.Connect(adsClient.Address).Wait(5000);
                    }
                }
            }
            catch (Exception)
            {                
                throw;
            }
        }


        internal override void SetTcAdsClient(TcDM2Ads adsClinet)
        {
            base.SetTcAdsClient(adsClinet);
            // Runs after the base call so the command client is compared against the main client
            // as the base class leaves it.
            InitResetAdsClientForCommand();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The command client is owned by this class, so it is disposed here after the base
            // disposal.
            if (adsClientForCommand != null)
                adsClientForCommand.Dispose();
        }


        internal async Task<byte[]> ReadVal(int nChn, int nIndex, int nMaxByteLen)
        {
            byte[] readBytes = null;
            if (adsClient != null && adsClient.IsConnected)
            {
                try
                {
                    // For channel 1 and IDN 17 this gives 0x01000011 + 0x400000 = 0x01400011.
                    var idnElement = (uint)(nIndex | (nChn << 24)) + SERCOS_ELEMENT_VALUE;
                    // Requests are never smaller than 256 bytes, so small values are read with the
                    // same buffer as name and limit reads.
                    if (nMaxByteLen < 0x100)
                    {
                        nMaxByteLen = 0x100;
                    }                    
                    readBytes = await adsClient.Read(SERCOS_INDEXGROUP, idnElement, nMaxByteLen);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else if (mbxGatewayAccess != null)
            {
                try
                {
                    ushort errCode = 0;
                    // Only the low 16 bits of nIndex and the low 8 bits of nChn are passed to the
                    // gateway.
                    readBytes = mbxGatewayAccess.SoE_ReadVal((UInt16)nIndex, (byte)nChn, ref errCode);
                }
                catch (Exception)
                {
                    throw;
                }

            }

            return readBytes;
        }

        internal async Task<bool> WriteVal(int nChn, int nIndex, byte[] byteArr)
        {
            if (byteArr == null)
            {
                return false;
            }
            // A non-null direct client takes priority even when disconnected; the gateway is then
            // not tried.
            if (adsClient != null)
            {
                if (adsClient.IsConnected)
                {
                    try
                    {
                        var dataLength = byteArr.Length;
                        var idnElement = (uint)(nIndex | (nChn << 24)) + SERCOS_ELEMENT_VALUE;
                        return await adsClient.Write(SERCOS_INDEXGROUP, idnElement, byteArr);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            else if (mbxGatewayAccess!=null)
            {
                try
                {
                    ushort errCode = 0;
                    bool bHandled = mbxGatewayAccess.SoE_WriteVal(byteArr, (UInt16)nIndex, (byte)nChn, ref errCode);
                    // A request the gateway did not handle becomes MailBoxError, while a handled
                    // request with a nonzero errCode is reported with that code cast to
                    // AdsErrorCode.
                    if (bHandled)
                    {
                        if (errCode != 0)
                        {
                            throw new AdsErrorException("Mail box gateway failed to write.", (AdsErrorCode)errCode); 
                        }
                    }
                    else
                    {
                        throw new AdsErrorException("Mail box gateway failed to write.", AdsErrorCode.MailBoxError);
                    }
                    return true;
                }
                catch (Exception)
                {
                    
                    throw;
                }
            }
            // Only a disconnected direct client or a missing connection reaches this line.
            return false;
        }

        internal async Task StartStopCommand(int nChn, int nIndex, byte[] byteArr, bool bStart)
        {
            if (byteArr != null)
            {
                try
                {
                    var dataLength = byteArr.Length;
                    // Commands use the SERCOS_COMMAND offset instead of an element flag, in the
                    // same index group.
                    var idnElement = (uint)(nIndex | (nChn << 24)) + SERCOS_COMMAND;
                    // Starting a command goes through the dedicated command client and stopping
                    // goes through the main client; if the selected client is null, or byteArr is
                    // null, nothing is written.
                    if (bStart && adsClientForCommand != null)
                    {
                        // The Write result is discarded; only exceptions report failure to the
                        // caller.
                        await adsClientForCommand.Write(SERCOS_INDEXGROUP, idnElement, byteArr);
                    }
                    else if (!bStart && adsClient != null)
                    {
                        await adsClient.Write(SERCOS_INDEXGROUP, idnElement, byteArr);
                    }
                }
                catch (AdsErrorException ex)
                {
                    throw ex;
                }

            }
        }


        /// <summary>
        /// Returns null when the read fails with an AdsErrorException or returns no data; other
        /// exceptions propagate.
        /// </summary>
        internal async Task<SercosStatusInfo> ReadStateInfo(int nChn, int nIndex)
        {
            SercosStatusInfo stateInfo = null;
            try
            {
                var idnElement = (uint)(nIndex | (nChn << 24)) + SERCOS_ELEMENT_DATASTATE;
                var nMaxByteLen = 0x100;
                var readBytes = await adsClient.Read(SERCOS_INDEXGROUP, idnElement, nMaxByteLen);
                if (readBytes != null)
                {
                    // The first two bytes of the reply are the status word.
                    stateInfo = new SercosStatusInfo(BitConverter.ToUInt16(readBytes, 0));
                }
            }
            catch (AdsErrorException)
            {
            	
            }
            
            return stateInfo;
        }       


        /// <summary>
        /// Shared by the name and unit reads; nSercosElement selects SERCOS_ELEMENT_NAME or
        /// SERCOS_ELEMENT_UNIT.
        /// </summary>
        private async Task<string> ReadNameUnitInfo(int nChn, int nIndex, UInt32 nSercosElement)
        {
            string nameUintInfo = null;
            try
            {
                var idnElement = (uint)(nIndex | (nChn << 24)) + nSercosElement;
                var nMaxByteLen = 0x100;
                var readBytes = await adsClient.Read(SERCOS_INDEXGROUP, idnElement, nMaxByteLen);
                if (readBytes != null)
                {
                    // The reply starts with the current text length and the maximum length, each
                    // two bytes, followed by the text; a reply beginning 05 00 3C 00 yields the
                    // five bytes at offsets 4 to 8.
                    ushort nameOrUnitLen = BitConverter.ToUInt16(readBytes, 0);
                    ushort nameOrUnitMaxLen = BitConverter.ToUInt16(readBytes, 2);
                    byte[] byteArr = new byte[nameOrUnitLen];
                    Array.Copy(readBytes, 4, byteArr, 0, nameOrUnitLen);
                    // Returns null on an AdsErrorException or an empty reply.
                    nameUintInfo = Extra.ConvertByteArrayToString(byteArr, Encoding);                   
                }
            }
            catch (AdsErrorException)
            {

            }

            return nameUintInfo;
        }  
      
        private async Task<SercosAttrInfo> ReadAttributeInfo(int nChn, int nIndex)
        {
            SercosAttrInfo attrInfo = null;
            try
            {
                var idnElement = (uint)(nIndex | (nChn << 24)) + SERCOS_ELEMENT_ATTRIBUTE;
                var nMaxByteLen = 0x100;
                var readBytes = await adsClient.Read(SERCOS_INDEXGROUP, idnElement, nMaxByteLen);
                if (readBytes != null)
                {
                    // The first four bytes of the reply hold the attribute word that
                    // SercosAttrInfo decodes into length, type and decimal places.
                    attrInfo = new SercosAttrInfo(BitConverter.ToUInt32(readBytes, 0));
                }
            }
            catch (AdsErrorException)
            {

            }

            return attrInfo;
        }

        /// <summary>
        /// nSercosElement is SERCOS_ELEMENT_MIN, SERCOS_ELEMENT_MAX or SERCOS_ELEMENT_DEFAULT; the
        /// raw bytes are returned for the caller to convert, or null on an AdsErrorException.
        /// </summary>
        internal async Task<byte[]> ReadMinMaxDefaultVal(int nChn, int nIndex, UInt32 nSercosElement)
        {
            byte[] byteArr = null;
            try
            {
                var idnElement = (uint)(nIndex | (nChn << 24)) + nSercosElement;
                var nMaxByteLen = 0x100;
                byteArr = await adsClient.Read(SERCOS_INDEXGROUP, idnElement, nMaxByteLen);
            }
            catch (AdsErrorException)
            {

            }
            return byteArr;
        }

        /// <summary>
        /// Returns null on cancellation, on any exception while reading the list, or when the list
        /// read returns nothing; a cancelled run does not return the entries already collected.
        /// </summary>
        internal async Task<List<SoEData>> GetOnlineSoEDataList(CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                    return null;         

                // Only channel 0 is scanned.
                int nChn = 0;
                var nMaxValByteCount = 0xFFFF;
                // IDN 0x11 (S-0-0017 in GetIDNstr notation) is read with the largest buffer and
                // parsed as a list of IDNs.
                var readBytes = await ReadVal(nChn, 0x11, nMaxValByteCount);

                if (readBytes != null)
                {
                    ushort nameOrUnitLen = BitConverter.ToUInt16(readBytes, 0);
                    ushort nMaxValByteCount1 = BitConverter.ToUInt16(readBytes, 2);  //length of the receiving buffer to get all IDNs;   
                    List<ushort> IDNList = new List<ushort>();
                    // The first word is the list length in bytes, so a value of 6 yields three
                    // IDNs, read at offsets 4, 6 and 8.
                    for (int i = nameOrUnitLen / 2, j = 0; j < i; j++)
                    {
                        int shiftIdx = 4 + j * 2;
                        IDNList.Add(BitConverter.ToUInt16(readBytes, shiftIdx));
                    }

                    List<SoEData> soeDataList = new List<SoEData>();
                    foreach (var idn in IDNList)
                    {
                        try
                        {
                            // Cancellation is checked before each IDN, so a scan stops between
                            // parameter reads.
                            if (token.IsCancellationRequested)
                                return null;
                            SoEData soeData = await GetOnlineSoEData(nChn, idn);
                            // IDNs whose description fails or returns null are left out, so the
                            // result may be shorter than the IDN list.
                            if (soeData != null)
                                soeDataList.Add(soeData);                           
                        }
                        catch (Exception)
                        {                            
                        }
                    }                    
                    return soeDataList;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Any exception in the reads or conversions is caught and null is returned instead of a
        /// partial SoEData.
        /// </summary>
        internal async Task<SoEData> GetOnlineSoEData(int nChn,int nIndex)
        {
            SoEData soeData = null;            
            try
            {
                var nMaxValByteCount = 0xFFFF;   
                var name = await ReadNameUnitInfo(nChn, nIndex, SERCOS_ELEMENT_NAME);
                // attrInfo decides the value size, type and which limit reads follow, so the code
                // below depends on this read succeeding.
                var attrInfo = await ReadAttributeInfo(nChn, nIndex);

                var unit = await ReadNameUnitInfo(nChn, nIndex, SERCOS_ELEMENT_UNIT);
                int valByteSize = 0;
                Type valType = null;
                object minVal = null;
                object maxVal = null;
                object defaultVal = null;

                // Variable-length parameters (V codes 4 to 7) get their size from the value
                // itself, and their min, max and default are not read.
                if (attrInfo.DataLength > SERCOSATTRIB_LEN_8BYTE)
                {
                    var readBytes = await ReadVal(nChn, nIndex, nMaxValByteCount);
                    // Bytes 2 and 3 of the value reply hold the maximum length in bytes; for 10
                    // bytes the size becomes 10 * 8 + 32 = 112, which counts the four header bytes
                    // plus the data as bits.
                    ushort nByteSize = BitConverter.ToUInt16(readBytes, 2);
                    valByteSize = nByteSize * 8 + 32;
                    // Only variable 1-byte ASCII data gets a type; other variable formats leave
                    // valType null.
                    if (attrInfo.DataLength == SERCOSATTRIB_LEN_V1BYTE && attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_ASCII)
                    {
                        valType = typeof(string);
                    }
                }
                else
                {
                    // Fixed lengths map to 16, 32 or 64 as the size stored in BitSize; the
                    // reserved code 0 leaves it 0.
                    if (attrInfo.DataLength == SERCOSATTRIB_LEN_2BYTE)
                    {
                        valByteSize = 16;
                    }
                    else if (attrInfo.DataLength == SERCOSATTRIB_LEN_4BYTE)
                    {
                        valByteSize = 32;
                    }
                    else if (attrInfo.DataLength == SERCOSATTRIB_LEN_8BYTE)
                    {
                        valByteSize = 64;
                    }

                    // ASCII is chosen from the display format alone, whatever the fixed length.
                    if (attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_ASCII)
                    {
                        valType = typeof(string);
                    }
                    else if (attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_BIN || attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_HEX || attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_ID || attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_UNSIGNED)
                    {                        
                        if (valByteSize == 16)
                        {
                           valType = typeof(UInt16);
                        }
                              
                        if (valByteSize == 32)
                        {
                            valType = typeof(UInt32);
                        }
                       
                        if (valByteSize == 64)
                        {
                            valType = typeof(UInt64);
                        }
                        
                    } 
                    else if (attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_SIGNED)
                    {
                        if (valByteSize == 16)
                        {
                            valType = typeof(Int16);
                        }
                                
                        if (valByteSize == 32)
                        {
                            valType = typeof(Int32);
                        }
                        
                        if (valByteSize == 64)
                        {
                            valType = typeof(Int64);
                        }
                        
                    }
                    else if (attrInfo.DataTypeAndDisplayFormat == SERCOSATTRIB_TYPE_FLOAT)
                    {
                        if (valByteSize == 32)
                        {
                            valType = typeof(Single);
                        }
                                   
                        if (valByteSize == 64)
                        {
                            valType = typeof(Double);
                        }
                    }


                    // Limits are converted with the type and size chosen above, starting at byte 0
                    // of each reply.
                    var byteMaxVal = await ReadMinMaxDefaultVal(nChn, nIndex, SERCOS_ELEMENT_MAX);
                    maxVal = ParaData.GetValueFromByteArr(byteMaxVal, valType, Encoding, 0, valByteSize);

                    var byteMinVal = await ReadMinMaxDefaultVal(nChn, nIndex, SERCOS_ELEMENT_MIN);
                    minVal = ParaData.GetValueFromByteArr(byteMinVal, valType, Encoding, 0, valByteSize);

                    var byteDefaultVal = await ReadMinMaxDefaultVal(nChn, nIndex, SERCOS_ELEMENT_DEFAULT);
                    defaultVal = ParaData.GetValueFromByteArr(byteDefaultVal, valType, Encoding, 0, valByteSize);                    

                }
                // The collection initializer adds one NameType holding the read name to
                // DisplayNames, so SoEData must create that collection itself.
                soeData = new SoEData()
                {
                    Index = nIndex,
                    Name = name,
                    AttributeInFile = attrInfo,
                    DisplayFormat = attrInfo.DataTypeAndDisplayFormat,
                    DecimalPlacesInFile = attrInfo.Comma,
                    BitSize = valByteSize,
                    UnitInFile = unit,
                    ValueType = valType,
                    MinValueInFile = minVal,
                    MaxValueInFile = maxVal,
                    DefaultValueInFile = defaultVal,
                    DisplayNames = { new NameType() { Value = name } }
                };
            }
            catch (Exception)
            {            	
            }
            return soeData;
        }


        /// <summary>
        /// After this call, ReadVal and WriteVal can use the gateway when the direct ADS client is
        /// missing; ReadVal also uses it when that client is disconnected.
        /// </summary>
        internal void SetMbxGatewayAccess(MbxGatewayAccess mbxGatewayAccess)
        {
            this.mbxGatewayAccess = mbxGatewayAccess;
        }
        
    }
}
