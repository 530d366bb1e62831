/*
 * Provides two groups of TwinCATLogic operations on a connected drive: reading a file from the
 * drive over EtherCAT FoE through ADS, and working with the absolute position offset of a drive
 * channel. The FoE read opens the file with a password and polls until one data packet arrives or
 * the retries run out. It then closes the handle and restores the client's ADS timeout. Most
 * position-offset members check that TcDriveHelper is set and forward to it, returning None, 0,
 * false or null otherwise. GetNcPosForPositionOffset turns a wanted NC position into a new offset
 * in drive units and checks it against modulo ranges, the encoder range and soft ends;
 * AdjustPositionOffset wraps an offset beyond ±2^31 by the drive's modulo range, and both report
 * errors through a VerifyResult instead of throwing.
 */
using CalreTra.TcDriveManagerLib.Culture;
using System.Collections.Generic;
using System.Text;
using System;
using System.Threading.Tasks;
using TwinCAT.Ads;
using Privalix.TcMbxGateway;
using System.Text.RegularExpressions;
using System.Globalization;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        #region firmware update

        /// <summary>
        /// called from the interface FirmwareEC.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="nPassword"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        internal async Task<byte[]> FoELoadFile(string fileName, long nPassword, Encoding encoding)
        {
            // byteArr stays null and is returned as null when the client is missing or
            // disconnected, or when the open reply is not exactly four bytes; otherwise it holds
            // the array from the last read call that returned without an AdsException.
            byte[] byteArr = null;
            // The default is replaced by the client's own timeout when one is set, so the finally
            // block can put back the timeout that was active before the longer FoE timeout below
            // is applied.
            int nTimeOut = TcEcProtocalBase.ADS_TIMEOUT_DEFAULT;
            if (adsDriveClient != null && adsDriveClient.IsConnected)
            {
                AdsStream rdOpenStream = null;
                AdsStream wrOpenStream = null;
                AdsStream rdDataStream = null;
                try
                {
                    if (adsDriveClient.AdsTimeOut.HasValue)
                    {
                        nTimeOut = adsDriveClient.AdsTimeOut.Value;
                    }
                    // The longer FoE timeout covers the open, every read attempt and the close; it
                    // is set only after nTimeOut has captured the previous value, which the
                    // finally block restores on every exit path.
                    await adsDriveClient.SetTimeout(TcEcProtocalBase.ADS_TIMEOUT_FOE);
                    const int szFileName = 256;

                    // open file for read access
                    byte[] response = await adsDriveClient.ReadWrite(EcAdsDef.EC_ADS_IGRP_FOE_FOPENREAD,
                        (uint)nPassword, // for FOpen: the password of the file
                        szFileName, // read max 256 bytes (= filename)
                        encoding.GetBytes(fileName)); // for FOpen: name of the file to be opened

                    // check if error
                    if (response != null && response.Length == sizeof(int))
                    {
                        int responseSize = response.Length;
                        // A reply of exactly sizeof(int) bytes is taken as the file handle; any
                        // other reply skips reading and closing, and the method returns null.
                        UInt32 fileHnd = BitConverter.ToUInt32(response, 0);

                        const int szRdFileStep = 16384;    // length of a FoE data packet

                        rdDataStream = new AdsStream(szRdFileStep);
                        // step counts read attempts. It is incremented before each attempt and
                        // tested with step <= steps afterwards, so a read that keeps returning no
                        // data is tried 51 times, with 100 ms delays between tries: about 5.1 s of
                        // waiting plus the call time.
                        long step = 0;
                        const long steps = 50;
                        int nCurr = 0;
                        // loop until data has been read or the number of steps is exceeded
                        do
                        {
                            step++;
                            try
                            {
                                // Each attempt asks for up to szRdFileStep bytes with no write
                                // data. An AdsException is swallowed, which leaves nCurr at 0 and
                                // makes the loop delay and retry.
                                byteArr = await adsDriveClient.ReadWrite(EcAdsDef.EC_ADS_IGRP_FOE_FREAD,
                                    fileHnd, // the file handle
                                    szRdFileStep,
                                    null);
                                nCurr = byteArr.Length;
                            }
                            catch (AdsException)
                            {

                            }
                            // if not 0 length of data means the operation is handled correctly
                            if (nCurr > 0)
                            {
                                // The first non-empty reply ends the loop at once, so only that
                                // one reply is kept in byteArr; setting nCurr here has no effect
                                // on the result.
                                nCurr = szRdFileStep;
                                break;
                            }
                            await Task.Delay(100);
                        } while (szRdFileStep == nCurr || step <= steps);
                        // close the file
                        int nRdFileSize = szRdFileStep;
                        int nRdFileLength = nCurr;
                        // The close uses the same handle and runs after the loop, whether data
                        // arrived or the attempts ran out; its reply is ignored.
                        await adsDriveClient.ReadWrite(EcAdsDef.EC_ADS_IGRP_FOE_FCLOSE, fileHnd,
                            szFileName, // to make sure we have large enough buffer: read 256 bytes
                                // not important that actually there are no results
                            null);
                    }
                }
                catch (AdsErrorException err)
                {
                    // AdsErrorException is rethrown to the caller, and any other exception also
                    // propagates; in both cases the finally block runs first.
                    throw err;
                }
                finally
                {
                    // Restoring the timeout is attempted whenever the client exists, including
                    // after an exception. A failure while restoring is swallowed so that it cannot
                    // replace the method's result or its exception.
                    if (adsDriveClient != null)
                    {
                        try
                        {
                            //after firmware updated, operation of setting ADS timeout would fail.
                            await adsDriveClient.SetTimeout((int)nTimeOut);
                        }
                        catch (Exception) { }
                    }
                    rdOpenStream?.Dispose();
                    rdDataStream?.Dispose();
                    wrOpenStream?.Dispose();
                }
            }
            return byteArr;
        }

        #endregion firmware update

        #region Position Offset

        /// <summary>
        /// Identifies if the position Offset is configurable
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns>true if configurable, otherwise false</returns>
        public bool IsPositionOffsetConfigurable(IDriveTree drvTree)
        {
            // Only channel nodes can qualify; any other node, or a missing helper, gives false.
            if (TcDriveHelper != null && drvTree is DMInverterChannelType chnType)
            {
                // The offset counts as configurable only while the drive's EtherCAT state phase
                // equals EC_DEVICE_STATE_OP.
                if (RootTcDMDrive.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_OP)
                {
                    // ChnId 0 selects the axis state of channel A; any other id selects channel B.
                    int nAxisState = chnType.ChnId == 0 ? RootTcDMDrive.Status.AxisStateChnA : RootTcDMDrive.Status.AxisStateChnB;
                    // This relies on enum order: protocol values from CoE_DS402 up to, but not
                    // including, SoE are handled as CoE. Here the result is false only when the
                    // axis state equals 7. Protocols outside both ranges fall through to false.
                    if (ProtocalType >= EcProtocolType.CoE_DS402 && ProtocalType < EcProtocolType.SoE)
                    {
                        return nAxisState != 7;
                    }
                    if (ProtocalType == EcProtocolType.SoE)
                    {
                        // For SoE the result is false only when the axis state equals 49160.
                        return nAxisState != 49160;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Retrieves the driver storage source where the position offset is accessed
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <param name="configuredMemorySource"></param>
        /// <returns>storage source</returns>
        public bool GetConfiguredPositionOffset(IDriveTree drvTree, int feedbackId, out PositionOffsetMemorySource configuredMemorySource)
        {
            // The out value is set to None first, so callers get a defined value when no helper
            // exists and false is returned.
            configuredMemorySource = PositionOffsetMemorySource.None;
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.GetConfiguredPositionOffset(drvTree, feedbackId, out configuredMemorySource);
            }
            return false;
        }
        /// <summary>
        /// Gets the list of Position offset Storage source
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns>List of PositionOffsetMemorySource</returns>
        public List<PositionOffsetMemorySource> GetPositonOffsetStorageSourceList(IDriveTree drvTree)
        {
            // Stays null, not an empty list, when there is no helper, the node is not a channel,
            // the product revision matches none of the patterns, or the helper is not an
            // EL7TcDriveHelperBase.
            List<PositionOffsetMemorySource> lstMemorySource = null;
            if (TcDriveHelper != null && drvTree is DMInverterChannelType)
            {
                var tcDmDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
                // The root drive's ProductRevision is tested against the DriveLogic patterns in
                // order and the first matching branch wins. The AX8xxx/AMP8xxx/MD8xxx group and
                // the AX5xxx group both get the same fixed list: Encoder first, then Drive.
                if (Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.AX8xxx)
                    || Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.AMP8xxx)
                    || Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.MD8xxx))
                {
                    lstMemorySource = new List<PositionOffsetMemorySource> { PositionOffsetMemorySource.Encoder, PositionOffsetMemorySource.Drive };
                }
                else if (Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.AX5xxx))
                {
                    lstMemorySource = new List<PositionOffsetMemorySource> { PositionOffsetMemorySource.Encoder, PositionOffsetMemorySource.Drive };
                }
                else if (Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.ELJP72xx) ||
                    Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.ELM72xx) ||
                    Regex.IsMatch(tcDmDrive.ProductRevision, DriveLogic.AMI8xxx)
                    )
                {
                    // For ELJP72xx, ELM72xx and AMI8xxx revisions the list comes from the helper
                    // itself. A helper of another type leaves the result null.
                    if (TcDriveHelper is EL7TcDriveHelperBase)
                    {
                        lstMemorySource = ((EL7TcDriveHelperBase)TcDriveHelper).GetPositonOffsetStorageSourceList(drvTree);
                    }
                }
            }
            return lstMemorySource;
        }
        /// <summary>
        /// Returns the driver storage source where the position offset is updated
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <returns>storage source</returns>
        public async Task<System.Tuple<PositionOffsetMemorySource, long>> GetEnabledPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            // These defaults, None and 0, are returned only when no helper is set; otherwise the
            // helper's tuple is passed on unchanged.
            PositionOffsetMemorySource enabledMemory = PositionOffsetMemorySource.None;
            long enabledPosOffInDrvUnit = 0;

            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.GetEnabledPositionOffset(drvTree, feedbackId);
            }
            return new System.Tuple<PositionOffsetMemorySource, long>(enabledMemory, enabledPosOffInDrvUnit);
        }

        /// <summary>
        /// Get the stored value of the absolute position offset.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <param name="memory"></param>
        /// <returns></returns>
        public async Task<long> GetStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memory)
        {
            // With no helper the method returns 0, the same value as a stored offset of zero.
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.GetStoredPositionOffset(drvTree, feedbackId, memory);
            }
            return 0;
        }

        /// <summary>
        /// Determine whether CanExcuteStorePositionOffset is available.
        /// </summary>
        /// <param name="enabledMemorySource"></param>
        /// <param name="enabledPosOff"></param>
        /// <returns></returns>
        public bool CanExcuteStorePositionOffset(PositionOffsetMemorySource enabledMemorySource, long enabledPosOff)
        {
            // For an EL72xxTcHelper the result is true only when the enabled offset is 0. For
            // example, an enabled offset of 1500 gives false, 0 gives true, and any other helper
            // or no helper gives true.
            if (TcDriveHelper == null || !(TcDriveHelper is EL72xxTcHelper)
                || enabledPosOff == 0)
            {
                return true;
                // Not independent Storage, always available
            }
            return false;
        }

        /// <summary>
        /// Determine whether CanExcuteDeletePositionOffset is available.
        /// </summary>
        /// <param name="enabledMemorySource"></param>
        /// <param name="enabledPosOff"></param>
        /// <returns></returns>
        public bool CanExcuteDeletePositionOffset(PositionOffsetMemorySource enabledMemorySource, long enabledPosOff)
        {
            // For an EL72xxTcHelper the result is true only when a source other than None is
            // enabled and the enabled offset is non-zero. For example, (Encoder, 1500) gives true,
            // while (Encoder, 0) and (None, 1500) give false; any other helper or no helper gives
            // true.
            if (TcDriveHelper == null || !(TcDriveHelper is EL72xxTcHelper) || (enabledMemorySource != PositionOffsetMemorySource.None && enabledPosOff != 0))
            {
                return true;
                // Not independent Storage, always available
            }
            return false;
        }

        /// <summary>
        /// Get the new value to write into dirve coe1847 transfered from NC position
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="bIsAbsolute"></param>
        /// <param name="dPosInNc"></param>
        /// <param name="dActPositionOffsetDrv"></param>
        /// <returns></returns>
        public async Task<Tuple<VerifyResult, double>> GetNcPosForPositionOffset(
            IDriveTree drvTree, bool bIsAbsolute, double dPosInNc, double dActPositionOffsetDrv)
        {
            // With no helper, result stays null and the method returns (null, 0).
            VerifyResult result = null;
            double drvNewOffsetdrv = 0;

            try
            {
                if (TcDriveHelper != null)
                {
                    result = new VerifyResult();

                    // 1 Check environment is available
                    if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                    {
                        // This check does not return. Parameter reading and the NC steps still
                        // run, and when the NC branch reaches its end it overwrites IsValid, ErrId
                        // and ErrMessage.
                        result.IsValid = false;
                        result.ErrId = ERR_DRIVEMANAGER_OFFLINE;
                        result.ErrMessage = Strings.Drive_is_offline;
                    }


                    //2 Check parameters
                    List<ParaData> _parameters = GetOfflineParameterlist();

                    long nErr = 0;
                    string strErr = null;
                    bool isNewOffsetDrvSet = false;

                    TcSmTreeItem linkedNcAxisItem = null;
                    if (drvTree is DMInverterChannelType channel)
                    {
                        // chnNcItemDic maps a channel id to its linked NC axis. A missing entry,
                        // or a node that is not a channel, leaves linkedNcAxisItem null, which
                        // skips the whole NC branch and leaves result as set above.
                        chnNcItemDic.TryGetValue(channel.ChnId, out linkedNcAxisItem);
                    }

                    // nSign comes from the root drive. A value of -1 reverses how the NC delta is
                    // applied, both in the relative target position and in the new offset formula.
                    int nSign = DriveLogic.GetDrivePositionOffsetSign(IDriveTreeHelper.GetRootDMDrive(drvTree));

                    // The calculation runs only when TwinCAT is started, an NC configuration
                    // exists and the linked axis is classified as NC; otherwise the method returns
                    // the offline-check state with an offset of 0.
                    if (IsTargetTwinCATStarted() &&
                        NcCncMcConfig != null &&
                        linkedNcAxisItem != null &&
                        (NcCncMcConfig.GetNcCncMcAxisType(linkedNcAxisItem, out var ncorcnc)) == NcCncMcAxisType.NC)
                    {
                        int nNcAxisId = linkedNcAxisItem != null ? linkedNcAxisItem.GetTreeItem().ItemId : -1;
                        var ncAdsClinet = NcCncMcConfig.NcTcAdsClient;
                        //Check NC is online
                        var ncAxisPara = await NcAds.GetNcAxisParam(ncAdsClinet, nNcAxisId);
                        // Both the axis parameters and the online state must be read successfully;
                        // if either is null, result is left as it was and the offset stays 0.
                        var ncAxisOnline = await NcAds.GetNcAxisStateOnline(ncAdsClinet, nNcAxisId);
                        if (ncAxisPara != null && ncAxisOnline != null)
                        {
                            bool bModuloOn = false;
                            long nMinPosRng = 0;
                            long nMaxPosRng = 0;
                            // RESOLUTION31Bit is 2147483648. It serves as the ±limit for the new
                            // offset, and 2147483647 (this value minus 1) bounds the encoder range
                            // check.
                            UInt32 RESOLUTION31Bit = (UInt32)Math.Pow(2, 31);

                            double dDrvResolution = 0;
                            var scaleFac = await TcDriveHelper.GetPositionResolutionNumDenom(drvTree, _parameters, WhichValue.ActValue);
                            // Only the numerator is used as the drive resolution. A value of 0 or
                            // less skips every check and calculation below, so IsValid ends false
                            // because isNewOffsetDrvSet is never set.
                            dDrvResolution = scaleFac.Numerator;
                            if (ProtocalType >= EcProtocolType.CoE_DS402 && ProtocalType < EcProtocolType.SoE)
                            {
                                // For CoE the drive's modulo range comes from the
                                // Modulo_MaxPositionRange and Modulo_MinPositionRange entries,
                                // whose actual values are refreshed from the device before use.
                                CoEDataItem coedataMaxPosRng = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                                    DriveManagerParaNames.Modulo_MaxPositionRange, 0);
                                CoEDataItem coedataMinPosRng = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                                    DriveManagerParaNames.Modulo_MinPositionRange, 0);
                                if (coedataMaxPosRng != null && coedataMinPosRng != null)
                                {
                                    await UpdateActValues(new List<ParaData> {
                                            coedataMaxPosRng,
                                            coedataMinPosRng });
                                    if (coedataMaxPosRng.ActValue != null &&
                                        coedataMinPosRng.ActValue != null)
                                    {
                                        // In EtherCAT drive, Parameter data is shown with Hex value.
                                        long.TryParse(string.Format("{0:X}", coedataMinPosRng.ActValue), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nMinPosRng);
                                        // The value is formatted as hex and parsed back as a long.
                                        // For example, 359999 becomes "57E3F" and returns as
                                        // 359999, while an Int32 of -1 becomes "FFFFFFFF" and
                                        // parses as 4294967295. A failed parse leaves the range
                                        // bound at 0.
                                        long.TryParse(string.Format("{0:X}", coedataMaxPosRng.ActValue), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nMaxPosRng);
                                    }
                                }

                                //Is Modulo On
                                CoEDataItem coeDataItemModuloStorage = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                                    DriveManagerParaNames.Modulo_DataStorage, 0);
                                // For CoE, modulo counts as on when the uploaded
                                // Modulo_DataStorage value, read as a double and truncated to int,
                                // is above 0; for example, 0.9 truncates to 0 and counts as off.
                                if (coeDataItemModuloStorage != null)
                                {
                                    await UploadCoEParameter(
                                        coeDataItemModuloStorage, false);
                                    if (coeDataItemModuloStorage.ActValue != null)
                                    {
                                        double? dMTC = coeDataItemModuloStorage.TryGetDoubleValueInUnit(
                                                                                                WhichValue.ActValue,
                                                                                                currentCulture);
                                        bModuloOn = dMTC != null && ((int)dMTC.Value) > 0;
                                    }
                                }
                            }
                            else if (ProtocalType == EcProtocolType.SoE)
                            {
                                // For SoE, modulo is on only when Modulo_IsOn reads exactly 1. The
                                // drive range is then 0 to Modulo_Value, and the channel passed to
                                // the parameter access is ChnId, or 0 for a non-channel node.
                                SoEDataItem soeDataItemModuloOn = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                                    DriveManagerParaNames.Modulo_IsOn, 0);
                                SoEDataItem soeDataItemModuloValue = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                                    DriveManagerParaNames.Modulo_Value, 0);
                                if (soeDataItemModuloOn != null && soeDataItemModuloValue != null)
                                {
                                    int nChn = (drvTree is DMInverterChannelType) ? (drvTree as DMInverterChannelType).ChnId : 0;

                                    await UpdateActValues(new List<ParaData> {
                                            soeDataItemModuloOn,
                                            soeDataItemModuloValue },
                                            nChn);
                                    double? dMTc = soeDataItemModuloOn.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, currentCulture);
                                    if (dMTc != null)
                                    {
                                        bModuloOn = (((int)dMTc.Value) == 1);
                                    }
                                    if (bModuloOn)
                                    {
                                        dMTc = soeDataItemModuloValue.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, currentCulture);
                                        if (dMTc != null)
                                        {
                                            // The cast to long truncates any fraction of the
                                            // modulo value.
                                            nMaxPosRng = (long)dMTc.Value;
                                            nMinPosRng = 0;
                                        }
                                    }
                                }
                            }

                            //check Modulo conditions
                            long nNcModulo = (long)(ncAxisPara.fEncModuloFactor / ncAxisPara.fEncScaleFactor) - 1;
                            // nNcModulo above is the NC modulo factor divided by the encoder scale
                            // factor, truncated, minus 1. For example, 360 / 0.0001 gives 3600000,
                            // so nNcModulo is 3599999; a drive range of 0 to 3599999 gives
                            // nDrvPosRng 3599999.
                            long nDrvPosRng = nMaxPosRng - nMinPosRng;
                            // A range of exactly -1 is replaced by DMUtil's UInt32 conversion of
                            // -1, but only when that conversion yields a value.
                            if (nDrvPosRng == -1)
                            {
                                // (20h - 20h) - 1
                                //Data type  Value set to 1048576
                                var convertedValue = DMUtil.NumericConvertTo<UInt32>(-1);
                                if (convertedValue != null)
                                {
                                    nDrvPosRng = convertedValue.Value;
                                }
                            }
                            // This comparison applies only with modulo on. For example, an NC
                            // range of 3599999 against a drive range of 3599990 sets error 19385,
                            // and every later step is skipped.
                            if (bModuloOn && nNcModulo > nDrvPosRng)
                            {
                                // E.g. NC: 0~99999   Drive: 0~99990
                                nErr = 19385;
                                strErr = string.Format("The modulo range of NC {0} should not be greater than that of drive {1}.", nNcModulo.ToString(currentCulture), nDrvPosRng.ToString(currentCulture));
                            }

                            // Each later step runs only while no error is set and the resolution
                            // is positive.
                            if (nErr == 0 && dDrvResolution > 0)
                            {
                                double dResolution = dDrvResolution;
                                // For a non-rotary resolution the value is scaled by 1000, so
                                // 0.0001 becomes 0.1. dResolution only feeds the range checks that
                                // follow; the new offset formula uses the scale factor alone.
                                if (!IsDrivePositionResolutionRotary(
                                   drvTree, dDrvResolution))
                                {
                                    //Display linear drive resolution in mm
                                    double dFac = 1000;
                                    dResolution = dDrvResolution * dFac;
                                }
                                double dPosDeltaInNc = 0;
                                double drvPosRng = nDrvPosRng;
                                // There are four cases. With absolute input and modulo on, the
                                // target divided by the scale factor must lie in [0, drvPosRng],
                                // and the delta is measured from the modulo position
                                // fPosIstModulo. For example, a target of 90 with scale 0.0001
                                // gives pos 900000, which fits 0..3599999; with fPosIstModulo 30
                                // the delta is 60.
                                if (bIsAbsolute)
                                {
                                    if (bModuloOn)
                                    {
                                        double pos = dPosInNc / ncAxisPara.fEncScaleFactor;
                                        //Values in mm, units: 10E-6 mm, 10E-9 m
                                        if ((pos) > drvPosRng)
                                        {
                                            nErr = 19377;
                                            strErr = string.Format(Strings.The_absolute_positon_0_is_larg, pos.ToString(currentCulture), drvPosRng.ToString(currentCulture));
                                        }
                                        else if (pos < 0)
                                        {
                                            nErr = 19379;
                                            strErr = string.Format(Strings.The_absolute_positon_0is_less_, pos.ToString(currentCulture), 0); //zero
                                        }
                                        else
                                        {
                                            dPosDeltaInNc = dPosInNc - ncAxisOnline.fPosIstModulo;
                                        }
                                    }
                                    else
                                    {
                                        //Working in infinite state.
                                        dPosDeltaInNc = dPosInNc - ncAxisOnline.fPosIst;
                                    }
                                }
                                else
                                {
                                    // Relative input is itself the delta. With modulo on it must
                                    // stay within ±drvPosRng after division by the scale factor; a
                                    // rejected value leaves dPosDeltaInNc at 0 and sets the error
                                    // instead.
                                    if (bModuloOn)
                                    {
                                        double pos = dPosInNc / ncAxisPara.fEncScaleFactor;
                                        //Values in mm, units: 10E-6 mm, 10E-9 m
                                        if ((pos) > drvPosRng)
                                        {
                                            nErr = 19377;
                                            strErr = string.Format(Strings.The_relative_positon_0_is_larg, pos.ToString(currentCulture), drvPosRng.ToString(currentCulture));
                                        }
                                        else if (pos < -drvPosRng)
                                        {
                                            nErr = 19379;
                                            strErr = string.Format(Strings.The_relative_positon_0_is_less, pos.ToString(currentCulture), (-drvPosRng).ToString(currentCulture));
                                        }
                                        else
                                        {
                                            dPosDeltaInNc = dPosInNc;
                                        }
                                    }
                                    else
                                    {
                                        dPosDeltaInNc = dPosInNc;
                                    }
                                }

                                // dPosFac is fixed at 1 and multiplies only the actual position in
                                // the conversion below.
                                double dPosFac = 1f;
                                // The reference system is read from the NC on each call. The
                                // encoder-range checks below are skipped for TACHOMETER and ANALOG
                                // reference systems, and whenever modulo is on.
                                UInt32 nRefSys = await NcAds.GetNcEncoderReferencSystem(ncAdsClinet, nNcAxisId);
                                if (nErr == 0 && nRefSys != (UInt32)NcEncReferenceSystemEnum.TACHOMETER
                                    && nRefSys != (UInt32)NcEncReferenceSystemEnum.ANALOG
                                    && !bModuloOn)
                                {
                                    var strBuilder = new StringBuilder();
                                    // A position is converted to drive units by dividing by the
                                    // scale factor times the resolution. For example, fPosIst 10
                                    // with scale 0.0001 and resolution 1 gives 100000.
                                    double dPosIstInDrvCoe = ncAxisOnline.fPosIst * dPosFac / (ncAxisPara.fEncScaleFactor * dResolution);
                                    double dPosInNcInDrvCoe = dPosInNc / (ncAxisPara.fEncScaleFactor * dResolution);
                                    if (!bIsAbsolute)
                                    {
                                        // For relative input the target is the actual position
                                        // plus the converted delta. When nSign is -1 and the
                                        // encoder is not inverse the delta is subtracted instead;
                                        // with an inverse encoder it is added, just as for sign
                                        // +1.
                                        dPosInNcInDrvCoe = dPosIstInDrvCoe + (dPosDeltaInNc / (ncAxisPara.fEncScaleFactor * dResolution));
                                        if (nSign == -1)
                                        {
                                            dPosInNcInDrvCoe = ncAxisPara.bEncIsInverse == 0 ? (dPosIstInDrvCoe - (dPosDeltaInNc / (ncAxisPara.fEncScaleFactor * dResolution))) :
                                                (dPosIstInDrvCoe + (dPosDeltaInNc / (ncAxisPara.fEncScaleFactor * dResolution)));
                                        }
                                    }

                                    double dPosDeltaInNcInDrvCoe = Math.Abs(dPosDeltaInNc / (ncAxisPara.fEncScaleFactor * dResolution));
                                    double dCommonOffsetInDrvCoe = ncAxisPara.fEncOffset / (ncAxisPara.fEncScaleFactor * dResolution);
                                    // The encoder range is (2^31 - 1) divided by the resolution;
                                    // with resolution 1 that is 2147483647 drive units.
                                    double dEncHiRangeInDrvCoe = (RESOLUTION31Bit - 1) / dResolution;
                                    // Up to three range messages are collected: one for the delta,
                                    // one for the actual position and one for the target.
                                    // Consecutive messages are separated by "; " and a line break,
                                    // and all of them share error 19376.
                                    if (dPosDeltaInNcInDrvCoe > dEncHiRangeInDrvCoe)
                                    {
                                        strBuilder.AppendFormat(Strings.The_absolute_value_of_the_delt, dPosDeltaInNcInDrvCoe.ToString(currentCulture), dPosIstInDrvCoe.ToString(currentCulture), dPosInNcInDrvCoe.ToString(currentCulture), dEncHiRangeInDrvCoe.ToString(currentCulture));
                                    }
                                    // The actual position and the target are both measured after
                                    // removing the NC encoder offset converted to drive units, and
                                    // each must stay within ±the encoder range.
                                    if (dPosIstInDrvCoe - dCommonOffsetInDrvCoe > dEncHiRangeInDrvCoe ||
                                        dPosIstInDrvCoe - dCommonOffsetInDrvCoe < -dEncHiRangeInDrvCoe)
                                    {
                                        if (strBuilder.Length > 0)
                                        {
                                            strBuilder.Append("; ");
                                            strBuilder.AppendLine();
                                        }
                                        strBuilder.AppendFormat(Strings.The_absolute_value_of_the_actu, dPosIstInDrvCoe.ToString(currentCulture), dEncHiRangeInDrvCoe.ToString(currentCulture));
                                    }
                                    if (dPosInNcInDrvCoe - dCommonOffsetInDrvCoe > dEncHiRangeInDrvCoe ||
                                        dPosInNcInDrvCoe - dCommonOffsetInDrvCoe < -dEncHiRangeInDrvCoe)
                                    {
                                        if (strBuilder.Length > 0)
                                        {
                                            strBuilder.Append("; ");
                                            strBuilder.AppendLine();
                                        }
                                        strBuilder.AppendFormat(Strings.The_absolute_value_of_the_inte, dPosInNcInDrvCoe.ToString(currentCulture), dEncHiRangeInDrvCoe.ToString(currentCulture));
                                    }

                                    if (strBuilder.Length > 0)
                                    {
                                        strBuilder.Append(".");
                                        nErr = 19376;
                                        strErr = strBuilder.ToString();
                                    }
                                }

                                //To check NC intended positon value is overfow the SoftEnd.  
                                if (nErr == 0)
                                {
                                    // The soft-end check uses the NC position that would result,
                                    // fPosIst plus the delta, and runs only for TACHOMETER or
                                    // ANALOG reference systems. Each limit applies only when its
                                    // enable flag is non-zero, and a minimum violation overwrites
                                    // a maximum violation.
                                    double dPosInNcAfterOffsetIsSet = ncAxisOnline.fPosIst + dPosDeltaInNc;
                                    if (nRefSys == (UInt32)NcEncReferenceSystemEnum.TACHOMETER || nRefSys == (UInt32)NcEncReferenceSystemEnum.ANALOG)
                                    {
                                        if (ncAxisPara.bEncEnableSoftEndMaxControl != 0 && dPosInNcAfterOffsetIsSet > ncAxisPara.fEncSoftEndMax)
                                        {
                                            nErr = 19376;
                                            strErr = string.Format(Strings.The_intended_NC_position_0_is_, dPosInNcAfterOffsetIsSet.ToString(currentCulture), ncAxisPara.fEncSoftEndMax.ToString(currentCulture));
                                        }
                                        if (ncAxisPara.bEncEnableSoftEndMinControl != 0 && dPosInNcAfterOffsetIsSet < ncAxisPara.fEncSoftEndMin)
                                        {
                                            nErr = 19378;
                                            strErr = string.Format(Strings.The_intended_NC_position_0_is__1, dPosInNcAfterOffsetIsSet.ToString(currentCulture), ncAxisPara.fEncSoftEndMin.ToString(currentCulture));
                                        }
                                    }
                                }

                                //Calculate the new absolute position offset in drive units
                                //drvPositionOffset_in_drive_units = actPositionOffset_in_drv_units ± (NC_PosOnDeletaI / ScalingFactor)(observe the motor direction).
                                if (nErr == 0)
                                {
                                    // Worked example: with an old offset of 1000, nSign 1, a
                                    // non-inverse encoder, a delta of 5 and scale 0.001, the new
                                    // offset is 1000 + 5000 = 6000; with an inverse encoder it is
                                    // 1000 - 5000 = -4000.
                                    drvNewOffsetdrv = ncAxisPara.bEncIsInverse == 0 ? (dActPositionOffsetDrv + nSign * (dPosDeltaInNc / ncAxisPara.fEncScaleFactor)) :
                                        (dActPositionOffsetDrv - (nSign * (dPosDeltaInNc / ncAxisPara.fEncScaleFactor)));
                                    // The flag is set before the limit check, so IsValid still
                                    // depends on the limit check leaving no error.
                                    isNewOffsetDrvSet = true;
                                    //To update Coe 0x1837 value and check it from the value in the cached data in driver.
                                    if (drvNewOffsetdrv > RESOLUTION31Bit || drvNewOffsetdrv < -RESOLUTION31Bit)
                                    {
                                        //Modulo On
                                        if (bModuloOn)
                                        {
                                            // With modulo on, only nSign 1 shifts the value, and
                                            // only by one drive range. For example, 2150000000
                                            // minus 3599999 gives 2146400001. With nSign -1 the
                                            // value stays unchanged and no error is set.
                                            if (nSign == 1)
                                            {
                                                if (drvNewOffsetdrv > RESOLUTION31Bit)
                                                {
                                                    drvNewOffsetdrv = drvNewOffsetdrv - drvPosRng;
                                                }
                                                else if (drvNewOffsetdrv < -RESOLUTION31Bit)
                                                {
                                                    drvNewOffsetdrv = drvNewOffsetdrv + drvPosRng;
                                                }
                                            }
                                        }
                                        else if (nRefSys == (uint)NcEncReferenceSystemEnum.TACHOMETER || nRefSys == (uint)NcEncReferenceSystemEnum.ANALOG)
                                        {
                                            // Absolute encoder,
                                            drvNewOffsetdrv = DMUtil.MODABS(drvNewOffsetdrv, Math.Pow(2, 32) - 1);
                                        }
                                        else if (drvNewOffsetdrv > RESOLUTION31Bit)
                                        {
                                            // Reached only with modulo off and a reference system
                                            // other than TACHOMETER or ANALOG. The value is left
                                            // unwrapped and reported as 19377 when above 2^31 or
                                            // as 19379 when below -2^31.
                                            nErr = 19377;
                                            strErr = string.Format(Strings.The_intend_new_position_offset, drvNewOffsetdrv.ToString(currentCulture),
                                            RESOLUTION31Bit);
                                        }
                                        else if (drvNewOffsetdrv < -RESOLUTION31Bit)
                                        {
                                            nErr = 19379;
                                            strErr = string.Format(Strings.The_intend_new_position_offset_1, drvNewOffsetdrv.ToString(currentCulture),
                                            -RESOLUTION31Bit);
                                        }
                                    }
                                }
                            }
                            // These assignments overwrite anything the offline check stored.
                            // IsValid needs both no error and a computed offset.
                            result.IsValid = (nErr == 0) && isNewOffsetDrvSet;
                            result.ErrId = nErr;
                            result.ErrMessage = strErr;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported and swallowed. The caller then gets whatever result
                // and offset held at that moment, which may be partly filled.
                WriteReport(ex, null);
            }
            // The offset is 0 unless it was computed above, and result is null when no helper
            // exists.
            return new Tuple<VerifyResult, double>(result, drvNewOffsetdrv);
        }

        /// <summary>
        /// Adjust obsolete excessive position offset
        /// </summary>
        /// <returns></returns>
        public async Task<Tuple<VerifyResult, double>> AdjustPositionOffset(IDriveTree drvTree, double drvNewOffsetdrv)
        {
            VerifyResult result = null;
            // The input offset is returned unchanged unless the modulo wrap below shifts it.
            double dFinalNewOffsetDrv = drvNewOffsetdrv;

            try
            {
                if (TcDriveHelper != null)
                {
                    result = new VerifyResult();

                    // 1 Check environment is available
                    if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                    {
                        // As in GetNcPosForPositionOffset, this check does not return, and the
                        // assignments at the end of the method overwrite these fields.
                        result.IsValid = false;
                        result.ErrId = ERR_DRIVEMANAGER_OFFLINE;
                        result.ErrMessage = Strings.Drive_is_offline;
                    }


                    //2 Check parameters
                    List<ParaData> _parameters = GetOfflineParameterlist();

                    long nErr = 0;
                    string strErr = null;

                    double dResolution = 0;
                    var scaleFac = await TcDriveHelper.GetPositionResolutionNumDenom(drvTree, _parameters, WhichValue.ActValue);
                    // scaleFac is null-checked here. A missing or non-positive numerator skips all
                    // range handling, so IsValid ends true with the offset unchanged.
                    if (scaleFac != null)
                    {
                        dResolution = scaleFac.Numerator;
                    }

                    bool bModuloOn = false;
                    long nMinPosRng = 0;
                    long nMaxPosRng = 0;
                    UInt32 RESOLUTION31Bit = (UInt32)Math.Pow(2, 31);
                    if (ProtocalType >= EcProtocolType.CoE_DS402 && ProtocalType < EcProtocolType.SoE)
                    {
                        CoEDataItem coedataMaxPosRng = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                            DriveManagerParaNames.Modulo_MaxPositionRange, 0);
                        CoEDataItem coedataMinPosRng = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                            DriveManagerParaNames.Modulo_MinPositionRange, 0);
                        if (coedataMaxPosRng != null && coedataMinPosRng != null)
                        {
                            await UpdateActValues(new List<ParaData> {
                                    coedataMaxPosRng,
                                    coedataMinPosRng });
                            if (coedataMaxPosRng.ActValue != null &&
                                coedataMinPosRng.ActValue != null)
                            {
                                    // In EtherCAT drive, Parameter data is shown with Hex value.
                                    long.TryParse(string.Format("{0:X}", coedataMinPosRng.ActValue), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nMinPosRng);
                                    long.TryParse(string.Format("{0:X}", coedataMaxPosRng.ActValue), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nMaxPosRng);
                                    // For CoE, modulo is inferred from the range itself: it counts
                                    // as on when either bound is narrower than the full 32-bit
                                    // span. For example, 0 to 3599999 gives on, while -2147483648
                                    // to 2147483647 gives off.
                                    bModuloOn = (nMinPosRng > -RESOLUTION31Bit || nMaxPosRng < (RESOLUTION31Bit - 1));
                            }
                        }
                    } 
                    else if (ProtocalType == EcProtocolType.SoE)
                    {
                        SoEDataItem soeDataItemModuloOn = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                            DriveManagerParaNames.Modulo_IsOn, 0);
                        SoEDataItem soeDataItemModuloValue = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters,
                            DriveManagerParaNames.Modulo_Value, 0);
                        if (soeDataItemModuloOn != null && soeDataItemModuloValue != null)
                        {
                            int nChn = (drvTree is DMInverterChannelType) ? (drvTree as DMInverterChannelType).ChnId : 0;

                            await UpdateActValues(new List<ParaData> {
                                            soeDataItemModuloOn,
                                            soeDataItemModuloValue },
                                            nChn);
                            double? dMTc = soeDataItemModuloOn.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, currentCulture);
                            if (dMTc != null)
                            {
                                bModuloOn = (((int)dMTc.Value) == 1);
                            }
                            if (bModuloOn)
                            {
                                dMTc = soeDataItemModuloValue.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, currentCulture);
                                if (dMTc != null)
                                {
                                    //SoE S-0-0138 Modulo-Value only provides the upper border. 
                                    nMaxPosRng = (long)dMTc.Value;
                                    // For SoE the range is taken as symmetric. The SoE wrap below,
                                    // however, shifts by nMaxPosRng alone, while the CoE wrap
                                    // shifts by max minus min.
                                    nMinPosRng = -nMaxPosRng;
                                }
                            }
                        }
                    }
                    // nErr is always 0 at this point, so only a positive resolution gates the
                    // adjustment.
                    if (nErr == 0 && dResolution > 0)
                    {
                        if (ProtocalType >= EcProtocolType.CoE_DS402 && ProtocalType < EcProtocolType.SoE)
                        {
                            if (dFinalNewOffsetDrv > RESOLUTION31Bit || dFinalNewOffsetDrv < -RESOLUTION31Bit)
                            {
                                if (bModuloOn)
                                {
                                    if (dFinalNewOffsetDrv > RESOLUTION31Bit)
                                    {
                                        // The value is shifted by one full range, once. For
                                        // example, 2150000000 with a range of 0 to 3599999 becomes
                                        // 2146400001 and passes; a value more than one range
                                        // beyond the limit still fails below.
                                        dFinalNewOffsetDrv = dFinalNewOffsetDrv - (nMaxPosRng - nMinPosRng);
                                    }
                                    else if (dFinalNewOffsetDrv < -RESOLUTION31Bit)
                                    {
                                        dFinalNewOffsetDrv = dFinalNewOffsetDrv + (nMaxPosRng - nMinPosRng);
                                    }
                                }

                                // With modulo off, or after a shift that was not enough, any value
                                // still beyond ±2^31 is reported as 19377 or 19379.
                                if (dFinalNewOffsetDrv > RESOLUTION31Bit)
                                {
                                    nErr = 19377;
                                    strErr = string.Format(Strings.The_intend_new_position_offset_2, dFinalNewOffsetDrv,
                                   RESOLUTION31Bit);
                                }
                                else if (dFinalNewOffsetDrv < -RESOLUTION31Bit)
                                {
                                    nErr = 19379;
                                    strErr = string.Format(Strings.The_intend_new_position_offset_3, dFinalNewOffsetDrv,
                                   RESOLUTION31Bit);
                                }
                            }
                        }
                        else if (ProtocalType == EcProtocolType.SoE)
                        {
                            if (dFinalNewOffsetDrv > RESOLUTION31Bit || dFinalNewOffsetDrv < -RESOLUTION31Bit)
                            {
                                if (bModuloOn)
                                {
                                    if (dFinalNewOffsetDrv > RESOLUTION31Bit)
                                    {
                                        // For SoE the shift is Modulo_Value. For example,
                                        // 2150000000 with Modulo_Value 3600000 gives 2146400000.
                                        dFinalNewOffsetDrv -= nMaxPosRng;
                                    }
                                    else if (dFinalNewOffsetDrv < -RESOLUTION31Bit)
                                    {
                                        dFinalNewOffsetDrv += nMaxPosRng;
                                    }
                                }

                                if (dFinalNewOffsetDrv > RESOLUTION31Bit)
                                {
                                    nErr = 19377;
                                    strErr = string.Format(Strings.The_intend_new_position_offset_2, dFinalNewOffsetDrv,
                                   RESOLUTION31Bit);
                                }
                                else if (dFinalNewOffsetDrv < -RESOLUTION31Bit)
                                {
                                    nErr = 19379;
                                    strErr = string.Format(Strings.The_intend_new_position_offset_3, dFinalNewOffsetDrv,
                                   RESOLUTION31Bit);
                                }
                            }
                        }
                    }
                    // IsValid depends only on nErr, and these assignments overwrite the offline
                    // check's values.
                    result.IsValid = (nErr == 0);
                    result.ErrId = nErr;
                    result.ErrMessage = strErr;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with the drive tree's report source and swallowed, so
                // the caller receives the partial result and the current offset.
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return new Tuple<VerifyResult, double>(result, dFinalNewOffsetDrv);
        }

        /// <summary>
        /// Enable the position offset which has been stored.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <param name="memory"></param>
        public async Task<bool> EnableStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memory)
        {
            // Returns false when no helper is set; otherwise returns the helper's answer.
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.EnableStoredPositionOffset(drvTree, feedbackId, memory);
            }
            return false;
        }
        /// <summary>
        ///  Disable the position offset which has been stored.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        public async Task<bool> DisableStoredPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            // Returns false when no helper is set; otherwise returns the helper's answer.
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.DisableStoredPositionOffset(drvTree, feedbackId);
            }
            return false;
        }

        /// <summary>
        /// Store the new absolute position offset to device.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <param name="memory"></param>
        /// <param name="posOffInDrvUnit"></param>
        /// <param name="bStore"></param>
        public async Task<VerifyResult> StorePositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memory, long posOffInDrvUnit, bool bStore)
        {
            // The offset is passed as a long in drive units together with the bStore flag. Without
            // a helper the method returns null rather than a failed VerifyResult.
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.StorePositionOffset(drvTree, feedbackId, memory, posOffInDrvUnit, bStore);
            }
            return null;
        }

        /// <summary>
        /// Determnines if drive supports Modulo data storage.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public bool IsDriveModuloStorageAvailable(IDriveTree drvTree)
        {
            // All three conditions must hold: a channel node, a helper, and a non-empty offline
            // parameter list; a null list also counts as not available.
            if (drvTree is DMInverterChannelType && TcDriveHelper != null)
            {
                List<ParaData> _parameters = GetOfflineParameterlist();
                if (_parameters?.Count > 0)
                {
                    var moduloStorage = TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters,
                        DriveManagerParaNames.Modulo_DataStorage, 0);
                    // Only the presence of the Modulo_DataStorage entry is tested, not its value.
                    return moduloStorage != null;
                }
            }
            return false;
        }

        /// <summary>
        /// Convert modulo value from drive unit to NC unit.
        /// </summary>
        /// <param name="drvModuloValueInInc"></param>
        /// <returns></returns>
        public double GetApplicationModuloValue(IDriveTree drvTree, long drvModuloValueInInc)
        {
            if (TcDriveHelper != null)
            {
                // Without a helper the method returns 0, which is also a valid converted value.
                return TcDriveHelper.GetApplicationModuloValue(drvTree, drvModuloValueInInc);
            }
            return 0;
        }
        /// <summary>
        /// Convert Modulo value from NC unit to drive unit and set it into drives.
        /// </summary>
        /// <param name="ncModuloValue"></param>
        /// <returns></returns>
        public VerifyResult SetApplicationModuloValue(IDriveTree drvTree, double ncModuloValue)
        {
            if (TcDriveHelper != null)
            {
                // Without a helper the method returns null instead of a VerifyResult.
                return TcDriveHelper.SetApplicationModuloValue(drvTree, ncModuloValue);
            }
            return null;
        }
        #endregion Position Offset
    }   // class TwinCATLogic
}   // namespace CalreTra.TcDriveManagerLib
