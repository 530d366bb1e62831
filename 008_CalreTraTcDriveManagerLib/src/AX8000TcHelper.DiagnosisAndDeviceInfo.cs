/*
 * Reads, resets and derives diagnostic and identity data for a multi-channel servo drive over CoE,
 * working on the offline parameter list that TcLogic supplies and uploading or downloading single
 * entries as needed. A whole drive (TcDMDrive) and one of its inverter channels
 * (DMInverterChannelType) take different paths: drive-level work keys on power-supply,
 * axis-module, braking-module or chopper roles, while channel-level work builds per-channel object
 * indices from the channel number. Results land in shared objects such as TcLogic.DiagManager, the
 * startup list, a block's motor calculation data or the root drive's flags. Most methods catch
 * exceptions and return null, false or nothing instead of throwing.
 */
namespace CalreTra.TcDriveManagerLib
{

    using System;
    using TwinCAT.Ads;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Privalix.TcDriveCommon.Unit;
    using CalreTra.TcBaseData;
    using CalreTra.TcDriveBase;

    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        #region ITcDriveHelper members

        /// <summary>
        /// Returns the module types listed for slot nSlotNr, or null when the slot table is
        /// missing, the slot number is out of range, or any step throws. A module ident is kept
        /// only if its type is known and, when onlyScannable is set, IsModuleFeedbackScannable
        /// accepts it.
        /// </summary>
        private List<ModuleType> GetModuleTypesInSlot(int nSlotNr, bool onlyScannable = false)
        {
            // Any failure, including a negative nSlotNr that fails the array index, ends in the
            // catch below, which reports it and falls through to return null.
            try
            {
                DeviceTypeSlots deviceTypeSlots = TcLogic.ParaManager?.EtherCatDevice?.Slots;
                // The length check only guards the upper bound; nSlotNr equal to or above
                // Slot.Length skips the scan and returns null rather than an empty list.
                if (deviceTypeSlots != null && deviceTypeSlots.Slot != null && deviceTypeSlots.Slot.Length > nSlotNr)
                {
                    List<ModuleType> AvailModules = new List<ModuleType>();
                    // ModuleItems is cast to object[] so both ident entries and class entries can
                    // be handled in one loop.
                    foreach (object obj in (object[])deviceTypeSlots.Slot[nSlotNr].ModuleItems)
                    {
                        if (obj is SlotTypeModuleIdent)
                        {
                            SlotTypeModuleIdent ident = (SlotTypeModuleIdent)obj;
                            // The ident value is stored as text and parsed to a number before it
                            // can be looked up in the module type table.
                            uint uiIdent = Extra.ParseHexDecStringToUint(ident.Value);
                            ModuleType modType = TcLogic.ParaManager.LookupModuleType(uiIdent);
                            if (modType != null)
                            {
                                if (onlyScannable)
                                {
                                    if (this.IsModuleFeedbackScannable(modType, uiIdent))
                                        AvailModules.Add(modType);
                                }
                                else
                                    AvailModules.Add(modType);
                            }
                        }
                        else if (obj is SlotTypeModuleClass)
                        {
                            // A class entry stops the whole scan: the exception is caught below,
                            // so the caller gets null even if idents earlier in the slot were
                            // valid.
                            throw new NotImplementedException("SlotTypeModuleClass");
                        }
                    }
                    // An empty list here means the slot exists but none of its idents resolved to
                    // a known (or scannable) module type.
                    return AvailModules;
                }
            }
            catch (Exception ex)
            {
                // Failures are reported as information, not as errors.
                this.WriteReport(ex.ToString(), ReportType.Information, null, false);
            }

            return null;
        }

        #endregion

        #region StatusGrid & DiagManager

        /// <summary>
        /// Rebuilds the diagnostic manager's counters and times from the device and then lets the
        /// base class fill in the shared CoE diagnostics; errors are reported, never thrown.
        /// </summary>
        public async Task UpdateDiagManager(IDriveTree drvTree)
        {
            try
            {
                DiagManager diagManager = TcLogic.DiagManager;
                // Without a diagnostic manager or its message collection there is nothing to fill,
                // so the method returns before clearing anything.
                if (diagManager == null || diagManager.DiagMessageColBase == null)
                    return;

                diagManager.Clear();
                // The same offline list is passed to every read below so each helper finds its
                // entry by index in one place.
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                // Axis modules read fixed indices for device time and for two channels; the
                // channel indices are 1024 apart, the same 0x400 step used for per-channel objects
                // elsewhere in this file.
                if (TcLogic.RootTcDMDrive.IsAxisModule)
                {
                    diagManager.DiagMessageColBase.DeviceOperatingTime = await CoEGetTimeSpan(_parameters, 11295, 1);
                    // Keys 0 and 1 are the channel numbers whose power stage times and error
                    // counters are stored.
                    diagManager.ChannelPowerStageTime.Add(0, await CoEGetTimeSpan(_parameters, 12319, 1));
                    diagManager.ChannelPowerStageTime.Add(1, await CoEGetTimeSpan(_parameters, 13343, 1));
                    diagManager.DeviceErrorCounter = await GetErrorCounter(_parameters, 11294);
                    diagManager.ChannelErrorCounter.Add(0, await GetErrorCounter(_parameters, 12318));
                    diagManager.ChannelErrorCounter.Add(1, await GetErrorCounter(_parameters, 13342));
                }
                else
                {
                    // Other devices resolve the operating time's index and subindex by property
                    // name, so they depend on the device description rather than fixed numbers.
                    var operatingTimeIndex = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, "DeviceOperatingTime", default(int));
                    diagManager.DiagMessageColBase.DeviceOperatingTime = await CoEGetTimeSpan(_parameters, operatingTimeIndex.Item1, operatingTimeIndex.Item2);
                }

                // The base call runs last so it works on the manager after the device-specific
                // values are set.
                await base.CoEUpdateDiagManager(_parameters, diagManager);
            }
            catch (Exception ex)
            {
                TcLogic.Reporter.OutputError("UpdateDiagManager:" + ex.ToString(), null);
            }
        }

        /// <summary>
        /// Uploads an error counter record and turns it into named counts; returns null when the
        /// record is absent, the upload fails or the count is out of range.
        /// </summary>
        private async Task<List<DMErrorCounter>> GetErrorCounter(List<ParaData> _parameters, int nIndex)
        {
            // Every entry is cast to CoEData in the predicate, so the list is expected to hold
            // only CoEData; any other type would throw.
            CoEData coeDataCounter = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex);

            if (coeDataCounter != null)
            {
                long nErr = await TcLogic.UploadParameter(coeDataCounter);
                if (nErr == (long)AdsErrorCode.NoError)
                {
                    // Item 0 holds how many counter items follow, read from the value just
                    // uploaded.
                    int counterCnt = Convert.ToInt32(((CoEDataItem)coeDataCounter.Items[0]).ActValue);
                    // The count must be smaller than Items.Count so items 1..count exist; with 5
                    // items a count of 3 reads items 1, 2 and 3, while a count of 5 returns null.
                    if (counterCnt < coeDataCounter.Items.Count)
                    {
                        List<DMErrorCounter> errorcounters = new List<DMErrorCounter>();
                        for (int i = 1; i <= counterCnt; i++)
                        {
                            CoEDataItem coeDataItemCounter = (CoEDataItem)coeDataCounter.Items[i];
                            // Each counter's name is taken in the current UI culture and its value
                            // converted to int.
                            DMErrorCounter errorcounter = new DMErrorCounter
                            {
                                ErrorName = coeDataItemCounter.GetCultureName(TcLogic.CurrentCulture.LCID),
                                ErrorCount = Convert.ToInt32(coeDataItemCounter.ActValue)
                            };
                            errorcounters.Add(errorcounter);
                        }
                        return errorcounters;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes the diagnostic manager and returns its messages filtered for one channel;
        /// drives that are not inverter channels, and failures, give null.
        /// </summary>
        public async Task<List<DMDiagMessageType>> RefreshLatestDeviceErrs(IDriveTree drvTree, int? ChannelId)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    List<DMDiagMessageType> latestDMDiagMegs = new List<DMDiagMessageType>();
                    // The full update runs first so the sorted messages below reflect the device's
                    // current state.
                    await UpdateDiagManager(drvTree);

                    if (TcLogic.DiagManager != null)
                    {
                        // Sorting follows the manager's own newest-on-top setting.
                        List<DMDiagMessageType> diagMessages = TcLogic.SortDMDiagMessages(TcLogic.DiagManager.DiagMessageColBase,
                            TcLogic.DiagManager.IsLatestMessageOnTop, false);

                        if (diagMessages != null && diagMessages.Count > 0)
                        {
                            foreach (DMDiagMessageType diagMessageType in diagMessages)
                            {
                                // Each message is kept only if it passes the current-channel
                                // filter for this tree node and ChannelId.
                                if (TcLogic.CheckAgainstIsShowOnlyCurrentChannelDiag(diagMessageType, true, drvTree, ChannelId))
                                    latestDMDiagMegs.Add(diagMessageType);
                            }
                        }

                        // An empty list is returned when the manager has no messages or none pass
                        // the filter, which differs from the null of the failure paths.
                        return latestDMDiagMegs;
                    }
                }
            }
            catch (Exception ex)
            {
                TcLogic.Reporter.OutputError("UpdateDiagManager:" + ex.ToString(), null);
            }
            return null;
        }

        /// <summary>
        /// Clears device errors: a power supply gets a reset value written to a CoE entry, an
        /// inverter channel gets its linked NC axis reset; other nodes are ignored.
        /// </summary>
        public async Task ResetDeviceError(IDriveTree drvTree, int? ChannelId)
        {
            try
            {
                if (drvTree is TcDMDrive)
                {
                    if (((TcDMDrive)drvTree).IsPowerSupply)
                    {
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        // The default index and subindex apply to every protocol except MDP-zero,
                        // which switches to its own pair below.
                        int nIndex = 32771;
                        int subIndex = 0;

                        if (TcLogic.ProtocalType == EcProtocolType.CoE_MDPZero)
                        {
                            nIndex = 11307;
                            subIndex = 1;
                        }

                        CoEDataItem coeDataItem = this.LookupCoEDataItem(_parameters, nIndex, subIndex);
                        if (coeDataItem != null)
                        {
                            // The value is only downloaded if the set value accepted "1";
                            // otherwise nothing is sent to the device.
                            if (coeDataItem.SetDisplayValue(WhichValue.SetValue, "1", TcLogic.CurrentCulture))
                            {
                                await TcLogic.DownloadParameter(coeDataItem, null, false, false);
                            }
                        }
                    }
                }
                else if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    // The linked axis is found from the channel's I/O path and channel number.
                    LinkedNcCncMcItem linkedNc = TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId);
                    if (linkedNc != null)
                    {
                        TcSmTreeItem axisNode = linkedNc.SmTreeItem;
                        // Only NC axes are reset; linked CNC or other axis types are left alone.
                        if (axisNode != null && linkedNc.NcCncMcAxisType == NcCncMcAxisType.NC)
                        {
                            int axisItemId = axisNode.GetTreeItem().ItemId;
                            // The reset goes through the NC's ADS client using the axis tree
                            // item's id.
                            await NcAds.ResetNcAxis(TcLogic.NcCncMcConfig.NcTcAdsClient, axisItemId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TcLogic.Reporter.OutputError("UpdateDiagManager:" + ex.ToString(), null);
            }
        }

        #endregion StatusGrid & DiagManager

        #region WatchLog

        /// <summary>
        /// Builds the default watch log list for a node: identity and role-specific values for a
        /// whole drive, fixed motion values for a channel, and null for anything else.
        /// </summary>
        internal static TcDMDriveWatchLog NewWatchLog(IDriveTree drvTree, EcProtocolType protocalType)
        {
            if (drvTree is TcDMDrive)
            {
                TcDMDrive dmDrive0 = (TcDMDrive)drvTree;
                // A null channel marks this log as belonging to the whole drive rather than one
                // channel.
                TcDMDriveWatchLog result0 = new TcDMDriveWatchLog(null);

                // Each entry is looked up by property name for the current protocol; a name that
                // does not resolve returns null and its watch item is simply left out.
                Tuple<int, int> indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "ProductCode", default(int));
                if (indexSubIndex != null)
                    result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Type", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });

                indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "SerialNr", default(int));
                if (indexSubIndex != null)
                    result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Serial Nr", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });

                indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "BIC", default(int));
                if (indexSubIndex != null)
                    result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "BIC", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });

                indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "FirmwareVersion", default(int));
                if (indexSubIndex != null)
                    result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Firmware version", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });

                // The role checks are independent, so a drive that is both a power supply and a
                // braking module gets both extra items.
                if (dmDrive0.IsPowerSupply)
                {
                    indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "PowerSupply_DcLinkVoltage_Online", default(int));
                    if (indexSubIndex != null)
                        result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "DC link voltage", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });
                }

                if (dmDrive0.IsBrakingModule)
                {
                    indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "InternalBrakeResistor_Power_Online", default(int));
                    if (indexSubIndex != null)
                        result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Int. brake resistor power", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });
                }

                if (dmDrive0.IsChopper)
                {
                    indexSubIndex = GetIndexSubIndex(drvTree, protocalType, "ExternalBrakeResistor_Power_Online", default(int));
                    if (indexSubIndex != null)
                        result0.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Ext. brake resistor power", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = indexSubIndex.Item1, SubIndex = indexSubIndex.Item2 } });
                }

                return result0;
            }
            else if (drvTree is DMInverterChannelType)
            {
                int nChannelID = ((DMInverterChannelType)drvTree).ChnId;
                // The channel log is tied to the channel number, which also offsets every index
                // below.
                TcDMDriveWatchLog result1 = new TcDMDriveWatchLog(nChannelID);

                // Manufacturer objects step by 0x400 per channel: channel 0 uses 0x32C0 subindex
                // 1, channel 1 uses 0x36C0.
                int index = 0x32C0 + 0x400 * nChannelID;
                int subIndex = 1;
                result1.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Motor type", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = index, SubIndex = subIndex } });

                index = 0x32C1 + 0x400 * nChannelID;
                subIndex = 6;
                result1.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Motor temperature", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = index, SubIndex = subIndex } });

                // Profile objects step by 0x800 per channel: channel 1 reads the velocity command
                // at 0x68FF; these items set no SubIndex, so it keeps its default.
                index = 0x60FF + 0x800 * nChannelID;
                result1.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Velocity command", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = index } });

                index = 0x606C + 0x800 * nChannelID;
                result1.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Actual velocity", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = index } });

                index = 0x6064 + 0x800 * nChannelID;
                result1.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Actual position", WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = index } });

                return result1;
            }
            else return null;
        }

        #endregion WatchLog

        /// <summary>
        /// Creates the unit converter for a channel from its position resolution and gear ratio
        /// entries plus the NC axis definition; returns null for anything but a channel or without
        /// parameters.
        /// </summary>
        public async Task<IDMDrvUIConverter> GetDrvUIConverter(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, bool showDynamicsInNcUnit)
        {
            if (drvTree != null && _parameters != null && drvTree is DMInverterChannelType)
            {
                int nChannelID = ((DMInverterChannelType)drvTree).ChnId;
                // The three entries are found by property name and cast to CoEDataItem; a null
                // result stays null and is passed on as is.
                CoEDataItem coeDataItem_posRes_Num = (CoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_DrvPosResoFb1_Num", default(int));
                CoEDataItem coeDataItem_gearRatioFb1_Rm = (CoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_DrvGearRatioFb1_Rm", default(int));
                CoEDataItem coeDataItem_gearRatioFb1_Rg = (CoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_DrvGearRatioFb1_Rg", default(int));

                // All three are uploaded in one call for this channel so the converter starts from
                // the device's current values.
                await TcLogic.UploadParameters(new List<ParaData> { coeDataItem_posRes_Num, coeDataItem_gearRatioFb1_Rm, coeDataItem_gearRatioFb1_Rg }, nChannelID);

                // Only the axis definition wrapper (Item1) of the result is used.
                NcAxisDefWrapper ncAxisDefWrapper = TcLogic.UpdateNcAxisDefWrapperConfig(
                    drvTree, nBlock, null, false).Item1;
                return new AX8000DrvUIConverter(TcLogic.CurrentCulture, coeDataItem_posRes_Num, coeDataItem_gearRatioFb1_Rm, coeDataItem_gearRatioFb1_Rg, ncAxisDefWrapper)
                {
                    ShowVeloAndAccelInNcUnit = showDynamicsInNcUnit
                };
            }

            return null;
        }

        /// <summary>
        /// Voltage compensation counts as available exactly when its CoE entry exists in the
        /// offline list; nothing is read from the device.
        /// </summary>
        public bool IsVoltageCompensationAvailible(IDriveTree drvTree)
        {
            try
            {
                if (drvTree != null && drvTree is DMInverterChannelType)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // Channel 0 checks 0x3243 subindex 14, channel 1 checks 0x3643.
                    int nIndex = 0x3243 + 0x400 * ((DMInverterChannelType)drvTree).ChnId;
                    int nSubIndex = 14;
                    var coeDataItem = this.LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    return (coeDataItem != null);
                }
            }
            catch { }

            // Exceptions are swallowed, so any failure also reports unavailable.
            return false;
        }

        /// <summary>
        /// Computes the motor cable voltage compensation value and writes it to the startup list
        /// and the block's calculation data; returns false whenever a precondition fails or an
        /// exception occurs.
        /// </summary>
        internal bool SetVoltageCompensationForMotorCable(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock,
            Startuplist startuplist, List<ParaData> _parameters, CalreTra.TcDriveBase.MainSupplyType mainSupplyType, MDDouble umains, double? motorCableLength_m)
        {
            try
            {
                // A missing or non-positive cable length, or a motor without database type, skips
                // the calculation.
                if (workBlock != null && workBlock.Motor != null && motorCableLength_m.HasValue && (motorCableLength_m > double.Epsilon) && workBlock.Motor.DatabaseType != null)
                {
                    DSMotorType motorType = workBlock.Motor.DatabaseType;
                    // The drive logic decides from the root drive, motor, mains type and voltage
                    // whether compensation should be applied; any other verdict returns false.
                    if (DriveLogic.GetVoltageCompensationForMotorCableRequirement(drvChannel.GetRootDMDrive(), motorType, mainSupplyType, umains) == DriveLogic.VCmpd4MotorCableReq.ShouldDo)
                    {
                        int nIndex = 0x3243 + 0x400 * drvChannel.ChnId;
                        int nSubIndex = 14;
                        CoEDataItem coeDataItemVoltageCompensationForMotorCable = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                        // A read-only entry cannot take the new value, so it is skipped.
                        if (coeDataItemVoltageCompensationForMotorCable != null && !coeDataItemVoltageCompensationForMotorCable.IsReadOnly)
                        {
                            MDDouble pwmFreq = GetChannelConfiguredPWMFrequency(drvChannel, _parameters);
                            
                            // The calculation needs the channel's configured PWM frequency in SI
                            // units.
                            if (pwmFreq != null && pwmFreq.ValueInSI >= 0.0)
                            {
                                // The length is capped at the drive logic maximum before it enters
                                // the formula.
                                double motorCableLength_m_tmp = Math.Min(motorCableLength_m.Value, DriveLogic.MaxMotorCableLength4Vcmpd_m);
                                // Phase-to-phase capacitance falls with length by a power law: at
                                // 1 m it is 35.018e-9.
                                double C_phase_to_phase = 35.018e-9 * Math.Pow(motorCableLength_m_tmp, -0.967);
                                double dThreshold_to_be_optimized = umains.ValueInSI;
                                double dPWMFrequence = pwmFreq.ValueInSI;
                                // The value is mains voltage times PWM frequency divided by 4/3 of
                                // the capacitance: at 1 m, 400 V and 8000 Hz that gives 3.2e6 /
                                // 46.69e-9, about 6.85e13.
                                double newValue = (motorCableLength_m_tmp <= 0.0) ? 0.0 : dThreshold_to_be_optimized * dPWMFrequence / (C_phase_to_phase *2 / 3 * 2);

                                // Calculation data is created on demand so the value has a place
                                // to be stored.
                                if (workBlock.Motor.Calc == null)
                                    workBlock.Motor.Calc = new DMCalc { CoE = new DMCalcCoE() };

                                // The number is formatted in the current culture, matching how the
                                // display value is parsed, and the helper's result becomes the
                                // return value.
                                return SetValueInStartuplistAndDMCalcCoE(workBlock.Motor.Calc?.CoE, startuplist,
                                    _parameters, nIndex, nSubIndex, newValue.ToString(TcLogic.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Restores the compensation entry to its default for motors whose vendor name and order
        /// code prefix match the check below, removing it from the startup list and the block's
        /// calculation data.
        /// </summary>
        internal bool ResetVoltageCompensationForMotorCable(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock,
            Startuplist startuplist, List<ParaData> _parameters)
        {
            try
            {
                if (workBlock != null && workBlock.Motor != null
                    && workBlock.Motor.DatabaseType != null)
                {
                    DSMotorType motorType = workBlock.Motor.DatabaseType;
                    int nAdjusted = 0;
                    int nIndex = 0x3243 + 0x400 * drvChannel.ChnId;
                    int nSubIndex = 14;
                    // The vendor name is compared ignoring case and the order code must start with
                    // the given prefix; other motors are left untouched and false is returned.
                    if (string.Compare(motorType.VendorName, "Privalix", true) == 0 && motorType.OrderCode.StartsWith("AM8", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CoEDataItem coeDataItemVoltageCompensationForMotorCable = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                        if (coeDataItemVoltageCompensationForMotorCable != null && !coeDataItemVoltageCompensationForMotorCable.IsReadOnly)
                        {
                            // The default value is copied into the set value as raw bytes, so no
                            // culture or unit conversion is involved.
                            byte[] valueBytes = coeDataItemVoltageCompensationForMotorCable.GetBinaryArrFromValue(WhichValue.DefaultValue);
                            if (valueBytes != null)
                            {
                                coeDataItemVoltageCompensationForMotorCable.SetValueFromBinaryArr(WhichValue.SetValue, valueBytes);

                                // Remove from startuplist if contains
                                if (startuplist.RemoveCoEInitCmd(coeDataItemVoltageCompensationForMotorCable) != null)
                                    nAdjusted++;
                            }

                            // Remove from DMCalc
                            if (workBlock?.Motor?.Calc?.CoE?.InitCmds != null)
                            {
                                // Init commands store index and subindex as text, so both are
                                // parsed to int before being compared with the computed pair.
                                var existInitCmd = workBlock.Motor.Calc.CoE.InitCmds.FirstOrDefault(c =>
                                                    !string.IsNullOrEmpty(c.Index)
                                                    && (Extra.ParseHexDecStringToInt(c.Index) == nIndex)
                                                    && !string.IsNullOrEmpty(c.SubIndex)
                                                    && (Extra.ParseHexDecStringToInt(c.SubIndex) == nSubIndex));
                                if (existInitCmd != null)
                                    workBlock.Motor.Calc.CoE.InitCmds.Remove(existInitCmd);
                            }

                            // Only a removal from the startup list makes the result true;
                            // restoring the value or removing the calculation entry alone returns
                            // false.
                            if (nAdjusted > 0)
                                return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// For axis modules, reads whether the device reports an operating frequency limitation
        /// before running the base device info update, which always runs.
        /// </summary>
        public override async Task<bool> UpdateDeviceInfoWithPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree is TcDMDrive || drvTree is DMInverterTypeDevice)
            {
                if (_parameters != null && _parameters.Count > 0)
                {
                    // A channel-level device is mapped to its root drive so the flags below are
                    // set on the drive.
                    TcDMDrive dmDrive = drvTree.GetRootDMDrive();
                    if (dmDrive.IsAxisModule)
                    {
                        CoEDataItem coeDataItem = await GetDualUseParameter(_parameters);
                        if (coeDataItem != null)
                        {
                            // The flag is set as soon as the entry is found, even if the upload
                            // then fails.
                            dmDrive.HasDualUseInfo = true;
                            long nErr1 = await TcLogic.UploadParameter(coeDataItem);

                            if (nErr1 == (long)AdsErrorCode.NoError)
                            {
                                double? value = coeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (value.HasValue)
                                {
                                    // A value of 0 means the limitation applies; any other value
                                    // clears it.
                                    dmDrive.OperatingFrequencyLimitation = ((int)value.Value == 0);
                                }
                            }
                        }
                    }
                }
            }

            return await base.UpdateDeviceInfoWithPara(drvTree, _parameters);
        }

        /// <summary>
        /// Collects name and value pairs of extra device information for display; returns null when
        /// there are no parameters or an exception occurs.
        /// </summary>
        internal async Task<List<Tuple<string, string>>> UpdateExtraDeviceInfos(IDriveTree drvTree, List<ParaData> _parameters)
        {
            try
            {
                // The root drive may be null here; that only skips the module identification
                // section.
                var dMDrive = drvTree?.GetRootDMDrive();

                if (_parameters != null && _parameters.Count > 0)
                {
                    List<Tuple<string, string>> listExtraInfos = new List<Tuple<string, string>>();

                    #region Adapter ID

                    // An entry that is missing or fails to upload is left out of the list without
                    // notice.
                    CoEDataItem coeData = this.LookupCoEDataItem(_parameters, 0x100B, 0);
                    if (coeData != null)
                    {
                        long nErr = await TcLogic.UploadParameter(coeData);

                        if (nErr == (long)AdsErrorCode.NoError)
                        {
                            // Values are formatted with LCID 1033 (English, US), while the labels
                            // use the current culture.
                            string paraValue = coeData.GetDisplayValue(WhichValue.ActValue, 1033);
                            listExtraInfos.Add(new Tuple<string, string>(coeData.GetDisplayPath(TcLogic.CurrentCulture), paraValue));
                        }
                    }

                    #endregion

                    #region Module Identification

                    // Module identification is only listed for axis modules.
                    if (dMDrive != null && dMDrive.IsAxisModule)
                    {
                        // The whole record is uploaded so each of its items can be listed.
                        coeData = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == 0x10E2);
                        if (coeData != null)
                        {
                            long nErr = await TcLogic.UploadParameter(coeData);

                            if (nErr == (long)AdsErrorCode.NoError)
                            {
                                if (coeData.Items?.Count > 0)
                                {
                                    for (int i = 0; i < coeData.Items.Count; i++)
                                    {
                                        // Item 0 of the record is skipped; the rest are listed one
                                        // pair per item.
                                        if (i == 0)
                                            continue;
                                        var coeDataItem = (CoEDataItem)coeData.Items[i];
                                        string paraValue = coeDataItem.GetDisplayValue(WhichValue.ActValue, 1033);
                                        listExtraInfos.Add(new Tuple<string, string>(coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), paraValue));
                                    }
                                }
                            }
                        }

                        // A single entry of the same index used by the dual-use lookup, subindex
                        // 9, is listed here.
                        coeData = this.LookupCoEDataItem(_parameters, 0x2C1F, 9);
                        if (coeData != null)
                        {
                            long nErr = await TcLogic.UploadParameter(coeData);

                            if (nErr == (long)AdsErrorCode.NoError)
                            {
                                string paraValue = coeData.GetDisplayValue(WhichValue.ActValue, 1033);
                                listExtraInfos.Add(new Tuple<string, string>(coeData.GetDisplayPath(TcLogic.CurrentCulture), paraValue));
                            }
                        }

                        // Another record, listed in the same way as the one above, skipping item
                        // 0.
                        coeData = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == 0xF9C0);
                        if (coeData != null)
                        {
                            long nErr = await TcLogic.UploadParameter(coeData);

                            if (nErr == (long)AdsErrorCode.NoError)
                            {
                                if (coeData.Items?.Count > 0)
                                {
                                    for (int i = 0; i < coeData.Items.Count; i++)
                                    {
                                        if (i == 0)
                                            continue;
                                        var coeDataItem = (CoEDataItem)coeData.Items[i];
                                        string paraValue = coeDataItem.GetDisplayValue(WhichValue.ActValue, 1033);
                                        listExtraInfos.Add(new Tuple<string, string>(coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), paraValue));
                                    }
                                }
                            }
                        }
                    }

                    #endregion

                    // The list can be empty if nothing could be read, which differs from the null
                    // of the failure paths.
                    return listExtraInfos;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Finds the dual-use entry, first in the offline list and then by reading its index
        /// online; returns null if neither works.
        /// </summary>
        private async Task<CoEDataItem> GetDualUseParameter(List<ParaData> _parameters)
        {
            CoEDataItem coeDataItem = null;
            try
            {
                var nIndex = 0x2C1F;
                var nSubIndex = 7;

                // A null parameter list goes straight to the online read.
                if (_parameters != null)
                    coeDataItem = this.LookupCoEDataItem(_parameters, nIndex, nSubIndex);

                if (coeDataItem == null)
                {
                    // Dual Use DualUseInfo readonly parameter, could not find in ParaData
                    var coeData = (CoEData)await TcLogic.GetOnlineParameter(nIndex, null, true);

                    if (coeData != null && coeData.Items != null)
                    {
                        // The online record is searched by subindex value.
                        coeDataItem = (CoEDataItem)coeData.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.Value == nSubIndex);
                        // An item without a value type but with 32 bits is typed as uint so its
                        // value can later be converted to a number.
                        if (coeDataItem != null && coeDataItem.ValueType == null && coeDataItem.BitSize == 32)
                        {
                            coeDataItem.ValueType = typeof(uint);
                        }
                    }
                }
            }
            catch
            {
            }

            return coeDataItem;
        }

        /// <summary>
        /// Reads a power supply's online mains type and voltage; other nodes, or entries that
        /// cannot be read, give NONE and null.
        /// </summary>
        public async Task<Tuple<CalreTra.TcDriveBase.MainSupplyType, double?>> GetInfeedOnlineMainsTypeAndVoltage(IDriveTree drvTree)
        {
            CalreTra.TcDriveBase.MainSupplyType onlineMainsType = CalreTra.TcDriveBase.MainSupplyType.NONE;
            double? onlineMainsVoltage = null;

            if (drvTree is TcDMDrive)
            {
                TcDMDrive dmDrive = (TcDMDrive)drvTree;
                if (dmDrive.IsPowerSupply)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // Both entries are found by property name in the offline list and uploaded
                    // before reading their actual value.
                    CoEDataItem coeDataItem_onlineSupplyType = (CoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "PowerSupplyType_Online", default(int));
                    if (coeDataItem_onlineSupplyType != null)
                    {
                        await TcLogic.UploadParameter(coeDataItem_onlineSupplyType);
                        var value = coeDataItem_onlineSupplyType.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                        if (value.HasValue)
                        {
                            int nValue = (int)value.Value;
                            // Values 0, 1 and 2 map to three-phase AC, single-phase DC and
                            // single-phase AC; any other value leaves the type as NONE.
                            if (nValue == 0)
                                onlineMainsType = CalreTra.TcDriveBase.MainSupplyType.PHASE_3_AC;
                            else if (nValue == 1)
                                onlineMainsType = CalreTra.TcDriveBase.MainSupplyType.PHASE_1_DC;
                            else if (nValue == 2)
                                onlineMainsType = CalreTra.TcDriveBase.MainSupplyType.PHASE_1_AC;
                        }
                    }

                    CoEDataItem coeDataItem_onlineMainsVoltage = (CoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "MainVoltage_Online", default(int));
                    if (coeDataItem_onlineMainsVoltage != null)
                    {
                        await TcLogic.UploadParameter(coeDataItem_onlineMainsVoltage);
                        // The voltage stays null if the value cannot be read as a number in its
                        // unit.
                        onlineMainsVoltage = coeDataItem_onlineMainsVoltage.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                    }
                }
            }

            return new Tuple<CalreTra.TcDriveBase.MainSupplyType, double?>(onlineMainsType, onlineMainsVoltage);
        }

        /// <summary>
        /// Sets the multi power supply flag in a control word and stores it as a startup init
        /// command; it does nothing for MDP-zero, read-only or non-UInt16 entries, and swallows
        /// failures.
        /// </summary>
        public void SetMultiPowerSupplyControlWord(IDriveTree drvTree, bool isMultiPowerSupply)
        {
            try
            {
                if (TcLogic.ProtocalType != EcProtocolType.CoE_MDPZero)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    CoEDataItem coeDataItem = (CoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters,
                        "MultiPowerSupplyMode", default(int));
                    if (coeDataItem != null && !coeDataItem.IsReadOnly)
                    {
                        // The current set value is read so bits outside the flag can be kept.
                        double? value = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                        if (value.HasValue && coeDataItem.ValueType == typeof(UInt16))
                        {
                            int nValue = (int)value.Value;
                            // Which existing bits survive depends on this mask; the flag itself is
                            // always placed in bit 1.
                            UInt16 mask = ParaData.GetMask<UInt16>(1, 1);
                            int newMultiPowerSupplyControlWord = (isMultiPowerSupply == true) ? 1 : 0;
                            // With the flag on, 1 << 1 adds 2 to the masked value; with it off,
                            // bit 1 only stays set if the mask keeps it.
                            nValue = (nValue & mask) | (newMultiPowerSupplyControlWord << 1);
                            string strValue = nValue.ToString();
                            if (coeDataItem.SetDisplayValue(WhichValue.SetValue, strValue, TcLogic.CurrentCulture))
                            {
                                // Whether a CRC refresh is possible is captured before the startup
                                // list changes.
                                bool bCrcOn = TcLogic.CanRefreshCRC();
                                var returnSet = TcLogic.Startuplist.EnsureCoEInitCmd(coeDataItem as CoEDataItem, false);
                                // The startup list is saved only when an init command was created
                                // or updated, and the CRC is refreshed only after that save.
                                if (returnSet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || returnSet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    TcLogic.SaveStartuplist(false, false);
                                    if (bCrcOn)
                                    {
                                        TcLogic.RefreshCRC();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }

}
