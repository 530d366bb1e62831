/*
 * Looks up, adjusts and checks drive channel currents, decides which CoE parameters a drive tree
 * node may show, and finds EtherCAT description and cache files. The current methods build on each
 * other. GetDatabaseChannelCurrent and GetDatabaseDeviceCurrent get the PWM frequency from
 * GetChannelConfiguredPWMFrequency and a cooling option from IsFanApplied. They then query the
 * axis module's database current configs through LookupChannelCurrentInDatabase or directly. The
 * motor suitability check and the max configurable current helpers compare those database values
 * with motor data. Writes and PWM lookups go to whichever drive helper TcDriveHelper currently
 * holds, chosen by its runtime type.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using NameType = CalreTra.TcBaseData.NameType;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Tc logic functions and helpers.
    /// </summary>
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        #region ESM Helpers

        /// <summary>
        /// Returns the slave's description file path, or null. A non-empty SciFile is returned only
        /// if it exists on disk. Otherwise an error is reported, once while bReportedDescNotFound
        /// stays set. The EsiFile is tried only when SciFile is empty. It is returned only if it
        /// exists and its extension equals SciFileExtension, compared without regard to case.
        /// </summary>
        private string GetSciFileFullPath(TreeItem treeItem)
        {
            // .sci
            if (!string.IsNullOrEmpty(treeItem.EtherCAT.Slave.SciFile))
            {
                if (File.Exists(treeItem.EtherCAT.Slave.SciFile))
                {
                    return treeItem.EtherCAT.Slave.SciFile;
                }
                else
                {
                    // The shared flag keeps repeated lookups from flooding the report with the
                    // same missing-file error.
                    if (!bReportedDescNotFound)
                    {
                        WriteReport(string.Format("The Slave Configuration Information file for '{0}' can not be found.", treeItem.ItemName), ReportType.Error, null, false);
                        bReportedDescNotFound = true;
                    }
                }
            }
            // .esi
            else if (!string.IsNullOrEmpty(treeItem?.EtherCAT?.Slave?.EsiFile) && File.Exists(treeItem.EtherCAT.Slave.EsiFile)
                   && 0 == string.Compare(Path.GetExtension(treeItem.EtherCAT.Slave.EsiFile), SciFileExtension, true))
            {
                return treeItem.EtherCAT.Slave.EsiFile;
            }

            return null;
        }

        #endregion

        #region EtherCAT helpers

        /// <summary>
        /// Starts from the registry cache file name and replaces it with the device pool's path for
        /// TwinCAT 2 or 3. Any other version keeps the registry name.
        /// </summary>
        private string GetEtherCATCacheFullnameForReport(TwinCATVersion tcVersion)
        {
            string etherCATCacheFileName = TcRegistry.EtherCATCacheFileName;
            if (tcVersion == TwinCATVersion.V2x)
            {
                etherCATCacheFileName = EtherCATDevicePool.Instance.GetEtherCATCacheTc2Path();
            }
            else if (tcVersion == TwinCATVersion.V3x)
            {
                etherCATCacheFileName = EtherCATDevicePool.Instance.GetEtherCATCacheTc3Path();
            }

            return etherCATCacheFileName;
        }

        /// <summary>
        /// Check if the cache is a target cache.
        /// </summary>
        /// <param name="file">Cache file object.</param>
        /// <param name="nProdCode">Product code.</param>
        /// <param name="nRevNo">Revision number.</param>
        /// <returns>True if the cache can provide the <paramref name="nProdCode"/> and <paramref name="nRevNo"/>.</returns>
        public static bool IsTargetEtherCATCacheFile(TcBaseData.EtherCATCacheFile file, ulong nProdCode, ulong nRevNo)
        {
            if (file.Descriptions != null)
            {
                // Only devices without an Sci entry and with a typed product code are candidates.
                // The query is deferred, so Count and each FirstOrDefault below enumerate it
                // again.
                IEnumerable<EtherCATInfoDescriptionsDevice> searchDevices = from d in file.Descriptions.Devices
                                                                            where d.Sci == null
                                                                                  && d.Type != null
                                                                                  && !string.IsNullOrEmpty(d.Type.ProductCode)
                                                                                  && Extra.ParseHexDecStringToUlong(d.Type.ProductCode) == nProdCode
                                                                            select d;
                if (searchDevices != null && searchDevices.Count() > 0)
                {
                    // search device with correct product code and revision no
                    if (searchDevices.FirstOrDefault(d => !string.IsNullOrEmpty(d.Type.RevisionNo) && Extra.ParseHexDecStringToUlong(d.Type.RevisionNo) == nRevNo) != null)
                    {
                        return true;
                    }

                    // search device with correct product code and revision no with hide type
                    if (searchDevices.FirstOrDefault(d => d.HideType != null && d.HideType.FirstOrDefault(h => !string.IsNullOrEmpty(h.ProductCode) && Extra.ParseHexDecStringToInt(h.ProductCode) == (long)nProdCode
                                                                                                               && !string.IsNullOrEmpty(h.RevisionNo) && Extra.ParseHexDecStringToInt(h.RevisionNo) == (long)nRevNo) != null) != null)
                    {
                        return true;
                    }

                }
            }

            // Also reached when Descriptions is null or no device has the product code.
            return false;
        }

        #endregion

        #region ParaUIVisible helpers

        /// <summary>
        /// Checks if parameter data can be displayed to the user.
        /// </summary>
        /// <param name="para">Prameter data to check.</param>
        /// <param name="driveTree">Drive tree.</param>
        /// <param name="isShowOnlyCurrent">Show only current ESM parameter data set.</param>
        /// <param name="paraUIVisibleFilter">ParaUIVisible filter.</param>
        /// <param name="selectedModuleIdent">Selected module identification.</param>
        /// <param name="selectedSlotName">Selected slot motor name.</param>
        /// <returns>True, ESM parameter data can be displayed.</returns>
        public static bool CheckParaUIVisible(ParaData para, IDriveTree driveTree, bool isShowOnlyCurrent,
                                              DriveLogic.ParaUIVisibleFilterOption paraUIVisibleFilter, uint? selectedModuleIdent, string selectedSlotName)
        {
            // Starts visible, so a para that is not CoEData is always shown, and a drive tree type
            // not named below leaves the slot test passing.
            bool isVisible = true;
            int chnId = 0;
            if (driveTree is DMInverterChannelType)
            {
                // Only a channel node has a ChnId. For other nodes chnId stays 0 and is not used.
                chnId = ((DMInverterChannelType)driveTree).ChnId;
            }

            if (para is CoEData)
            {
                CoEData coeData = (CoEData)para;

                // Slot test. With isShowOnlyCurrent false every CoE entry passes to the filter
                // stage.
                if (isShowOnlyCurrent)
                {
                    if (coeData.SlotGroupId != null)
                    {
                        if (driveTree is DMInverterChannelType)
                        {
                            // Channel ids are zero based and slot groups are offset by one.
                            // Channel 0 shows group 1 and channel 1 shows group 2; device and
                            // drive nodes show group 0.
                            isVisible = ((chnId + 1) == coeData.SlotGroupId);
                        }
                        else if (driveTree is DMInverterTypeDevice)
                        {
                            isVisible = (0 == coeData.SlotGroupId);
                        }
                        else if (driveTree is TcDMDrive)
                        {
                            isVisible = (0 == coeData.SlotGroupId.Value);
                        }
                    }
                    else
                    {
                        // Without a slot group the entry is assigned by index. Indices up to 8191
                        // belong to the device node and 8192 and above to a channel node. The
                        // drive node keeps all of them.
                        if (driveTree is TcDMDrive)
                        {
                            isVisible = true; // axis module show always all
                        }
                        else if (driveTree is DMInverterTypeDevice)
                        {
                            isVisible = (coeData.Index <= 8191);
                        }
                        else if (driveTree is DMInverterChannelType)
                        {
                            isVisible = (coeData.Index >= 8192);
                        }
                    }
                }
                else
                {
                    isVisible = true;
                }

                // Read/write filter. WritableAndReadOnly skips this stage. OnlyReadOnly needs the
                // entry flagged read-only, and OnlyWritable needs it not flagged. Any other filter
                // value hides the entry.
                if (isVisible && (paraUIVisibleFilter != DriveLogic.ParaUIVisibleFilterOption.WritableAndReadOnly))
                {
                    isVisible = (paraUIVisibleFilter == DriveLogic.ParaUIVisibleFilterOption.OnlyReadOnly && coeData.IsReadOnly)
                                || (paraUIVisibleFilter == DriveLogic.ParaUIVisibleFilterOption.OnlyWritable && !coeData.IsReadOnly);
                    // A read-only entry is still hidden under OnlyReadOnly if any sub-item is
                    // writable.
                    if (isVisible && paraUIVisibleFilter == DriveLogic.ParaUIVisibleFilterOption.OnlyReadOnly)
                    {
                        foreach (CoEDataItem item in coeData.Items)
                        {
                            if (!item.IsReadOnly)
                            {
                                isVisible = false;
                                break;
                            }
                        }
                    }
                    else if (!isVisible && paraUIVisibleFilter == DriveLogic.ParaUIVisibleFilterOption.OnlyWritable)
                    {
                        foreach (CoEDataItem item in coeData.Items)
                        {
                            if (!item.IsReadOnly)
                            {
                                isVisible = true;
                                break;
                            }
                        }
                    }
                }

                // Selection filters apply only to entries that survived so far. With a module
                // ident given, entries without ModuleIndent are hidden, and a slot name is then
                // matched through NameType.HasName.
                if (isVisible)
                {
                    if (selectedModuleIdent.HasValue)
                    {
                        isVisible = (coeData.ModuleIndent != null) && ((coeData.ModuleIndent.Value == selectedModuleIdent));
                    }

                    if (isVisible && !string.IsNullOrEmpty(selectedSlotName))
                    {
                        isVisible = NameType.HasName(coeData.SlotName, selectedSlotName);
                    }
                }
            }

            return isVisible;
        }

        #endregion

        #region Database Logic

        /// <summary>
        /// Get configured peak current, rated current.
        /// </summary>
        /// <param name="drvTree">Drive tree</param>
        /// <param name="_parameters">Parameters</param>
        /// <param name="currentSetting">Current type</param>
        /// <param name="nWorkBlock">Block used for index calculation, 0-base</param>
        /// <returns>Current as MDDouble</returns>
        public MDDouble GetConfiguredPeakOrRatedChannelCurrent(IDriveTree drvTree, List<ParaData> _parameters, CurrentSettingType currentSetting, int nWorkBlock = 0)
        {
            // Stays null for any setting other than Ipeak or In, so those return null without a
            // lookup.
            string strId = null;

            switch (currentSetting)
            {
                case CurrentSettingType.Ipeak: strId = "ConfiguredChannelPeakCurrent"; break;
                case CurrentSettingType.In:    strId = "ConfiguredChannelRatedCurrent"; break;
            }

            if (!string.IsNullOrEmpty(strId))
            {
                // Reads the set value of the named parameter through TryGetDoubleValueInUnit. The
                // result is wrapped as a current. A missing value yields null.
                double? dVal = TryGetDoubleValueInUnit(drvTree, _parameters, WhichValue.SetValue, strId, 0);
                if (dVal.HasValue)
                {
                    return new MDDouble(dVal.Value, new Privalix.TcDriveCommon.Unit.CurrentUnit());
                }
            }

            return null;
        }

        /// <summary>
        /// Adjust rated or peak current for the giv device in database.
        /// </summary>
        /// <remarks>
        /// The current unit has to be the same as in the database. If the order code list does not hold the proper device it will not be added.
        /// </remarks>
        /// <param name="drvTree">Drive tree.</param>
        /// <param name="nWorkBlock">Work block.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage.</param>
        /// <param name="settingType">Current setting type.</param>
        /// <param name="dVal">Desired current.</param>
        /// <returns>True, current was adjusted. False otherwise.</returns>
        public bool AdjustConfiguredPeakOrRatedChannelCurrent(IDriveTree drvTree, int nWorkBlock, MainSupplyType mainSupplyType,
                                                              MDDouble umains, CurrentSettingType settingType, double dVal)
        {
            // Forwards to the current drive helper when drvTree is a channel that has more blocks
            // than nWorkBlock. A null helper, another helper type, a non-channel node, too few
            // blocks or any exception gives false.
            try
            {
                if (drvTree != null && (drvTree is DMInverterChannelType))
                {
                    DMInverterChannelType channel = drvTree as DMInverterChannelType;
                    if (channel.Block != null && channel.Block.Count > nWorkBlock)
                    {
                        if (TcDriveHelper != null)
                        {
                            // Each helper type has its own
                            // AdjustConfiguredPeakOrRatedChannelCurrent. The cast picks the one
                            // matching the helper's runtime type.
                            if (TcDriveHelper is AX5000TcHelper)
                            {
                                return (TcDriveHelper as AX5000TcHelper).AdjustConfiguredPeakOrRatedChannelCurrent(channel, nWorkBlock, mainSupplyType, umains, settingType, dVal);
                            }
                            else if (TcDriveHelper is AX8000TcHelper)
                            {
                                return (TcDriveHelper as AX8000TcHelper).AdjustConfiguredPeakOrRatedChannelCurrent(channel, nWorkBlock, mainSupplyType, umains, settingType, dVal);
                            }
                            else if (TcDriveHelper is ELNewStepperDriveHelper)
                            {
                                return (TcDriveHelper as ELNewStepperDriveHelper).AdjustConfiguredPeakOrRatedChannelCurrent(channel, nWorkBlock, mainSupplyType, umains, settingType, dVal);
                            }
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get configured PWM frequency.
        /// </summary>
        /// <param name="drvTree">Drive tree.</param>
        /// <returns>PWM frequency.</returns>
        public MDDouble GetChannelConfiguredPWMFrequency(IDriveTree drvTree)
        {
            // Only AX5000 and AX8000 helpers supply a PWM frequency. For other helpers this
            // returns null, and the database lookups then receive a null frequency.
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return (TcDriveHelper as AX5000TcHelper).GetChannelConfiguredPWMFrequency(drvTree);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return (TcDriveHelper as AX8000TcHelper).GetChannelConfiguredPWMFrequency(drvTree);
                }
            }

            return null;
        }

        /// <summary>
        /// Lookup device current from database.
        /// </summary>
        /// <param name="drvDrive">Drive.</param>
        /// <param name="settingType">Current setting type.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage.</param>
        /// <returns><see cref="MDDouble"/> current or null.</returns>
        public MDDouble GetDatabaseDeviceCurrent(TcDMDrive drvDrive, CurrentSettingType settingType, MainSupplyType mainSupplyType, MDDouble umains)
        {
            // Applies only to axis modules with a database axis module model. Any other drive
            // returns null.
            if (drvDrive.IsAxisModule && drvDrive.DataBaseModel != null && drvDrive.DataBaseModel.AxisModule != null)
            {
                MotorAddCoolingDefinition? bAddCooling = null;
                // Fan cooling adds the Item1FanCooling option to every lookup below. Without a fan
                // the option is null.
                if (IsFanApplied(drvDrive))
                {
                    bAddCooling = MotorAddCoolingDefinition.Item1FanCooling;
                }

                double dSumAllIDevice = 0;
                // Sums the per-channel database current over the model's channel count. Channels
                // missing from the inverter list are skipped, because the lifted comparison with a
                // null count is false.
                for (int i = 0; i < drvDrive.DataBaseModel.AxisModule.NrOfChannels; i++)
                {
                    DMInverterChannelType chn = (i < drvDrive.Inverter?.Channels?.Count) ? drvDrive.Inverter.Channels[i] : null;
                    if (chn != null)
                    {
                        MDDouble channelFreq = GetChannelConfiguredPWMFrequency(chn);
                        MDDouble chnCurrent  = null;

                        if (settingType == CurrentSettingType.In)
                        {
                            chnCurrent = drvDrive.DataBaseModel.AxisModule.ContCurrentConfig?.GetCurrent(mainSupplyType, umains, bAddCooling, i, channelFreq);
                        }
                        else
                        if (settingType == CurrentSettingType.Ipeak)
                        {
                            chnCurrent = drvDrive.DataBaseModel.AxisModule.PeakCurrentConfig?.GetCurrent(mainSupplyType, umains, bAddCooling, i, channelFreq);
                        }

                        // Values are added in SI, so the sum is in amperes, matching the unit used
                        // when it is returned.
                        if (chnCurrent != null)
                            dSumAllIDevice += chnCurrent.ValueInSI;
                    }
                }

                MDDouble deviceIdc = null;
                if (settingType == CurrentSettingType.In)
                {
                    // Device-wide limit, looked up with channel -1 and no PWM frequency.
                    deviceIdc = drvDrive.DataBaseModel.AxisModule.ContDeviceCurrentConfig?.GetCurrent(mainSupplyType, umains, bAddCooling, -1, null);
                }
                else
                if (settingType == CurrentSettingType.Ipeak)
                {
                    deviceIdc = drvDrive.DataBaseModel.AxisModule.PeakDeviceCurrentConfig?.GetCurrent(mainSupplyType, umains, bAddCooling, -1, null);
                }

                // The channel sum is capped by a positive device limit. Example: two channels at
                // 10 A each give 20 A; a 15 A device limit returns 15 A, while a null or zero
                // limit returns 20 A.
                if (dSumAllIDevice > double.Epsilon)
                {
                    if (deviceIdc != null && deviceIdc.ValueInSI > double.Epsilon)
                    {
                        dSumAllIDevice = Math.Min(dSumAllIDevice, deviceIdc.ValueInSI);
                    }

                    return new MDDouble(dSumAllIDevice, new Privalix.TcDriveCommon.Unit.CurrentUnit(Privalix.TcDriveCommon.Unit.CurrentUnit.CurrentUnitEnum.ampere));
                }

                // With no positive channel sum, the device limit itself is returned, which may be
                // null.
                return deviceIdc;
            }

            return null;
        }

        /// <summary>
        /// Lookup channel current from database.
        /// </summary>
        /// <param name="drvDrive">Drive. To calculate PWM frequency the drive must have all channels available. Otherwise the PWM frequency is null.</param>
        /// <param name="chn">Channel.</param>
        /// <param name="settingType">Current setting type.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage.</param>
        /// <returns><see cref="MDDouble"/> current or null.</returns>
        public MDDouble GetDatabaseChannelCurrent(TcDMDrive drvDrive, int chn, CurrentSettingType settingType, MainSupplyType mainSupplyType, MDDouble umains)
        {
            // Returns null unless the drive is an axis module whose database model has an axis
            // module.
            if (drvDrive != null && drvDrive.IsAxisModule && drvDrive.DataBaseModel != null && drvDrive.DataBaseModel.AxisModule != null)
            {
                MDDouble channelFreq = null;
                // A channel index beyond the inverter's channel list, or a missing list, leaves
                // the frequency null and the lookup still proceeds.
                if (chn < drvDrive.Inverter?.Channels?.Count)
                {
                    DMInverterChannelType chnDevice = drvDrive.Inverter?.Channels?[chn];
                    channelFreq = GetChannelConfiguredPWMFrequency(chnDevice);
                }

                MotorAddCoolingDefinition? bAddCooling = null;
                if (IsFanApplied(drvDrive))
                {
                    bAddCooling = MotorAddCoolingDefinition.Item1FanCooling;
                }

                MDDouble chnCurrent = LookupChannelCurrentInDatabase(drvDrive, chn, settingType, mainSupplyType, umains, bAddCooling, channelFreq);
                return chnCurrent;
            }

            return null;
        }

        /// <summary>
        /// Lookup Current from database.
        /// </summary>
        /// <param name="drvDrive">Drive.</param>
        /// <param name="chn">Channel.</param>
        /// <param name="settingType">Current setting type.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage.</param>
        /// <param name="motorAddCoolingDefinition">Motor additional cooling type.</param>
        /// <param name="chnFrequency">PWM frequency.</param>
        /// <param name="bConsiderMaxConfigureable">Taking care of getting MaxConfigurableContCurrentConfig.</param>
        /// <returns>Current or null.</returns>
        public static MDDouble LookupChannelCurrentInDatabase(TcDMDrive drvDrive, int chn, CurrentSettingType settingType, MainSupplyType mainSupplyType, MDDouble umains, MotorAddCoolingDefinition? motorAddCoolingDefinition, MDDouble chnFrequency, bool bConsiderMaxConfigureable = true)
        {
            // Expects drvDrive.DataBaseModel.AxisModule to be non-null, since it is dereferenced
            // without checks. The public wrappers test this before calling.
            MDDouble chnCurrent = null;
            if (settingType == CurrentSettingType.In)
            {
                // For rated current the max configurable config is preferred. ContCurrentConfig is
                // the fallback when that is skipped, absent or yields null.
                if (bConsiderMaxConfigureable)
                {
                    chnCurrent = drvDrive.DataBaseModel.AxisModule.MaxConfigurableContCurrentConfig?.GetCurrent(mainSupplyType, umains, motorAddCoolingDefinition, chn, chnFrequency);
                }

                if (chnCurrent == null)
                {
                    chnCurrent = drvDrive.DataBaseModel.AxisModule.ContCurrentConfig?.GetCurrent(mainSupplyType, umains, motorAddCoolingDefinition, chn, chnFrequency);
                }
            }
            else
            if (settingType == CurrentSettingType.Ipeak)
            {
                // Peak current has no fallback. Setting types other than In and Ipeak return null.
                chnCurrent = drvDrive.DataBaseModel.AxisModule.PeakCurrentConfig?.GetCurrent(mainSupplyType, umains, motorAddCoolingDefinition, chn, chnFrequency);
            }

            return chnCurrent;
        }

        /// <summary>
        /// Check motor rated current with drive configured rated current.
        /// </summary>
        /// <param name="dmChannel">Drive channel.</param>
        /// <param name="dmMotor">Motor.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage in volt.</param>
        /// <param name="culture">Culture.</param>
        /// <param name="message">Message for the reason.</param>
        /// <returns>True if the motor rated current is <= drive configured rated current.</returns>
        public bool CheckIfMotorCurrentSuitableForDevice(DMInverterChannelType dmChannel, DMMotorType dmMotor, MainSupplyType mainSupplyType, MDDouble umains, CultureInfo culture, ref string message)
        {
            // Uses the database rated channel current of the channel's root drive as the limit.
            // The first motor database present is picked, in the order synchronous, asynchronous,
            // BLDC, stepper. A motor with none of these stays unsuitable and message is left
            // unchanged.
            bool bMotorIsSuitable = false;
            if (dmChannel != null && dmMotor != null && dmMotor.DatabaseType != null)
            {
                MDDouble drvChnIcont = GetDatabaseChannelCurrent(IDriveTreeHelper.GetRootDMDrive(dmChannel), dmChannel.ChnId, CurrentSettingType.In, mainSupplyType, umains);

                if (dmMotor.SynchronAcMotorDatabase != null)
                {
                    bMotorIsSuitable = PrivateCheckIfMotorCurrentSuitableForDevice(dmChannel, dmMotor.DatabaseType.OrderCode, dmMotor.SynchronAcMotorDatabase, mainSupplyType, umains, drvChnIcont, culture, ref message);
                }
                else if (dmMotor.AsynchronAcMotorDatabase != null)
                {
                    bMotorIsSuitable = PrivateCheckIfMotorCurrentSuitableForDevice(dmChannel, dmMotor.DatabaseType.OrderCode, dmMotor.AsynchronAcMotorDatabase, mainSupplyType, umains, drvChnIcont, culture, ref message);
                }
                else if (dmMotor.BLDCMotorDatabase != null)
                {
                    bMotorIsSuitable = PrivateCheckIfMotorCurrentSuitableForDevice(dmChannel, dmMotor.DatabaseType.OrderCode, dmMotor.BLDCMotorDatabase, mainSupplyType, umains, drvChnIcont, culture, ref message);
                }
                else if (dmMotor.RotaryStepperMotorDatabase != null)
                {
                    bMotorIsSuitable = PrivateCheckIfMotorCurrentSuitableForDevice(dmChannel, dmMotor.DatabaseType.OrderCode, dmMotor.RotaryStepperMotorDatabase, mainSupplyType, umains, drvChnIcont, culture, ref message);
                }
            }

            return bMotorIsSuitable;
        }

        /// <summary>
        /// Check motor rated current with drive configured rated current.
        /// If the motor rated current is a bit higher the its valid, but a hint is displayed that the full current capability of the motor can not be used.
        /// </summary>
        /// <param name="dmChannel">Drive channel.</param>
        /// <param name="motorOrderCode">Motor order code.</param>
        /// <param name="dsMotorModel">Motor database.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage in volt.</param>
        /// <param name="drvChnIcont">Drive channel current.</param>
        /// <param name="culture">Culture.</param>
        /// <param name="message">Message for the reason.</param>
        /// <returns>True if the motor rated current is <= drive configured rated current.</returns>
        public static bool CheckIfMotorCurrentSuitableForDevice(DMInverterChannelType dmChannel, string motorOrderCode, DSMotorTypeIArticleModel dsMotorModel, MainSupplyType mainSupplyType, MDDouble umains, MDDouble drvChnIcont, CultureInfo culture, ref string message)
        {
            // Unlike the instance overload, the drive channel current comes from the caller rather
            // than from the database lookup.
            bool bMotorIsSuitable = false;
            if (dmChannel != null && dsMotorModel != null)
            {
                return PrivateCheckIfMotorCurrentSuitableForDevice(dmChannel, motorOrderCode, dsMotorModel, mainSupplyType, umains, drvChnIcont, culture, ref message);
            }

            return bMotorIsSuitable;
        }

        /// <summary>
        /// Compares the motor's continuous current with drvChnIcont. Only an over-limit motor or a
        /// missing drive current writes message.
        /// </summary>
        private static bool PrivateCheckIfMotorCurrentSuitableForDevice(DMInverterChannelType dmChannel, string motorOrderCode, DSMotorTypeIArticleModel dsMotorModel, MainSupplyType mainSupplyType, MDDouble umains, MDDouble drvChnIcont, CultureInfo culture, ref string message)
        {
            bool bMotorIsSuitable = false;

            TcDMDrive drvDrive = IDriveTreeHelper.GetRootDMDrive(dmChannel);
            if (drvDrive != null && drvDrive.DataBaseModel != null && dsMotorModel != null)
            {
                // A null drive current means no database value exists for this supply. The message
                // names the supply type, voltage and drive order code.
                if (drvChnIcont != null)
                {
                    StringBuilder sbMessage = new StringBuilder();
                    double driveCurrent = drvChnIcont.ValueInSI;
                    MDDouble motorCurrent = null;
                    // The motor current to compare depends on the model type: stall current,
                    // nominal current, or RMS current. Other model types leave it null, and the
                    // result stays false.
                    if (dsMotorModel is SynchronAcMotorModel)
                    {
                        motorCurrent = (dsMotorModel as SynchronAcMotorModel).ContinousStallCurrent;
                    }
                    else if (dsMotorModel is AsynchronousMotorType)
                    {
                        motorCurrent = (dsMotorModel as AsynchronousMotorType).NominalCurrent;
                    }
                    else if (dsMotorModel is BLDCMotorModel)
                    {
                        motorCurrent = (dsMotorModel as BLDCMotorModel).RmsCurrent;
                    }
                    else if (dsMotorModel is RotaryStepperMotorModel)
                    {
                        motorCurrent = (dsMotorModel as RotaryStepperMotorModel).NominalCurrent;
                    }

                    if (motorCurrent != null)
                    {
                        double Imot = motorCurrent.ValueInSI;
                        // A zero or negative motor current gives false without a message.
                        if (Imot > double.Epsilon)
                        {
                            if(Imot > driveCurrent)
                            {
                                // The overshoot is relative to the drive current. Example: a 12 A
                                // motor on a 10 A channel gives (12 - 10) / 10 * 100 = 20.00%.
                                // Numbers are formatted with two decimals in the given culture.
                                sbMessage.AppendFormat("The motor '{3}' has a continous standstill current {0}A, which is {1}% over the drive's max configurable continous current {2}A.\r\n", Imot.ToString("F2", culture),
                                                       ((Imot - driveCurrent) / driveCurrent * 100.0).ToString("F2", culture), driveCurrent.ToString("F2", culture), motorOrderCode);
                                sbMessage.AppendFormat("Therefore the full motor capacity might not be used, e.g less torque.\r\n");
                                bMotorIsSuitable = false;
                                message = sbMessage.ToString();
                            }
                            else
                            {
                                bMotorIsSuitable = true;
                            }
                        }
                    }
                }
                else
                {
                    message = string.Format("{0} {1} is not supported by the drive {2}.", mainSupplyType, umains, drvDrive.OrderCode);
                }
            }

            return bMotorIsSuitable;
        }

        /// <summary>
        /// Get the max configurable rated current for the drive channel.
        /// </summary>
        /// <param name="dmChannel">Drive channel.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage in volt.</param>
        /// <param name="dMotorI0">Motor standstill current I0</param>
        /// <returns>Value smaller or equal to standstill current I0.</returns>
        public double? GetDriveChannelMaxConfigurableRatedCurrent(DMInverterChannelType dmChannel, MainSupplyType mainSupplyType, MDDouble umains, double dMotorI0)
        {
            try
            {
                // The root drive is dereferenced before any null test. Any exception raised here
                // or during the lookup is caught and the method returns null.
                TcDMDrive drvDrive = dmChannel != null ? IDriveTreeHelper.GetRootDMDrive(dmChannel) : null;
                if (drvDrive.IsAxisModule && drvDrive.DataBaseModel != null && drvDrive.DataBaseModel.AxisModule != null)
                {
                    MDDouble chnCurrent = GetDatabaseChannelCurrent(drvDrive, dmChannel.ChnId, CurrentSettingType.In, mainSupplyType, umains);
                    if (chnCurrent != null)
                    {
                        // Clamps to the motor standstill current. Example: channel 8 A and I0 6 A
                        // return 6; I0 10 A returns 8. A null database value returns null.
                        return Math.Min(chnCurrent.ValueInSI, dMotorI0);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Get the max configurable peak current for the drive channel.
        /// </summary>
        /// <param name="dmChannel">Drive channel.</param>
        /// <param name="mainSupplyType">Main supply type.</param>
        /// <param name="umains">Main supply voltage in volt.</param>
        /// <param name="nxIn_motor">Current cut back in motor operation mode.</param>
        /// <param name="Ipeak_motor">Motor peak current.</param>
        /// <returns>Minimum value of <paramref name="nxIn_motor"/> and <paramref name="Ipeak_motor"/>.</returns>
        public double? GetDriveChannelMaxConfigurablePeakCurrent(DMInverterChannelType dmChannel, MainSupplyType mainSupplyType, MDDouble umains, double? nxIn_motor, double? Ipeak_motor)
        {
            try
            {
                TcDMDrive drvDrive = dmChannel != null ? IDriveTreeHelper.GetRootDMDrive(dmChannel) : null;
                if (drvDrive.IsAxisModule && drvDrive.DataBaseModel != null && drvDrive.DataBaseModel.AxisModule != null)
                {
                    MDDouble chnCurrent = GetDatabaseChannelCurrent(drvDrive, dmChannel.ChnId, CurrentSettingType.Ipeak, mainSupplyType, umains);
                    // Only a positive database peak current is used. Otherwise the method returns
                    // null.
                    if (chnCurrent != null && chnCurrent.ValueInSI > double.Epsilon)
                    {
                        double dInMin = chnCurrent.ValueInSI;

                        // Each motor limit lowers the result only when it has a positive value.
                        // Example: channel 20 A, motor peak 15 A and cut back 18 A return 15 A;
                        // with both absent, 20 A.
                        if (Ipeak_motor.HasValue && Ipeak_motor.Value > double.Epsilon)
                        {
                            dInMin = Math.Min(chnCurrent.ValueInSI, Ipeak_motor.Value);
                        }

                        if (nxIn_motor.HasValue && nxIn_motor.Value > double.Epsilon)
                        {
                            dInMin = Math.Min(dInMin, nxIn_motor.Value);
                        }

                        return dInMin;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when the drive is no axis module, the database has no positive peak current,
            // or an exception was swallowed.
            return null;
        }
        #endregion
    }
}
