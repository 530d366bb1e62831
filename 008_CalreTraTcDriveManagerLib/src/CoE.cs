using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    internal class CoE : TcEcProtocalBase
    {
        internal static ushort DEFTYPE_NULL = 0x0000;
        internal static ushort DEFTYPE_BOOLEAN = 0x0001;
        internal static ushort DEFTYPE_INTEGER8 = 0x0002;
        internal static ushort DEFTYPE_INTEGER16 = 0x0003;
        internal static ushort DEFTYPE_INTEGER32 = 0x0004;
        internal static ushort DEFTYPE_UNSIGNED8 = 0x0005;
        internal static ushort DEFTYPE_UNSIGNED16 = 0x0006;
        internal static ushort DEFTYPE_UNSIGNED32 = 0x0007;
        internal static ushort DEFTYPE_REAL32 = 0x0008;
        internal static ushort DEFTYPE_VISIBLE_STRING = 0x0009;
        internal static ushort DEFTYPE_OCTET_STRING = 0x000A;
        internal static ushort DEFTYPE_UNICODE_STRING = 0x000B;
        internal static ushort DEFTYPE_TIME_OF_DAY = 0x000C;
        internal static ushort DEFTYPE_TIME_DIFFERENCE = 0x000D;
        internal static ushort DEFTYPE_DOMAIN = 0x000F;
        internal static ushort DEFTYPE_INTEGER24 = 0x0010;
        internal static ushort DEFTYPE_REAL64 = 0x0011;
        internal static ushort DEFTYPE_INTEGER40 = 0x0012;
        internal static ushort DEFTYPE_INTEGER48 = 0x0013;
        internal static ushort DEFTYPE_INTEGER56 = 0x0014;
        internal static ushort DEFTYPE_INTEGER64 = 0x0015;
        internal static ushort DEFTYPE_UNSIGNED24 = 0x0016;
        internal static ushort DEFTYPE_UNSIGNED40 = 0x0018;
        internal static ushort DEFTYPE_UNSIGNED48 = 0x0019;
        internal static ushort DEFTYPE_UNSIGNED56 = 0x001A;
        internal static ushort DEFTYPE_UNSIGNED64 = 0x001B;
        internal static ushort DEFTYPE_SAFETY = 0x001C;
        internal static ushort DEFTYPE_PDOMAPPING = 0x0021;
        internal static ushort DEFTYPE_IDENTITY = 0x0023;
        internal static ushort DEFTYPE_COMMAND = 0x0025;
        internal static ushort DEFTYPE_PDOCOMPAR = 0x0027;
        internal static ushort DEFTYPE_ENUM = 0x0028;
        internal static ushort DEFTYPE_SMPAR = 0x0029;
        internal static ushort DEFTYPE_RECORD = 0x002A;
        internal static ushort DEFTYPE_BACKUP = 0x002B;
        internal static ushort DEFTYPE_MDP = 0x002C;
        internal static ushort DEFTYPE_FSOEFRAME = 0x002E;
        internal static ushort DEFTYPE_FSOECOMMPAR = 0x002F;
        internal static ushort DEFTYPE_BIT1 = 0x0030;
        internal static ushort DEFTYPE_BIT2 = 0x0031;
        internal static ushort DEFTYPE_BIT3 = 0x0032;
        internal static ushort DEFTYPE_BIT4 = 0x0033;
        internal static ushort DEFTYPE_BIT5 = 0x0034;
        internal static ushort DEFTYPE_BIT6 = 0x0035;
        internal static ushort DEFTYPE_BIT7 = 0x0036;
        internal static ushort DEFTYPE_BIT8 = 0x0037;
        internal static ushort DEFTYPE_ERRORHANDLING = 0x0038;
        internal static ushort DEFTYPE_DIAGHISTORY = 0x0039;
        internal static ushort DEFTYPE_SYNCSTATUS = 0x003A;
        internal static ushort DEFTYPE_SYNCSETTINGS = 0x003B;
        internal static ushort DEFTYPE_CYCLICTIMES = 0x003C;
        internal static ushort MAX_MBX_SIZE = 1024;
        /// <summary>
        /// 12 bytes of each mailbox are taken by headers, leaving 1012 for data.
        /// </summary>
        internal static ushort MAX_MBX_DATA_SIZE = (ushort)(MAX_MBX_SIZE - 12);

        internal static ushort INFO_LIST_TYPE_LENGTH = 0x0000;        // prim. to read the number returned by ADSIGRP_CANOPEN_SDOLIST
        internal static ushort INFO_LIST_TYPE_ALL = 0x0001;           // list of index of all SDOs (optional)
        internal static ushort INFO_LIST_TYPE_RXPDO = 0x0002;         // list of index of RxPDO SDOs (optional)
        internal static ushort INFO_LIST_TYPE_TXPDO = 0x0003;         // list of index of TxPDO SDOs (optional)
        internal static ushort INFO_LIST_TYPE_BACKUP = 0x0004;        // list of index of backup SDOs (mandatory)
        internal static ushort INFO_LIST_TYPE_SET = 0x0005;           // list of SDOs that backup and restoring (optional)
        internal static ushort INFO_LIST_TYPE_MAX = 0x0005;           // highes list ID

        public static int OBJCODE_VAR = 0x07;
        public static int OBJCODE_ARR = 0x08;
        public static int OBJCODE_REC = 0x09;

        internal static byte CoeCmdStatus_CmdCompletedNoErrorNoRespData = 0x00;
        internal static byte CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable = 0x01;
        internal static byte CoeCmdStatus_CmdCompletedErrorNoRespData = 0x02;
        internal static byte CoeCmdStatus_CmdCompletedErrorRespDataAvailable = 0x03;
        internal static byte CoeCmdStatus_CmdIsExecutingProcessBeginn = 0x64; // 0x64 - 0xC8
        internal static byte CoeCmdStatus_CmdIsExecutingProcessEnd = 0xC8;    // 0x64 - 0xC8 
        internal static byte CoeCmdStatus_CmdIsExecuting = 0xFF;

        /// <summary>
        /// GetEncoding for code pages 850 and 1252 needs those code pages to be available at
        /// runtime. This is the case on .NET Framework.
        /// </summary>
        private static Encoding encDOS = System.Text.Encoding.GetEncoding(850);
        private static Encoding encSDO = System.Text.Encoding.GetEncoding(1252);

        public static Encoding Encoding { get => encDOS; }

        #region Access SDO
        /// <summary>
        /// Reads a value from a CoE object with the specified index and sub-index; can use Complete Access (CA) by setting bCompleteAccess to true.
        /// </summary>
        /// <param name="nIndex"> The index of the object to read from (e.g., 0x2003). </param>
        /// <param name="nSubIndex"> The sub-index of the object. When Complete Access is true, the nSubIndex value is not evaluated. </param>
        /// <param name="bCompleteAccess"> A boolean indicating whether to use Complete Access mode to read the entire object. </param>
        /// <param name="nMaxByteLen"> Lenght in bytes to read from the object.</param>
        /// <returns> Returns a byte array containing the read data. If an error occurs, it may throw an exception. </returns>
        public async Task<byte[]> ReadVal(int nIndex, int nSubIndex, bool bCompleteAccess, int nMaxByteLen)
        {
            // When neither the ADS client is connected nor a gateway is set, this returns null and
            // does not throw.
            byte[] byteArray = null;
            if (this.adsClient != null && this.adsClient.IsConnected)
            {
                try
                {
                    // The index sits in the high 16 bits and the sub-index in the low bits of the
                    // index offset. Index 0x2003 with sub-index 2 gives 0x20030002. A sub-index
                    // above 0xFF would spill into the Complete Access bit.
                    uint nAdsIGrpIndex = (uint)((nIndex << 16) | nSubIndex); //Group number bit shifted 16 bits and added to sub index

                    if (bCompleteAccess)
                        nAdsIGrpIndex = nAdsIGrpIndex | 0x100; //Complete Access (CA) which ignores sub index

                    // A requested length below 256 is raised to 256. A smaller nMaxByteLen never
                    // shortens the request.
                    if (nMaxByteLen < 256) //Apparently must be minimum of 256 bytes
                        nMaxByteLen = 256;

                    byteArray = await this.adsClient.Read(EcAdsDef.EC_ADS_IGRP_CANOPEN_SDO, nAdsIGrpIndex, nMaxByteLen);
                }
                catch
                {
                    throw;
                }
            }
            else if (mbxGatewayAccess != null)
            {
                try
                {
                    // The gateway path ignores nMaxByteLen. nIndex and nSubIndex are cast, so
                    // values beyond 16 and 8 bits are cut off.
                    byteArray = mbxGatewayAccess.CoE_ReadVal((ushort)nIndex, (byte)nSubIndex, bCompleteAccess);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return byteArray;
        }

        /// <summary>
        /// Writes a byte array value to a CoE object with the specified index and sub-index; supports Complete Access mode.
        /// </summary>
        /// <param name="nIndex"> The object index to write to (e.g., 0x2003). </param>
        /// <param name="nSubIndex"> The sub-index of the object. Ignored if Complete Access is used. </param>
        /// <param name="byteArr"> The byte array containing data to write. </param>
        /// <param name="bCompleteAccess"> Whether to write the entire object using CA mode. </param>
        /// <returns> Returns true if the write operation was successful; otherwise, false or throws an exception. </returns>
        public async Task<bool> WriteVal(int nIndex, int nSubIndex, byte[] byteArr, bool bCompleteAccess)
        {
            // A null array returns false without any access.
            if (byteArr != null)
            {
                if (this.adsClient != null && this.adsClient.IsConnected)
                {
                    try
                    {
                        int nByteLenWrite = byteArr.Length;

                        uint nAdsIGrpIndex = (uint)(((nIndex << 16) | nSubIndex));
                        if (bCompleteAccess)
                            nAdsIGrpIndex = nAdsIGrpIndex | 0x100;

                        bool bsuº = await this.adsClient.Write(EcAdsDef.EC_ADS_IGRP_CANOPEN_SDO, nAdsIGrpIndex, byteArr);

                        return bsuº;
                    }
                    catch { throw; }
                }
                else if (mbxGatewayAccess != null)
                {
                    try
                    {
                        // A gateway write reports failure by throwing.
                        if (!mbxGatewayAccess.CoE_WriteVal(byteArr, (ushort)nIndex, (byte)nSubIndex, bCompleteAccess, false))
                            throw new AdsErrorException("Mail box gateway failed to write.", AdsErrorCode.MailBoxError);
                        return true;
                    }
                    catch { throw; }
                }
            }
            return false;
        }
        #endregion

        #region Help functions
        /// <summary>
        /// Retrieves the number of objects available on the SDO interface of the drive.
        /// </summary>
        /// <returns>
        /// An SdoObjectsCount object containing the number of different types of SDO objects.
        /// </returns>
        /// <remarks>
        /// Uses ADS Read with Index = 0 and ReadLen = 12.
        /// The returned structure includes counts of:
        /// - All objects
        /// - RxPDO objects
        /// - TxPDO objects
        /// - Backup objects
        /// - Startup objects
        /// </remarks>
        public async Task<SdoObjectsCount> GetSdoObjectsCount()
        {
            // This method uses adsClient with no connection check and no gateway fallback.
            SdoObjectsCount sdoObjectsCount = null;
            try
            {
                // Five 16-bit counts follow a 2-byte header at offset 0. The counts are at offsets
                // 2, 4, 6, 8 and 10, 12 bytes in all. A reply shorter than that returns null.
                int nReadLen = 12;
                uint nAdsIGrpIndex = 0;
                byte[] byteArray = await this.adsClient.Read(EcAdsDef.EC_ADS_IGRP_CANOPEN_SDOLIST, nAdsIGrpIndex, nReadLen);

                if (byteArray != null && byteArray.Length >= 12)
                {
                    sdoObjectsCount = new SdoObjectsCount();
                    sdoObjectsCount.AllObjectCount = BitConverter.ToUInt16(byteArray, 2);
                    sdoObjectsCount.RxPdoObjectCount = BitConverter.ToUInt16(byteArray, 4);
                    sdoObjectsCount.TxPdoObjectCount = BitConverter.ToUInt16(byteArray, 6);
                    sdoObjectsCount.BackupObjectCount = BitConverter.ToUInt16(byteArray, 8);
                    sdoObjectsCount.StartupObjectCount = BitConverter.ToUInt16(byteArray, 10);
                }
            }
            catch
            {
                throw;
            }
            return sdoObjectsCount;
        }

        /// <summary>
        /// Retrieves a list of SDO (Service Data Object) indexes of a specified type from the drive's CANopen object list.
        /// </summary>
        /// <param name="nListType">
        /// Specifies the type of SDO index list to return. Valid values include INFO_LIST_TYPE_ALL, 
        /// INFO_LIST_TYPE_RXPDO, INFO_LIST_TYPE_TXPDO, INFO_LIST_TYPE_BACKUP, and INFO_LIST_TYPE_SET.
        /// </param>
        /// <returns>
        /// Returns an array of ushort values representing the indexes of the requested SDO type. 
        /// Returns null if no data is available.
        /// </returns>
        public async Task<UInt16[]> GetSDOIndexList(UInt16 nListType)
        {
            UInt16[] sdolist = null;

            try
            {
                // Only list types 1 to 5 are read. INFO_LIST_TYPE_LENGTH (0) and any other value
                // return null without a request.
                if (nListType >= CoE.INFO_LIST_TYPE_ALL && nListType <= CoE.INFO_LIST_TYPE_SET)
                {
                    int nReadLen = 1536;
                    // The list type goes into the high 16 bits, so type 1 gives index offset
                    // 0x00010000.
                    uint nAdsIGrpIndex = ((uint)nListType) << 16;
                    byte[] byteArray = await this.adsClient.Read(EcAdsDef.EC_ADS_IGRP_CANOPEN_SDOLIST, nAdsIGrpIndex, nReadLen);
                    // The reply starts with the echoed list type. A mismatch or a reply of 2 bytes
                    // or fewer yields null.
                    if (byteArray != null && byteArray.Length > 2 && BitConverter.ToUInt16(byteArray, 0) == nListType)
                    {
                        // Entries are 16-bit indexes after the 2-byte header. A 1536-byte reply
                        // holds (1536-2)/2 = 767 entries. An odd trailing byte is dropped.
                        int nListLength = (byteArray.Length - 2) / 2;

                        sdolist = new UInt16[nListLength];

                        for (int i = 0; i < nListLength; i++)
                        {
                            int nOffs = 2 + (i) * 2;
                            sdolist[i] = BitConverter.ToUInt16(byteArray, nOffs);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            return sdolist;
        }

        /// <summary>
        /// Retrieves the description of an SDO (Service Data Object) by its index from the CANopen object list.
        /// </summary>
        /// <param name="nIndex">
        /// The index of the SDO for which to retrieve the description.
        /// </param>
        /// <returns>
        /// An SdoInfoObjDesc object containing the SDO description if available; otherwise, null.
        /// </returns>
        /// <exception cref="Exception">
        /// Rethrows any exceptions that occur during the read operation or data parsing.
        /// </exception>
        public async Task<SdoInfoObjDesc> GetSDOInfoDesc(ushort nIndex)
        {

            SdoInfoObjDesc sdoInfoDesc = null;

            try
            {
                // The object index alone goes into the high 16 bits, with the low bits 0.
                uint nAdsIGrpIndex = ((uint)nIndex) << 16;
                byte[] byteArray = await this.adsClient.Read(EcAdsDef.EC_ADS_IGRP_CANOPEN_SDOINFO, nAdsIGrpIndex, CoE.MAX_MBX_SIZE);
                // Replies of 6 bytes or fewer are treated as no description and give null.
                if (byteArray != null && byteArray.Length > 6)
                {
                    sdoInfoDesc = new SdoInfoObjDesc(byteArray);
                }
            }
            catch
            {
                throw;
            }

            return sdoInfoDesc;
        }

        internal void SetMbxGatewayAccess(MbxGatewayAccess mbxGatewayAccess)
        {
            this.mbxGatewayAccess = mbxGatewayAccess;
        }

        /// <summary>
        /// Asynchronously retrieves a description of a Service Data Object (SDO) entry based on its index, sub-index, and value info.
        /// </summary>
        /// <param name="nIndex">The index of the SDO to read.</param>
        /// <param name="nSubIndex">The sub-index of the SDO to read.</param>
        /// <param name="nValInfo">Optional.</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task result contains a <see cref="SdoInfoEntryDesc"/> object if the descriptor is successfully retrieved and parsed; otherwise, null.
        /// </returns>
        /// <exception cref="Exception">
        /// Rethrows any exception that occurs during the read operation or parsing of the descriptor.
        /// </exception>
        public async Task<SdoInfoEntryDesc> GetSDOEntryDesc(ushort nIndex, byte nSubIndex, byte nValInfo = 255)
        {
            SdoInfoEntryDesc sodInfoEntryDesc = null;

            try
            {
                // The index is in bits 16-31, the value-info mask in bits 8-15 and the sub-index
                // in bits 0-7. Index 0x6040, sub-index 1 and the default 255 give 0x6040FF01.
                uint nAdsIGrpIndex = (((uint)nIndex) << 16) | (((uint)nSubIndex) | (((uint)nValInfo) << 8));
                byte[] byteArray = await this.adsClient.Read(EcAdsDef.EC_ADS_IGRP_CANOPEN_SDOINFO_ENTRYDESC, nAdsIGrpIndex, CoE.MAX_MBX_SIZE);

                // Replies of 10 bytes or fewer give null rather than a partly parsed description.
                if (byteArray != null && byteArray.Length > 10)
                {
                    sodInfoEntryDesc = new SdoInfoEntryDesc(byteArray);
                }
            }
            catch
            {
                throw;
            }

            return sodInfoEntryDesc;
        }
        #endregion

        #region Parsing data
        /// <summary>
        /// Returns null if cancelled before or during the scan, discarding items already read.
        /// Non-ADS exceptions propagate unchanged.
        /// </summary>
        public async Task<List<CoEData>> GetOnlineCoEDataList(CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                    return null;

                UInt16[] idxArr = await this.GetSDOIndexList(CoE.INFO_LIST_TYPE_ALL);

                if (idxArr != null)
                {
                    List<CoEData> coedatalist = new List<CoEData>();

                    foreach (ushort idx in idxArr)
                    {
                        if (token.IsCancellationRequested)
                            return null;

                        // Objects whose description cannot be read come back null and are left out
                        // rather than ending the scan.
                        CoEData coeitem = await this.GetOnlineCoEData(idx, false);

                        if (coeitem != null)
                            coedatalist.Add(coeitem);
                    }

                    return coedatalist;
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }

            return null;
        }

        /// <summary>
        /// Builds one object entry from the SDO info service. For records and arrays it also
        /// computes each sub-entry's bit offset and the total bit size.
        /// </summary>
        internal async Task<CoEData> GetOnlineCoEData(ushort nIndex, bool includePlaceHolder = false)
        {
            try
            {
                SdoInfoObjDesc sdoInfoObj = await this.GetSDOInfoDesc(nIndex);

                if (sdoInfoObj != null)
                {
                    CoEData coedata = new CoEData();
                    coedata.Index = nIndex;
                    coedata.Name = sdoInfoObj.GetName();

                    // With MaxSubIndex 0, only VAR objects get an entry description. Other codes
                    // with no sub-indexes return a CoEData with only Index and Name set, and
                    // BitSize is not set here.
                    if (sdoInfoObj.MaxSubIndex == 0)
                    {
                        //VAR
                        if (sdoInfoObj.ObjectCode == CoE.OBJCODE_VAR)
                        {
                            SdoInfoEntryDesc sdoInfoEntry = await this.GetSDOEntryDesc(nIndex, 0);
                            this.SetCoEDataItemWithSdoInfoEntry(coedata, sdoInfoEntry);
                        }
                    }
                    else
                    {
                        //Record, Array
                        int nBitOffsDrv = 0;

                        for (int i = 0; i <= sdoInfoObj.MaxSubIndex; i++)
                        {
                            try
                            {
                                SdoInfoEntryDesc sdoInfoEntry = await this.GetSDOEntryDesc(nIndex, (byte)i);

                                if (sdoInfoEntry != null)
                                {
                                    // Sub-index 0 is never realigned; it always starts at offset
                                    // 0. From sub-index 1 on, entries of 8 bits or more are pushed
                                    // to a byte boundary. Entries shorter than 8 bits keep packing
                                    // at the current bit.
                                    if (i > 0) // not sub index 0. this is 16-bit natural
                                    {
                                        // DataType 0 marks a placeholder gap. A gap of 8 bits or
                                        // more is moved only when its end would not fall on a byte
                                        // boundary. With the offset at 19 and a 13-bit gap, 32 % 8
                                        // == 0, so the gap stays at 19. With an 8-bit gap, 27 % 8
                                        // != 0, so the offset moves to 24.
                                        if (sdoInfoEntry.DataType == 0)
                                        {
                                            //Bit - to word bound
                                            if ((sdoInfoEntry.BitLength >= 8) && (((nBitOffsDrv + sdoInfoEntry.BitLength) % 8) != 0))
                                                nBitOffsDrv = (nBitOffsDrv / 8) * 8 + 8;
                                        }
                                        else
                                        {
                                            //not bit - to byte bound
                                            if ((sdoInfoEntry.BitLength >= 8) && ((nBitOffsDrv % 8) != 0))
                                                nBitOffsDrv = (nBitOffsDrv / 8) * 8 + 8;
                                        }
                                    }

                                    // A placeholder is never listed unless includePlaceHolder is
                                    // set. Its bits are still added to the running offset below,
                                    // so later entries keep their driver offsets.
                                    if (sdoInfoEntry.DataType != 0 || includePlaceHolder)
                                    {
                                        CoEDataItem coedataitem = new CoEDataItem(coedata);
                                        coedataitem.Index = nIndex;
                                        coedataitem.SubIndex = i;

                                        this.SetCoEDataItemWithSdoInfoEntry(coedataitem, sdoInfoEntry);

                                        // Set after SetCoEDataItemWithSdoInfoEntry, which does not
                                        // touch BitOffs. It is the aligned start of this entry in
                                        // the whole object.
                                        coedataitem.BitOffs = nBitOffsDrv;

                                        coedata.Items.Add(coedataitem);
                                    }

                                    // Sub-index 0 always takes 16 bits of the layout whatever its
                                    // reported BitLength. An entry 1 of 8 bits after sub-index 0
                                    // therefore lands at bit 16 and leaves the offset at 24.
                                    nBitOffsDrv += i != 0 ? sdoInfoEntry.BitLength : 16;
                                }
                            }
                            catch (AdsErrorException) { }
                        }

                        // The object size is rounded up to whole bytes. An offset of 25 bits gives
                        // a BitSize of 32.
                        if ((nBitOffsDrv % 8) != 0) // only byte alignment is accepted
                            nBitOffsDrv = (nBitOffsDrv / 8) * 8 + 8;

                        coedata.BitSize = nBitOffsDrv;
                    }

                    return coedata;
                }
            }
            catch (AdsErrorException) { }

            return null;
        }

        /// <summary>
        /// A null entry leaves the item unchanged, so its name, size, type and flags stay at their
        /// defaults.
        /// </summary>
        private void SetCoEDataItemWithSdoInfoEntry(CoEDataItem coedataitem, SdoInfoEntryDesc sdoInfoEntry)
        {
            if (sdoInfoEntry != null)
            {
                // Entry names are decoded with code page 1252, while the Encoding property exposes
                // code page 850.
                coedataitem.Name = sdoInfoEntry.GetName(CoE.encSDO);
                coedataitem.BitSize = sdoInfoEntry.BitLength;
                coedataitem.ValueType = this.GetValueType(sdoInfoEntry.DataType);

                // Flags is created as ObjectTypeFlags but is cast to SubItemTypeFlags below.
                coedataitem.Flags = new TcBaseData.ObjectTypeFlags();
                coedataitem.Flags.Access = new TcBaseData.AccessType();

                // Bits 0-2 are the read-state flags and bits 3-5 the write-state flags. When
                // several are set, the highest state checked last wins. 0x07 therefore reads as
                // Operational.
                if ((sdoInfoEntry.ObjAccess & 0x01) == 0x01)
                    coedataitem.Flags.Access.ReadRestrictions = TcBaseData.AccessTypeReadRestrictions.PreOperational;

                if (((sdoInfoEntry.ObjAccess & 0x02) >> 1) == 0x01)
                    coedataitem.Flags.Access.ReadRestrictions = TcBaseData.AccessTypeReadRestrictions.SafeOperational;

                if (((sdoInfoEntry.ObjAccess & 0x04) >> 2) == 0x01)
                    coedataitem.Flags.Access.ReadRestrictions = TcBaseData.AccessTypeReadRestrictions.Operational;

                if (((sdoInfoEntry.ObjAccess & 0x08) >> 3) == 0x01)
                    coedataitem.Flags.Access.WriteRestrictions = TcBaseData.AccessTypeWriteRestrictions.PreOperational;

                if (((sdoInfoEntry.ObjAccess & 0x10) >> 4) == 0x01)
                    coedataitem.Flags.Access.WriteRestrictions = TcBaseData.AccessTypeWriteRestrictions.SafeOperational;

                if (((sdoInfoEntry.ObjAccess & 0x20) >> 5) == 0x01)
                    coedataitem.Flags.Access.WriteRestrictions = TcBaseData.AccessTypeWriteRestrictions.Operational;

                if (((sdoInfoEntry.ObjAccess & 0x40) >> 6) == 0x01)
                    coedataitem.Flags.PdoMapping = TcBaseData.FlagsPdoMapping.RxPdo;

                // Bit 7 with bit 6 already set gives Tx_RxPdoMap. This relies on PdoMapping having
                // been reset by the new Flags above.
                if (((sdoInfoEntry.ObjAccess & 0x80) >> 7) == 0x01)
                {
                    if (coedataitem.Flags.PdoMapping == default(TcBaseData.FlagsPdoMapping))
                    {
                        coedataitem.Flags.PdoMapping = TcBaseData.FlagsPdoMapping.TxPdo;
                    }
                    else
                    {
                        coedataitem.Flags.PdoMapping = TcBaseData.FlagsPdoMapping.TxAndRxHasToBeMapped;
                    }
                }

                if (((sdoInfoEntry.ObjAccess & 0x100) >> 8) == 0x01)
                    coedataitem.Flags.Backup = 1;

                if (((sdoInfoEntry.ObjAccess & 0x200) >> 9) == 0x01)
                    coedataitem.Flags.Setting = 1;

                // An entry with none of the write bits 3-5 set is "ro". Any single write bit makes
                // it "rw".
                if (((sdoInfoEntry.ObjAccess & 0x38) >> 3) == 0)
                    coedataitem.Flags.Access.Value = "ro";
                else
                    coedataitem.Flags.Access.Value = "rw";
            }
        }

        /// <summary>
        /// Maps an object dictionary data type to the CLR type used for values. Types not listed,
        /// including DataType 0 placeholders, return null.
        /// </summary>
        private Type GetValueType(UInt16 nDEFTYP)
        {
            if (nDEFTYP == CoE.DEFTYPE_BOOLEAN || nDEFTYP == CoE.DEFTYPE_BIT1)
                return typeof(Boolean);

            if (nDEFTYP == CoE.DEFTYPE_INTEGER8)
                return typeof(sbyte);

            if (nDEFTYP == CoE.DEFTYPE_INTEGER16)
                return typeof(Int16);

            // The 24-bit types are widened to the next 32-bit CLR type. The 40- to 56-bit types
            // are widened to 64-bit below.
            if (nDEFTYP == CoE.DEFTYPE_INTEGER32 || nDEFTYP == CoE.DEFTYPE_INTEGER24)
                return typeof(Int32);

            // BIT2 to BIT8 fit in one byte. BIT1 maps to Boolean above.
            if (nDEFTYP == CoE.DEFTYPE_UNSIGNED8 ||
                nDEFTYP == CoE.DEFTYPE_BIT2 || nDEFTYP == CoE.DEFTYPE_BIT3 || nDEFTYP == CoE.DEFTYPE_BIT4 ||
                nDEFTYP == CoE.DEFTYPE_BIT5 || nDEFTYP == CoE.DEFTYPE_BIT6 || nDEFTYP == CoE.DEFTYPE_BIT7 || nDEFTYP == CoE.DEFTYPE_BIT8)
                return typeof(Byte);

            if (nDEFTYP == CoE.DEFTYPE_UNSIGNED16)
                return typeof(ushort);

            if (nDEFTYP == CoE.DEFTYPE_UNSIGNED32 || nDEFTYP == CoE.DEFTYPE_UNSIGNED24)
                return typeof(uint);

            if (nDEFTYP == CoE.DEFTYPE_REAL32)
                return typeof(float);

            if (nDEFTYP == CoE.DEFTYPE_VISIBLE_STRING || nDEFTYP == CoE.DEFTYPE_OCTET_STRING)
                return typeof(String);

            if (nDEFTYP == CoE.DEFTYPE_REAL64)
                return typeof(double);

            if (nDEFTYP == CoE.DEFTYPE_INTEGER40 || nDEFTYP == CoE.DEFTYPE_INTEGER48 || nDEFTYP == CoE.DEFTYPE_INTEGER56 || nDEFTYP == CoE.DEFTYPE_INTEGER64)
                return typeof(long);

            if (nDEFTYP == CoE.DEFTYPE_UNSIGNED40 || nDEFTYP == CoE.DEFTYPE_UNSIGNED48 || nDEFTYP == CoE.DEFTYPE_UNSIGNED56 || nDEFTYP == CoE.DEFTYPE_UNSIGNED64)
                return typeof(ulong);

            return null;
        }
        #endregion
    }
}
