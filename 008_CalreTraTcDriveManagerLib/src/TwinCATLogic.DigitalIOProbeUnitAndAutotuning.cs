/*
 * Exposes digital-IO, probe-unit, tuning and autotuning queries for a drive tree node by checking
 * the node type and the runtime type of TcDriveHelper and then delegating to AX5000TcHelper,
 * AX8000TcHelper or EL70xxTcHelper. Most members return null, false or a default result when the
 * helper is missing or of another type, so callers must handle those fallbacks. Autotuning checks
 * chain together: the required dynamic container size comes from the NC/CNC cycle time and the
 * drive velocity cycle time, and it is used both to reject too-large sizes and to filter the
 * containers found on the target over ADS. Advanced-tuning support is cached per drive tree in
 * dicTreeAdvancedTuningSupported. Category membership is read by ADS read/write calls against the
 * TcCom server port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;
using TwinCAT.Ads;
using System.IO.Compression;
using BK = CalreTra;
using System.IO;
using Privalix.TcDriveCommon;
using System.Collections;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Digital IO target
        /// </summary>
        public bool IsDigitalIOsSupported(IDriveTree drvTree)
        {
            // Stays false for a null tree or any node that is not an inverter channel; only
            // channels are checked against the root drive's revision.
            bool bRet = false;

            if (drvTree != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    // The revision that decides support belongs to the root drive, not to the
                    // channel itself.
                    TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    if (rootDrv.ProductRevision != null && Regex.IsMatch(rootDrv.ProductRevision, DriveLogic.ELJP72xx))//Referenz JP7 ‘EL72xx’
                    {
                        // For revisions matching the ELJP72xx pattern, support depends only on
                        // whether the probe-unit control word is present in the offline parameter
                        // list.
                        bRet = IsProbeUnitSupported(drvTree);
                    }
                    else if (!string.IsNullOrEmpty(rootDrv.ProductRevision)
                        && !Regex.IsMatch(rootDrv.ProductRevision, DriveLogic.AMP8xxx)
                        && !Regex.IsMatch(rootDrv.ProductRevision, DriveLogic.MD8xxx)
                        && !Regex.IsMatch(rootDrv.ProductRevision, DriveLogic.MO72xx)
                        )//only AX5000 supports digital IO
                    {
                        // Reached only when the revision is non-empty and matches none of the
                        // AMP8xxx, MD8xxx or MO72xx patterns; a null or empty revision leaves the
                        // result false.
                        bRet = true;
                    }

                }
            }

            return bRet;
        }

        //JP7 卡也支持，但是 Digital 的功能不支持
        public bool IsProbeUnitSupported(IDriveTree drvTree)
        {
            // The probe unit counts as present exactly when the offline parameter list holds a
            // parameter mapped to the probe-unit control word; no online read is made.
            if (GetParamterPerDMPropName(drvTree, GetOfflineParameterlist(), DriveManagerParaNames.ProbeUnit_CtrlWord) == null)
                return false;
            return true;
        }

        /// <summary>
        /// The digital-IO members below pass straight through to TcDriveHelper and return null (or
        /// do nothing) when no helper is set.
        /// </summary>
        public async Task<List<IDigtalIOFunction>> GetOnlineDigitalIOFunctionsFromPara(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.GetOnlineDigitalIOFunctionsFromPara(drvTree);
            }

            return null;
        }

        public async Task<Dictionary<int, int>> GetOnlineDigitalIOStateFromPara(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.GetOnlineDigitalIOStateFromPara(drvTree);
            }
            return null;
        }

        public async Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                await TcDriveHelper.UpdateDigitalIOFunctionsFromPara(drvTree);
            }
        }

        public async Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree, DigitalIOUsageType digitalIOUsageType)
        {
            if (TcDriveHelper != null)
            {
                await TcDriveHelper.UpdateDigitalIOFunctionsFromPara(drvTree, digitalIOUsageType);
            }
        }


        /// <summary>
        /// Returns null rather than a failed VerifyResult when no helper is set, so callers must
        /// test for null before reading IsValid.
        /// </summary>
        public VerifyResult TrySetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.TrySetDigitalIOFunction(drvTree, digFunc);
            }
            return null;
        }

        public VerifyResult ResetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.ResetDigitalIOFunction(drvTree, digFunc);
            }
            return null;
        }

        #region ProbeUnit

        /// <summary>
        /// The probe-unit checks below need all three conditions: a helper, that helper being
        /// AX5000TcHelper, and the tree node being an inverter channel; otherwise they report
        /// false.
        /// </summary>
        public bool CheckIfProbeUnitMuxUsed(IDriveTree drvTree, int muxId, ParaData logicParaData, WhichValue whichValue)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper && drvTree is DMInverterChannelType)
            {
                return ((AX5000TcHelper)TcDriveHelper).CheckIfProbeUnitMuxUsed(drvTree, muxId, logicParaData, whichValue);
            }
            return false;
        }

        public bool CheckIfProbeUnitMuxHightActive(IDriveTree drvTree, ParaData muxOutParaData, WhichValue whichValue)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper && drvTree is DMInverterChannelType)
            {
                return ((AX5000TcHelper)TcDriveHelper).CheckIfProbeUnitMuxHightActiveOn(drvTree, muxOutParaData, whichValue);
            }
            return false;
        }

        public bool CheckIfProbeUnitLogicHighActive(IDriveTree drvTree, ParaData logicOutParaData, WhichValue whichValue)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper && drvTree is DMInverterChannelType)
            {
                return ((AX5000TcHelper)TcDriveHelper).CheckIfProbeUnitLogicHighActiveOn(drvTree, logicOutParaData, whichValue);
            }
            return false;
        }

        public bool CheckIfProbeUnitEdgeEnabled(IDriveTree drvTree, ParaData paraData, WhichValue whichValue)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper && drvTree is DMInverterChannelType)
            {
                return ((AX5000TcHelper)TcDriveHelper).CheckIfProbeUnitEdgeEnabledAct(drvTree, paraData, whichValue);
            }
            return false;
        }

        /// <summary>
        /// Returns silently, without a download, when the target runtime is not started or the root
        /// drive is offline; the helper type is checked only after these two state checks.
        /// </summary>
        public async Task DownloadProbeUnitConfigParameters(IDriveTree drvTree)
        {
            if (!IsTargetTwinCATStarted())
                return;

            if (!RootTcDMDrive.Status.IsDriveOnline)
                return;

            if (TcDriveHelper != null && drvTree is DMInverterChannelType && TcDriveHelper is AX5000TcHelper)
            {
                await (TcDriveHelper as AX5000TcHelper).DownloadProbeUnitConfigParameters(drvTree);
            }
        }

        /// <summary>
        /// Presettings are read from the caller's parameter list; any other helper type or node
        /// type yields null.
        /// </summary>
        public ProbeUnitPresettings GetProbeUnitPresettings(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnitType)
        {
            if (TcDriveHelper != null && drvTree is DMInverterChannelType && TcDriveHelper is AX5000TcHelper)
            {
                return (TcDriveHelper as AX5000TcHelper).GetProbeUnitPresettings(drvTree, _parameters, probeUnitType);
            }
            return null;
        }

        public bool SetProbeUnitPresettings(IDriveTree drvTree, ProbeUnitPresettings presettings)
        {
            if (TcDriveHelper != null && drvTree is DMInverterChannelType && TcDriveHelper is AX5000TcHelper)
            {
                // Unlike the get and reset members, setting always works on the offline parameter
                // list instead of a caller-supplied one.
                List<ParaData> _parameters = GetOfflineParameterlist();
                return (TcDriveHelper as AX5000TcHelper).SetProbeUnitPresettings(drvTree, _parameters, presettings);
            }
            return false;
        }

        public bool ResetProbeUnitPresettings(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitPresettings presettings)
        {
            if (TcDriveHelper != null && drvTree is DMInverterChannelType && TcDriveHelper is AX5000TcHelper)
            {
                return (TcDriveHelper as AX5000TcHelper).ResetProbeUnitPresettings(drvTree, _parameters, presettings);
            }
            return false;
        }


        #endregion

        /// <summary>
        /// A null parameter list gives false; otherwise support means the gain-scheduling
        /// configuration parameter can be found for this tree.
        /// </summary>
        public bool IsGainSchedulingSupported(IDriveTree drvTree, List<ParaData> parameters)
        {
            ParaData itemGainSchedulingConfig = null;
            bool bSupported = false;
            if (parameters != null)
            {
                itemGainSchedulingConfig = GetParamterPerDMPropName(drvTree, parameters, DriveManagerParaNames.VelocityControl_GainScheduling_Configuration);
            }
            bSupported = (itemGainSchedulingConfig != null);
            return bSupported;
        }

        /// <summary>
        /// Each helper type is asked for a converter with channel index 0; a helper of any other
        /// type, or no helper, gives null.
        /// </summary>
        public async Task<IDMDrvUIConverter> GetDrvUIConverter(IDriveTree drvTree, List<ParaData> parameters, bool bShowDynamicsInNcUnit)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return await (TcDriveHelper as AX5000TcHelper).GetDrvUIConverter(drvTree, 0, parameters, bShowDynamicsInNcUnit);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return await (TcDriveHelper as AX8000TcHelper).GetDrvUIConverter(drvTree, 0, parameters, bShowDynamicsInNcUnit);
                }
                else if (TcDriveHelper is EL70xxTcHelper)
                {
                    return await (TcDriveHelper as EL70xxTcHelper).GetDrvUIConverter(drvTree, 0, parameters, bShowDynamicsInNcUnit);
                }
            }
            return null;
        }

        public async Task ResetDeviceError(IDriveTree drvTree, int? ChannelId)
        {
            if (TcDriveHelper != null)
            {
                await TcDriveHelper.ResetDeviceError(drvTree, ChannelId);
            }
        }

        /// <summary>
        /// Stop commands are offered only when the helper is AX5000TcHelper.
        /// </summary>
        public bool IsStopCommandPossible()
        {
            return (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper);
        }

        /// <summary>
        /// Only AX5000TcHelper and AX8000TcHelper build command lists; a null parameter list or
        /// another helper type yields null.
        /// </summary>
        public List<DMCommandModel> GetCommandModelList(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return (TcDriveHelper as AX5000TcHelper).GetCommandModelList(drvTree, _parameters);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return (TcDriveHelper as AX8000TcHelper).GetCommandModelList(drvTree, _parameters);
                }
            }
            return null;
        }

        /// <summary>
        /// When autotuning is available, advanced tuning is reported unsupported and nothing is
        /// cached; because IsAutotuningAvailable returns false here, the result comes from the
        /// cache or the parameter lookup.
        /// </summary>
        public bool IsAdvancedTuningSupported(IDriveTree drvTree, List<ParaData> parameters)
        {
            bool bRet = false;

            if (IsAutotuningAvailable(drvTree, parameters))
            {
                bRet = false;
            }
            else if (dicTreeAdvancedTuningSupported.ContainsKey(drvTree))
            {
                // The cached value wins even if a later call passes a different parameter list,
                // since the cache key is the drive tree alone.
                bRet = dicTreeAdvancedTuningSupported[drvTree];
            }
            else
            {
                // Support means the helper finds the advanced-tuning command parameter; the answer
                // is stored so the lookup runs once per drive tree.
                bRet = TcDriveHelper.GetParamterPerDMPropName(drvTree, parameters, DriveManagerParaNames.AdvancedTuningCommand) != null;

                dicTreeAdvancedTuningSupported.Add(drvTree, bRet);
            }
            return bRet;
        }

        /// <summary>
        /// The advanced-tuning members below dispatch only to AX5000TcHelper or AX8000TcHelper and
        /// return null for other helpers.
        /// </summary>
        public DMCommandModel GetAdvancedTuningCommandModel(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return (TcDriveHelper as AX5000TcHelper).GetAdvancedTuningCommandModel(drvTree, _parameters);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return (TcDriveHelper as AX8000TcHelper).GetAdvancedTuningCommandModel(drvTree, _parameters);
                }
            }
            return null;
        }

        public string GetAdvancedTuningCommandMode(IDriveTree drvTree, DMCommandModel command)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return (TcDriveHelper as AX5000TcHelper).GetAdvancedTuningCommandMode(drvTree, command);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return (TcDriveHelper as AX8000TcHelper).GetAdvancedTuningCommandMode(drvTree, command);
                }
            }
            return null;
        }

        public async Task<DMAdvancedTuningBodePlotModel> GetAdvancedTuningBodePlot(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return await (TcDriveHelper as AX5000TcHelper).GetAdvancedTuningBodePlot(drvTree, _parameters);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return await (TcDriveHelper as AX8000TcHelper).GetAdvancedTuningBodePlot(drvTree, _parameters);
                }
            }
            return null;
        }

        public async Task<Tuple<VerifyResult, DMAdvancedTuningInputModel>> GetAdvancedTuningInputModel(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr)
        {
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return await (TcDriveHelper as AX5000TcHelper).GetAdvancedTuningInputModel(drvTree, _parameters, nChannelNr);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return await (TcDriveHelper as AX8000TcHelper).GetAdvancedTuningInputModel(drvTree, _parameters, nChannelNr);
                }
            }
            // Returns a tuple holding two nulls rather than null itself, so callers can always
            // read Item1 and Item2.
            return new Tuple<VerifyResult, DMAdvancedTuningInputModel>(null, null);
        }

        public void UpdateAdvancedTuningResult(IDriveTree drvTree, List<ParaData> _parameters,
            DMCommandModel dmCommand, DMAdvancedTuningBodePlotModel bodePlotModel, DMAdvancedTuningInputModel advancedTuningInputModel,
            int nChannelNr)
        {
            // Only the command and Bode plot model are required; the parameter list and input
            // model are forwarded even when null.
            if (dmCommand != null && bodePlotModel != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    (TcDriveHelper as AX5000TcHelper).UpdateAdvancedTuningResult(drvTree, _parameters,
                        dmCommand, bodePlotModel, advancedTuningInputModel, nChannelNr);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    (TcDriveHelper as AX8000TcHelper).UpdateAdvancedTuningResult(drvTree, _parameters,
                        dmCommand, bodePlotModel, advancedTuningInputModel, nChannelNr);
                }
            }
        }

        public async Task<Tuple<VerifyResult, DMAutotuningInputWrapper>> GetAutotuningInputModel(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr)
        {
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return await (TcDriveHelper as AX5000TcHelper).GetAutotuningInputModel(drvTree, _parameters, nChannelNr);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    // For AX8000TcHelper the input data come from TryGetAutotuningInputData
                    // instead of a method named like the AX5000 one.
                    return await (TcDriveHelper as AX8000TcHelper).TryGetAutotuningInputData(drvTree, _parameters, nChannelNr);
                }
            }
            return new Tuple<VerifyResult, DMAutotuningInputWrapper>(null, null);
        }

        /// <summary>
        /// Returns an empty list, never null, when no suitable container is found.
        /// </summary>
        public async Task<IEnumerable<uint>> GetAutotuningDynamicContainers(IDriveTree drvTree, List<ParaData> _parameters)
        {
            List<uint> ret = new List<uint>();

            // Item1 of each tuple is a container id and Item2 its size, as the id filter and size
            // filter below use them.
            AmsNetId targetAmsNetId = GetTargetAbsoluteAmsNetId();
            // Containers listed on the target are the starting set before any filtering.
            IEnumerable<Tuple<uint, uint>> dynamicContainers = await GetDynamicContainers(targetAmsNetId);
            if (dynamicContainers != null && dynamicContainers.Count() > 0)
            {
                // Only target containers whose id is also among the ids known for this drive tree
                // are kept; if the tree knows none, the set is dropped entirely.
                IEnumerable<uint> dynamicContainersFromAI = GetDynamicContainerIDs(drvTree);
                if (dynamicContainersFromAI != null && dynamicContainersFromAI.Count() > 0)
                {
                    dynamicContainers = dynamicContainers.Where(p => dynamicContainersFromAI.Contains(p.Item1));
                }
                else
                    dynamicContainers = null;
            }
            if (dynamicContainers != null && dynamicContainers.Count() > 0)
            {
                //根据传动器型号区分 AX5000 / AX8000 需要的dynamic cintainer Size
                uint uRequiredDynamicContainerSize = await GetAutotuningRequiredDynamicContainerSize(drvTree, _parameters);
                // Keeps containers of at least the required size: with a required size of 512, a
                // container of 511 is dropped and 512 is kept. The required size is never below
                // 256, so the subtraction cannot wrap.
                IEnumerable<Tuple<uint, uint>> slctDynamicContainers = dynamicContainers.Where(p => p.Item2 > (uRequiredDynamicContainerSize - 1));
                if (slctDynamicContainers != null && slctDynamicContainers.Count() > 0)
                    ret = slctDynamicContainers.Select(p => p.Item1).ToList();
            }
            return ret;
        }

        /// <summary>
        /// 不同传动器需要的 dynamic container Size
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <returns></returns>
        public async Task<uint> GetAutotuningRequiredDynamicContainerSize(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // 256 is returned unchanged when the parameter list is empty, the node is not an
            // inverter channel, or either cycle time is missing or not positive.
            uint uRequiredDynamicContainerSize = 256;
            if (_parameters?.Count > 0)
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    // Channel 0 is used for the NC axis lookup regardless of the channel's own id.
                    int nChannelNr = 0;

                    double? fNcCncCyleTime;
                    uint? nServoCncCyleTime;
                    double? fDriveCyleTime;
                    uint? nMultipler;

                    // NC axes take their cycle time from GetNCSAFCycleTime; every other case,
                    // including a missing axis definition, uses the CNC geometry task cycle time.
                    NcAxisDefWrapper ncAxisInfo = GetNcAxisDefWrapper(drvTree, nChannelNr);
                    if (ncAxisInfo?.NcCNCItem != null && ncAxisInfo?.AxisType == NcCncMcAxisType.NC)
                    {
                        nServoCncCyleTime = await GetNCSAFCycleTime(drvTree);
                        fNcCncCyleTime = (nServoCncCyleTime == null) ? (double?)null : (double)nServoCncCyleTime;
                        if (fNcCncCyleTime != null)
                            fNcCncCyleTime *= 1e-6;//Convert µs to s
                    }
                    else
                    {
                        nServoCncCyleTime = await GetCNCGeoTaskCycleTime(drvTree);
                        fNcCncCyleTime = (nServoCncCyleTime == null) ? (double?)null : (double)nServoCncCyleTime;
                        if (fNcCncCyleTime != null)
                            fNcCncCyleTime *= 1e-6;//Convert µs to s
                    }

                    fDriveCyleTime = null;
                    ParaData paraVeloCtrlCycleTime = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.VelocityControl_CycleTime);
                    if (paraVeloCtrlCycleTime != null)
                    {
                        // The parameter is uploaded from the drive first so that ActValue holds
                        // the current velocity-control cycle time.
                        await UploadParameter(paraVeloCtrlCycleTime, drvChannel.ChnId);
                        if (TcDriveHelper is AX5000TcHelper && paraVeloCtrlCycleTime is SoEDataItem)
                        {
                            // For SoE items the value is read in microseconds and scaled to
                            // seconds, matching the NC/CNC time.
                            fDriveCyleTime = (paraVeloCtrlCycleTime as SoEDataItem).TryGetDoubleValueInUnit(drvChannel.ChnId, WhichValue.ActValue, CurrentCulture);
                            if (fDriveCyleTime != null)
                                fDriveCyleTime *= 1e-6;//Convert µs to s
                        }
                        else if (TcDriveHelper is AX8000TcHelper && paraVeloCtrlCycleTime is CoEDataItem)
                        {
                            // For CoE items the value is used as returned, with no further
                            // scaling.
                            fDriveCyleTime = (paraVeloCtrlCycleTime as CoEDataItem).TryGetDoubleValueInUnit(WhichValue.ActValue, CurrentCulture, true);
                        }
                    }

                    nMultipler = null;
                    if (fNcCncCyleTime != null && fNcCncCyleTime.Value > 0 && fDriveCyleTime != null && fDriveCyleTime.Value > 0)
                    {
                        // The ratio of the two cycle times is truncated to a whole number: for
                        // example 2000 µs over 125 µs gives 16, and 1000 µs over 300 µs gives 3.
                        double? fM = (fNcCncCyleTime / fDriveCyleTime);
                        nMultipler = (uint)(fM.Value);
                    }

                    // Buffer size: 4 bytes + 10 * nMultipler, rounded up to the next power of two (at least 256 bytes)
                    if (nMultipler != null)
                    {
                        // Worked example: multiplier 16 gives 4 + 160 = 164, so 256; multiplier
                        // 160 gives 1604, so 2048. Because each test is strict, a buffer of
                        // exactly 256 maps to 512.
                        uint uBufferSize = 4 + 10 * (uint)nMultipler.Value;
                        if (uBufferSize < (256))
                        {
                            uRequiredDynamicContainerSize = 256;
                        }
                        else if (uBufferSize < 512)
                        {
                            uRequiredDynamicContainerSize = 512;
                        }
                        else if (uBufferSize < 1024)
                        {
                            uRequiredDynamicContainerSize = 1024;
                        }
                        else if (uBufferSize < 2048)
                        {
                            uRequiredDynamicContainerSize = 2048;
                        }
                        else if (uBufferSize < 4096)
                        {
                            uRequiredDynamicContainerSize = 4096;
                        }
                        else if (uBufferSize < 8192)
                        {
                            uRequiredDynamicContainerSize = 8192;
                        }
                        else
                        {
                            // Any buffer of 8192 bytes or more is capped at 16384.
                            uRequiredDynamicContainerSize = 16384;
                        }
                    }
                }

            }
            return uRequiredDynamicContainerSize;
        }

        /// <summary>
        /// Every branch returns 20, so the helper type does not change the threshold.
        /// </summary>
        public double GetAutotuningCurrentTresholdForAutoAdjustment()
        {
            double fRet = 20;
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    fRet = 20;
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    fRet = 20;
                }
            }
            return fRet;
        }

        /// <summary>
        /// Returns null unless the node is an inverter channel with a positive velocity scaling, a
        /// non-empty unit and a motor whose rotary flag is known.
        /// </summary>
        public Tuple<double, string> GetAutotuningVelocityAmplitudeBasedOnFeedConstant(IDriveTree drvTree, double fVeloScaleFactor = 0.10)
        {
            Tuple<double, string> ret = null;

            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                // Item1 is the NC/CNC/MC velocity scaling value and Item2 its unit; values at or
                // below 1e-10 are treated as no scaling.
                Tuple<double, string> ncCncMcScaling = GetNcCncMcVeloScaling(drvTree);
                if (ncCncMcScaling != null && ncCncMcScaling.Item1 > 1e-10)
                {
                    if (!string.IsNullOrEmpty(ncCncMcScaling?.Item2))
                    {
                        bool? bIsRotary = null;
                        // Only the first block's motor decides whether the axis is rotary.
                        if (drvChannel.Block[0]?.Motor?.DatabaseType != null)
                        {
                            bIsRotary = drvChannel.Block[0]?.Motor?.DatabaseType?.IsRotary;
                        }

                        double? fAmplitude = null;
                        string sIntegralUnit = string.Empty;
                        if (bIsRotary != null)
                        {
                            if (bIsRotary == true)
                            {
                                // Rotary axes scale the velocity scaling by the factor: a scaling
                                // of 60 with the default 0.10 gives an amplitude of 6 in the same
                                // unit.
                                fAmplitude = ncCncMcScaling.Item1 * fVeloScaleFactor;
                                sIntegralUnit = ncCncMcScaling.Item2;
                            }
                            else
                            {
                                sIntegralUnit = ncCncMcScaling.Item2;
                                // Linear axes use fixed amplitudes chosen by unit, compared
                                // case-insensitively; 0.005 m/s and 5 mm/s are the same speed. Any
                                // other unit leaves the amplitude null and the result null.
                                switch (sIntegralUnit.ToLower())
                                {
                                    case "m/s":
                                        fAmplitude = 0.005;
                                        break;
                                    case "mm/s":
                                        fAmplitude = 5;
                                        break;
                                    case "s/s":
                                        fAmplitude = 0.1;
                                        break;
                                }
                            }
                        }

                        if (fAmplitude != null && !string.IsNullOrEmpty(sIntegralUnit))
                        {
                            ret = new Tuple<double, string>(fAmplitude.Value, sIntegralUnit);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Only AX5000TcHelper converts the values; for any other helper the same wrapper object is
        /// returned unchanged.
        /// </summary>
        public DMAutotuningOutputWrapper ConvertAutotuningOutputFromSItoDisplayUnit(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr, DMAutotuningOutputWrapper outputwrapper)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper)
            {
                return (TcDriveHelper as AX5000TcHelper).ConvertAutotuningOutputFromSItoDisplayUnit(drvTree, _parameters, nChannelNr, outputwrapper);
            }
            return outputwrapper;
        }

        public bool IsAutotuningAvailable(IDriveTree drvTree, List<ParaData> _parameters)
        {
            return false;
        }

        public bool IsAutotuningDriverAvailable()
        {
            // The TcBodePlot repository under the TwinCAT 3 install path read from the registry is
            // checked first; a fixed fallback repository directory is tried only if that check
            // fails.
            bool bRet = CheckAutotuningDriverVersion($@"{BK.TcBaseData.TcRegistry.Tc3InstallPath}Repository\Privalix Automation GmbH\TcBodePlot", "1.0.14.0");
            if (!bRet)
            {
                bRet = CheckAutotuningDriverVersion($@"C:\ProgramData\Privalix\TwinCAT\3.1\Repository\Privalix Automation GmbH\TcBodePlot", "1.0.14.0");
            }
            return bRet;
        }

        /// <summary>
        /// True when the directory exists and any of its subdirectories has a four-part version
        /// number at or above sVersion; a required version without four parts gives false.
        /// </summary>
        private bool CheckAutotuningDriverVersion(string sPath, string sVersion)
        {
            bool ret = false;
            if (System.IO.Directory.Exists(sPath) && !string.IsNullOrEmpty(sVersion))
            {
                int[] version = null;
                // Each part matches one to four digits, so int.Parse cannot overflow. The pattern
                // is not anchored, so it also matches inside longer names.
                var match = Regex.Match(sVersion, @"\d{1,4}\.\d{1,4}\.\d{1,4}\.\d{1,4}");
                if (match.Success)
                {
                    version = Array.ConvertAll(match.Value.Split('.'), s => int.Parse(s));
                }
                if (version != null && version.Length == 4)
                {
                    DirectoryInfo dir = new DirectoryInfo(sPath);
                    // Scanning stops at the first subdirectory that meets the version; names
                    // without a four-part number are skipped.
                    foreach (var item in dir.GetDirectories())
                    {
                        match = Regex.Match(item.Name, @"\d{1,4}\.\d{1,4}\.\d{1,4}\.\d{1,4}");
                        if (match.Success)
                        {
                            var versionItem = Array.ConvertAll(match.Value.Split('.'), s => int.Parse(s));
                            if (versionItem[0] > version[0] || (versionItem[0] == version[0] && (versionItem[1] > version[1] || (versionItem[1] == version[1] && versionItem[2] > version[2])
                                || (versionItem[0] == version[0] && versionItem[1] == version[1] && versionItem[2] == version[2] && versionItem[3] >= version[3]))))
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// NotAvailable is returned for a null parameter list, no helper, or a helper other than
        /// the two tuning helpers.
        /// </summary>
        public AutotuningFirmwareInterface CheckAutotuningFirmwareInterface(IDriveTree drvTree, List<ParaData> _parameters)
        {
            AutotuningFirmwareInterface ret = AutotuningFirmwareInterface.NotAvailable;
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return (TcDriveHelper as AX5000TcHelper).CheckAutotuningFirmwareInterface(drvTree, _parameters);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return (TcDriveHelper as AX8000TcHelper).CheckAutotuningFirmwareInterface(drvTree, _parameters);
                }
            }
            return ret;
        }

        public async Task<VerifyResult> CheckAutotuningDynamicContainer(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Starts valid, so an empty or null parameter list passes both checks.
            VerifyResult ret = new VerifyResult() { IsValid = true };
            if (_parameters?.Count > 0)
            {
                uint uRequiredDynamicContainerSize = await GetAutotuningRequiredDynamicContainerSize(drvTree, _parameters);
                //Check drive
                if (ret.IsValid)
                {
                    // AX5000TcHelper accepts at most a 256-byte container and AX8000TcHelper at
                    // most 512; another helper type skips this limit.
                    if (TcDriveHelper is AX5000TcHelper && uRequiredDynamicContainerSize > 256)
                    {
                        ret.IsValid = false;
                        ret.ErrMessage = string.Format("Dynamic container with min. size of {0} bytes is required, but not supported by AX5000. Please reduce the cycle time.", uRequiredDynamicContainerSize);
                    }
                    else if (TcDriveHelper is AX8000TcHelper && uRequiredDynamicContainerSize > 512)
                    {
                        ret.IsValid = false;
                        ret.ErrMessage = string.Format("Dynamic container with min. size of {0} bytes is required, but not supported by AX8000. Please reduce the cycle time.", uRequiredDynamicContainerSize);
                    }
                }
                //Check dynamic container
                if (ret.IsValid)
                {
                    // Only runs when the size limit passed; GetAutotuningDynamicContainers
                    // computes the required size again, which uploads the cycle-time parameter
                    // again.
                    IEnumerable<uint> dynamicContainerIDs = await GetAutotuningDynamicContainers(drvTree, _parameters);
                    // The list returned is never null, so this test is true exactly when no
                    // container of the required size with a known id exists.
                    if (dynamicContainerIDs?.Count() <= 0)
                    {
                        ret.IsValid = false;
                        ret.ErrMessage = string.Format("Dynamic container with min. size of {0} bytes is not found on target system, but its required.", uRequiredDynamicContainerSize);
                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Starts valid, so only AX8000TcHelper can report a filter-slot problem; every other case
        /// passes.
        /// </summary>
        public async Task<VerifyResult> CheckAutotuningFilterSlots(IDriveTree drvTree, List<ParaData> _parameters)
        {
            VerifyResult ret = new VerifyResult() { IsValid = true };
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX8000TcHelper)
                {
                    ret = await (TcDriveHelper as AX8000TcHelper).CheckAutotuningFilterSlots(drvTree, _parameters);
                }
            }
            return ret;
        }

        public async Task<VerifyResult> CheckAutotuningObserverMode(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Unlike the other checks this one starts invalid, so a null parameter list, no
            // helper, or another helper type reports failure.
            VerifyResult ret = new VerifyResult() { IsValid = false };
            if (_parameters != null && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    ret = await (TcDriveHelper as AX5000TcHelper).CheckAutotuningObserverMode(drvTree, _parameters);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    ret = await (TcDriveHelper as AX8000TcHelper).CheckAutotuningObserverMode(drvTree, _parameters);
                }
            }
            return ret;
        }

        /// <summary>
        /// Opens its own connection to the TcCom server port of the given net id, delegates, and
        /// always disconnects in finally if connected. Failures are reported and give an empty
        /// list.
        /// </summary>
        public async Task<IEnumerable<uint>> GetCategoryMembers(AmsNetId netId, uint categoryId)
        {
            IEnumerable<uint> retIds = new List<uint>();
            // The connection is created per call, so this overload does not touch any shared
            // connection.
            TcDM2Ads tcDM2Ads = new TcDM2Ads();
            try
            {
                await tcDM2Ads.Connect(new AmsAddress(netId, TcComServerPort));
                retIds = await GetCategoryMembers(tcDM2Ads, categoryId);
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
            finally
            {
                if (tcDM2Ads?.IsConnected == true)
                {
                    await tcDM2Ads.Disconnect();
                }
            }
            return retIds;
        }
        /// <summary>
        /// Returns an empty list when the connection is null or not connected; the caller keeps
        /// ownership of the connection and it is not closed here.
        /// </summary>
        public async Task<IEnumerable<uint>> GetCategoryMembers(TcDM2Ads adsConn, uint categoryId)
        {
            List<uint> retIds = new List<uint>();

            if (adsConn?.IsConnected == true)
            {
                try
                {
                    // The category id is sent as its four bytes in machine byte order as the write
                    // data for both reads.
                    byte[] wBuffer = BitConverter.GetBytes(categoryId);

                    // The first read returns the number of ids in the category as a four-byte
                    // value.
                    byte[] rBuffer = await adsConn.ReadWrite(IdxGrp_Categories, (uint)IdxOff_NumCatIds, sizeof(uint), wBuffer);
                    if (rBuffer != null && rBuffer.Length > 0)
                    {
                        var numIds = BitConverter.ToUInt32(rBuffer, 0);
                        // A count of zero ends here with an empty list, without a second read.
                        if (numIds > 0)
                        {
                            // The second read asks for count × 4 bytes, so a count of 3 requests
                            // 12 bytes holding three ids.
                            rBuffer = await adsConn.ReadWrite(IdxGrp_Categories, (uint)IdxOff_CatIdList, ((int)numIds * sizeof(uint)), wBuffer);

                            if (rBuffer != null && rBuffer.Length > 0)
                            {
                                // Each id is taken from offset i × 4. If the buffer is shorter
                                // than the count implies, the conversion throws, the error is
                                // reported, and the ids read so far are returned.
                                for (int i = 0; i < numIds; i++)
                                {
                                    uint uid = BitConverter.ToUInt32(rBuffer, i * sizeof(int));
                                    retIds.Add(uid);
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteReport(ex);
                }
            }
            return retIds;
        }
    }
}
