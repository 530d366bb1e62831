/*
 * Reads mains settings from the power supply that feeds a drive tree, turns them into a maximum
 * DC-link voltage, and checks a proposed mains voltage against the choppers and motors fed by that
 * supply, lowering it when needed. Mains voltage and DC-link voltage are converted both ways by a
 * pair of helpers: DC passes straight through, AC is scaled by √2, and both apply the positive
 * tolerance. Most public methods first resolve the supply drive and its TwinCATLogic, then refresh
 * the model from parameters with UpdateModelWithPara before reading it. The file also caches the
 * distinct feedback-interface combinations from the feedback pool. It also copies a chosen value
 * of SoE parameters into their set value and keeps the startup list's init commands in step,
 * saving the list once.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Represents the core implementation of the TwinCAT DriveManager Server.
    /// </summary>
    public partial class DriveLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Gets available feedback interfaces as a list.
        /// </summary>
        /// <returns>The list with unique combinations of absolute and relative feedback types.</returns>
        public List<Tuple<AbsolutePositionInterfaceType, RelativePositionInterfaceType>> GetAvailibleFeedbackInterfaces()
        {
            // The list is built lazily on the first call and kept in the
            // availibleFeedbackInterfacesList field. Every later call returns that same instance
            // without reading the pool again.
            if (availibleFeedbackInterfacesList == null)
            {
                availibleFeedbackInterfacesList = new List<Tuple<AbsolutePositionInterfaceType, RelativePositionInterfaceType>>();
                foreach (var model in TcDriveBase.Helper.FeedbackPoolExtra.Instance.ModelList)
                {
                    // Null entries in the pool are skipped, so they never add a combination.
                    if (model != null)
                    {
                        // Keeps each (absolute, relative) pair once. For example, two models that
                        // both have the same absolute and relative interface add a single tuple.
                        // FirstOrDefault returns null when no tuple matches, which is what
                        // triggers the Add.
                        if (availibleFeedbackInterfacesList.FirstOrDefault(l => l.Item1 == model.AbsolutePositionInterface && l.Item2 == model.RelativePositionInterface) == null)
                        {
                            availibleFeedbackInterfacesList.Add(new Tuple<AbsolutePositionInterfaceType, RelativePositionInterfaceType>(model.AbsolutePositionInterface, model.RelativePositionInterface));
                        }
                    }
                }
            }
            return availibleFeedbackInterfacesList;
        }

        /// <summary>
        /// For each writable SoE parameter or item, the value chosen by wv is copied into its set
        /// value. Init commands are then created or updated in the startup list, which is saved
        /// only if at least one command changed. Whole parameters are handled first, and items are
        /// handled after them.
        /// </summary>
        private void SoESetSetValueWith(TwinCATLogic tcLogic, List<Tuple<ParaData, int?>> paraChnlist, WhichValue wv)
        {
            // The working list pairs each parameter with the channel it applies to. It is filled
            // in two passes, whole parameters first and then sub-items, so that the second pass
            // can see which whole parameters are already queued.
            List<Tuple<ParaData, int?>> toBeUpdatedParaList = new List<Tuple<ParaData, int?>>();
            foreach (Tuple<ParaData, int?> t in paraChnlist)
            {
                ParaData pd = t.Item1;
                if (pd is SoEData)
                {
                    // A null channel is treated as channel 0 everywhere in this method.
                    int nChn = t.Item2.HasValue ? t.Item2.Value : 0;
                    SoEData soeData = pd as SoEData;
                    if (!soeData.IsReadOnly(nChn))
                    {
                        // Whole parameters are de-duplicated by Index and channel. If two SoEData
                        // objects share an Index on one channel, only the first one is queued.
                        if (toBeUpdatedParaList.FirstOrDefault(p => p.Item1.Index == soeData.Index && p.Item2 == nChn) == null)
                        {
                            toBeUpdatedParaList.Add(new Tuple<ParaData, int?>(soeData, nChn));
                        }
                    }
                }
            }
            // An item is queued only if its top parameter is not already queued whole on the same
            // channel; the comparison is by reference. Items with the same top parameter are not
            // de-duplicated among themselves here; that happens later in soeTopDataList.
            foreach (Tuple<ParaData, int?> t in paraChnlist)
            {
                ParaData pd = t.Item1;
                // Items without a Parent are ignored in both this pass and the later FindAll.
                if (pd is SoEDataItem && pd.Parent != null)
                {
                    int nChn = t.Item2.HasValue ? t.Item2.Value : 0;
                    SoEDataItem soeDataItem = pd as SoEDataItem;
                    if (!soeDataItem.IsReadOnly(nChn))
                    {
                        SoEData soeData = (SoEData)soeDataItem.GetTopPara();
                        if (toBeUpdatedParaList.FirstOrDefault(p => p.Item1 == soeData && p.Item2 == nChn) == null)
                        {
                            toBeUpdatedParaList.Add(new Tuple<ParaData, int?>(soeDataItem, nChn));
                        }
                    }
                }
            }
            if (toBeUpdatedParaList.Count > 0)
            {
                // Counts the init commands that EnsureSoEInitCmd reports as created or updated.
                // Any other outcome does not count toward the save.
                int nChanges = 0;
                List<Tuple<ParaData, int?>> soeDataList = toBeUpdatedParaList.FindAll(p => (p.Item1 is SoEData));
                if (soeDataList != null && soeDataList.Count > 0)
                {
                    foreach (Tuple<ParaData, int?> t in soeDataList)
                    {
                        int nChn = t.Item2.HasValue ? t.Item2.Value : 0;
                        // The channel's disabled state is passed to EnsureSoEInitCmd as its
                        // disable flag, so the init command is created or updated with that state.
                        bool disableInitCmd = IsChnDisabled(nChn, tcLogic);
                        SoEData soeData = t.Item1 as SoEData;
                        // Any exception for one parameter is caught and ignored. That parameter
                        // and its init command are skipped, and the loop continues with the next
                        // one.
                        try
                        {
                            // The value is copied by a round-trip through the startup-list binary
                            // form: it is read for wv and written back as SetValue on the same
                            // channel.
                            byte[] arrValue = soeData.GetStartuplistBinaryArrFromValue(nChn, wv);
                            soeData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, arrValue, tcLogic.CurrentCulture);
                            if (tcLogic.Startuplist != null)
                            {
                                var initCmdRet = tcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeData, disableInitCmd);
                                if (initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    nChanges++;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Items are copied one at a time, but their init commands belong to the top
                // parameter, so the init commands are handled after all the items have been set.
                List<Tuple<ParaData, int?>> soeDataItemList = toBeUpdatedParaList.FindAll(p => (p.Item1 is SoEDataItem && p.Item1.Parent != null));
                if (soeDataItemList != null && soeDataItemList.Count > 0)
                {
                    // Holds distinct (top parameter, channel) pairs. For example, three changed
                    // items under one parameter on channel 1 lead to a single EnsureSoEInitCmd
                    // call.
                    List<Tuple<SoEData, int>> soeTopDataList = new List<Tuple<SoEData, int>>();
                    foreach (Tuple<ParaData, int?> t in soeDataItemList)
                    {
                        int nChn = t.Item2.HasValue ? t.Item2.Value : 0;
                        SoEDataItem soeDataItem = t.Item1 as SoEDataItem;
                        SoEData soeData = (SoEData)soeDataItem.GetTopPara();
                        try
                        {
                            // Items are copied through their display string. The string is read
                            // for wv using the culture's LCID and written as SetValue with the
                            // same culture.
                            string strValue = soeDataItem.GetDisplayValue(nChn, wv, tcLogic.CurrentCulture.LCID, false);
                            // Only items whose SetDisplayValue returns true put their top
                            // parameter in line for an init-command update. Exceptions are ignored
                            // as in the pass for whole parameters.
                            if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, strValue, tcLogic.CurrentCulture, true))
                            {
                                if (soeTopDataList.FirstOrDefault(p => p.Item1 == soeData && p.Item2 == nChn) == null)
                                {
                                    soeTopDataList.Add(new Tuple<SoEData, int>(soeData, nChn));
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Without a startup list, the item values stay set but no init command is
                    // touched and nChanges stays unchanged.
                    if (tcLogic.Startuplist != null && soeTopDataList.Count > 0)
                    {
                        foreach (Tuple<SoEData, int> t in soeTopDataList)
                        {
                            int nChn = t.Item2;
                            bool disableInitCmd = IsChnDisabled(nChn, tcLogic);
                            SoEData soeData = t.Item1;
                            var initCmdRet = tcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeData, disableInitCmd);
                            if (initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                nChanges++;
                            }
                        }
                    }
                }
                // The startup list is saved at most once per call, and only when at least one init
                // command was created or updated.
                if (nChanges > 0)
                {
                    tcLogic.SaveStartuplist(false, false);
                }
            }
        }

        /// <summary>
        /// Gets power supply settings as out arguments.
        /// </summary>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive and must provide its value.</param>
        /// <param name="voltageInV">Tht voltage of power supply in Volt</param>
        /// <param name="mainSupplyType">The power supply type.</param>
        /// <param name="considerUTolerancePositive">Consider the positive tolerance value.</param>
        /// <returns>True, if the power supply settings could be determined, otherwise false.</returns>
        public bool GetPowerSupplySettings(IDriveTree drvTree, ref double voltageInV, ref CalreTra.TcDriveBase.MainSupplyType mainSupplyType, bool considerUTolerancePositive = false)
        {
            // There are two routes to a result. The first is a supply drive with Infeed mains
            // settings. The second is a channel or drive whose root drive needs DC-link settings;
            // then the inverter device's maximum allowed mains voltage is reported as a DC supply.
            // In every other case the method returns false and leaves both ref arguments
            // untouched.
            if (drvTree != null)
            {
                TcDMDrive drvPowerSupply = GetPowerSupplyDrive(drvTree);
                if (drvPowerSupply != null && drvPowerSupply.Infeed != null && drvPowerSupply.Infeed.PowerSupplyMains != null)
                {
                    TwinCATLogic tcLogicPower = GetTwinCATLogic(drvPowerSupply);
                    // When no TwinCATLogic is found, the model values are read as they are,
                    // without a refresh.
                    tcLogicPower?.UpdateModelWithPara(drvPowerSupply, drvPowerSupply.Infeed.PowerSupplyMains, WhichValue.SetValue);
                    mainSupplyType = drvPowerSupply.Infeed.PowerSupplyMains.PowerSupplyType;
                    voltageInV = drvPowerSupply.Infeed.PowerSupplyMains.MainVoltage;
                    if (considerUTolerancePositive)
                    {
                        // The positive tolerance is a percentage. For example, 400 V with 10 gives
                        // 400 × 1.10 = 440 V, rounded to two decimals.
                        voltageInV = Math.Round(voltageInV * (1 + ((double)drvPowerSupply.Infeed.PowerSupplyMains.UTolerancePositive / 100)), 2);
                    }
                    return true;
                }
                // This route applies only when no supply drive with mains settings was found and
                // the node is a channel or a TcDMDrive.
                if ((drvTree is DMInverterChannelType) || (drvTree is TcDMDrive))
                {
                    TcDMDrive drooRoot = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    if (drooRoot.NeedDCLinkSettings)
                    {
                        DMInverterTypeDevice invDevice = drooRoot.Inverter.Device;
                        TwinCATLogic tcLogicPower = GetTwinCATLogic(drooRoot);
                        tcLogicPower?.UpdateModelWithPara(invDevice, invDevice, WhichValue.SetValue);
                        voltageInV = invDevice.MaxAllowedMainVoltage;
                        // The type is always reported as PHASE_1_DC on this route, whatever the
                        // inverter's actual feed.
                        mainSupplyType = TcDriveBase.MainSupplyType.PHASE_1_DC;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets power supply settings as out arguments.
        /// </summary>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive and must provide its value.</param>
        /// <param name="voltageInV">Tht voltage of power supply in Volt</param>
        /// <param name="mainSupplyType">The power supply type.</param>
        /// <param name="negVoltageToleranceFactor">The negative voltage tolerance factor.</param>
        /// <returns>True, if the power supply settings could be determined, otherwise false.</returns>
        public bool GetPowerSupplySettings(IDriveTree drvTree, ref double voltageInV, ref CalreTra.TcDriveBase.MainSupplyType mainSupplyType, ref double negVoltageToleranceFactor)
        {
            // Delegates to the first overload without the tolerance, then reads the negative
            // tolerance from the same supply drive.
            bool ret = false;
            if (drvTree != null)
            {
                ret = GetPowerSupplySettings(drvTree, ref voltageInV, ref mainSupplyType);
                TcDMDrive drvPowerSupply = GetPowerSupplyDrive(drvTree);
                if (drvPowerSupply != null)
                {
                    if (drvPowerSupply.Infeed != null && drvPowerSupply.Infeed.PowerSupplyMains != null)
                    {
                        // Converts the percentage to a factor, so 10 becomes 0.1. When the result
                        // came through the DC-link route instead, there are no mains settings and
                        // the factor is left as passed in.
                        negVoltageToleranceFactor = drvPowerSupply.Infeed.PowerSupplyMains.UToleranceNegative / 100d;
                        ret = true;
                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Gets the effective usable phase-phase main result voltage of power supply for motor control in ACS+CM mode depending on connected drive resp. inner coupler.
        /// </summary>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive and must provide its value.</param>
        /// <returns>The calculated power supply voltage effective for motor control.</returns>
        public Privalix.TcDriveCommon.Unit.MDDouble GetEffectiveUmainForMotorControl(IDriveTree drvTree)
        {
            // These defaults are returned unchanged when no settings can be determined, for
            // example for a null node. A value is divided by √2 only for a DC supply.
            double voltageInV = 400; 
            MainSupplyType mainSupplyType = MainSupplyType.PHASE_3_AC;
            if (GetPowerSupplySettings(drvTree, ref voltageInV, ref  mainSupplyType) && mainSupplyType == MainSupplyType.PHASE_1_DC)
            {
                TcDMDrive targetRoot = IDriveTreeHelper.GetRootDMDrive(drvTree);
                if (!string.IsNullOrEmpty(targetRoot.ProductRevision))
                {
                    // For a DC supply on a root drive whose product revision matches one of these
                    // families, the voltage is divided by 1.414 (about √2) and rounded to one
                    // decimal. For example, 600 V becomes 424.3 V.
                    if (Regex.IsMatch(targetRoot.ProductRevision, AX5xxx) ||
                        Regex.IsMatch(targetRoot.ProductRevision, AX8xxx) ||
                        Regex.IsMatch(targetRoot.ProductRevision, AMP8xxx) ||
                        Regex.IsMatch(targetRoot.ProductRevision, MD8xxx) ||
                        Regex.IsMatch(targetRoot.ProductRevision, ELJP72xx) ||
                        Regex.IsMatch(targetRoot.ProductRevision, AMI8xxx) ||
                        Regex.IsMatch(targetRoot.ProductRevision, ELM72xx)
                        )
                    {
                        voltageInV = Math.Round(voltageInV / 1.414, 1);
                    }
                    else if (Regex.IsMatch(targetRoot.ProductRevision, EL7062) || Regex.IsMatch(targetRoot.ProductRevision, ASI8xxx))
                    {
                        
                        // For the other two families, the division applies only when the node is
                        // an inverter channel whose first block has a rotary stepper motor from
                        // the database and a stepper controller in FOCwithEnc mode. Otherwise the
                        // DC voltage is returned unchanged.
                        if (drvTree is DMInverterChannelType)
                        {
                            DMInverterChannelTypeBlock chnBlock = ((DMInverterChannelType)drvTree).Block?.FirstOrDefault();
                            if (chnBlock?.Motor?.RotaryStepperMotorDatabase != null)
                            {
                                if (chnBlock.Controller?.Stepper != null && chnBlock.Controller.Stepper.ControlMode == StepperControlType.FOCwithEnc)
                                {
                                    voltageInV = Math.Round(voltageInV / 1.414, 1);
                                }
                            }
                        }

                    }
                }
            }
            return new Privalix.TcDriveCommon.Unit.MDDouble(voltageInV, new Privalix.TcDriveCommon.Unit.VoltageUnit());
        }


        /// <summary>
        /// Gets max DClink voltage  in Volt based on power supply settings and 'AllowedMaxNomDcLink' of targetRootDrive from database in Volt.
        /// </summary>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive and must provide its value.</param>
        /// <returns>The max DClink voltage in Volt based on power supply settings and 'AllowedMaxNomDcLink' of targetRootDrive from database in Volt.</returns>
        public Privalix.TcDriveCommon.Unit.MDDouble GetMaxDclinkVoltageBasedonPowerSupply(IDriveTree drvTree)
        {
            // Resolves the supply drive and its logic, then delegates to the overload below. The
            // logic is null when there is no supply drive.
            TcDMDrive drvPowerSupply = GetPowerSupplyDrive(drvTree);
            TwinCATLogic tcLogicPower = drvPowerSupply != null ? GetTwinCATLogic(drvPowerSupply) : null;
            return GetMaxDclinkVoltageBasedonPowerSupply(drvTree, drvPowerSupply, tcLogicPower);
        }

        /// <summary>
        /// Gets max DClink voltage  in Volt based on provided power supply settings and 'AllowedMaxNomDcLink' of targetRootDrive from database in Volt.
        /// </summary>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive and must provide its value.</param>
        /// <param name="drvPowerSupply">The drive instance with power supply settings.</param>
        /// <param name="tcLogicPower">The associated tc logic instance of power supply drive.</param>
        /// <returns>The max DClink voltage in Volt based on power supply settings and 'AllowedMaxNomDcLink' of targetRootDrive from database in Volt.</returns>
        public Privalix.TcDriveCommon.Unit.MDDouble GetMaxDclinkVoltageBasedonPowerSupply(IDriveTree drvTree, TcDMDrive drvPowerSupply, TwinCATLogic tcLogicPower)
        {
            // The result is decided by precedence, from highest to lowest: mains settings of the
            // supply, then the inverter device of an axis module that needs DC-link settings, then
            // the root drive's database AllowedMaxNomDcLink, then 890 V.
            double maxDcLinkVoltage = 890;
            TcDMDrive targeTcDMDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
            if (targeTcDMDrive != null && targeTcDMDrive.DataBaseModel != null)
            {
                if (targeTcDMDrive.DataBaseModel.AllowedMaxNomDcLink != null)
                {
                    maxDcLinkVoltage = targeTcDMDrive.DataBaseModel.AllowedMaxNomDcLink.ValueInSI;
                }
            }
            if (drvPowerSupply != null)
            {
                if (drvPowerSupply.Infeed?.PowerSupplyMains != null)
                {
                    tcLogicPower?.UpdateModelWithPara(drvPowerSupply, drvPowerSupply.Infeed.PowerSupplyMains, WhichValue.SetValue);
                    var para = drvPowerSupply.Infeed.PowerSupplyMains;
                    // For example, 400 V three-phase AC with a positive tolerance of 10 gives √2 ×
                    // 400 × 1.1 ≈ 622.25, which rounds up to 623 V.
                    maxDcLinkVoltage = GetMaxDcLinkVoltage(para.MainVoltage, para.PowerSupplyType, para.UTolerancePositive);
                }
                else if (drvPowerSupply.NeedDCLinkSettings)
                {
                    // A supply without mains settings changes the result only if it needs DC-link
                    // settings and is an axis module with an inverter device. Otherwise the
                    // database value or the 890 V fallback is kept.
                    if (drvPowerSupply.IsAxisModule)
                    {
                        if (drvPowerSupply.Inverter?.Device != null)
                        {
                            tcLogicPower?.UpdateModelWithPara(drvPowerSupply.Inverter.Device, drvPowerSupply.Inverter.Device, WhichValue.SetValue);
                            maxDcLinkVoltage = drvPowerSupply.Inverter.Device.MaxDcLinkVoltage;
                        }
                    }
                }
            }
            return new Privalix.TcDriveCommon.Unit.MDDouble(maxDcLinkVoltage, new Privalix.TcDriveCommon.Unit.VoltageUnit());
        }

        /// <summary>
        /// Converts a mains voltage to a maximum DC-link voltage. The initial 890 is always
        /// overwritten by one of the two branches.
        /// </summary>
        private double GetMaxDcLinkVoltage(double setMainVoltage, MainSupplyType setMainSupplyType, double setUTolerancePositive)
        {
            double maxDcLinkVoltage = 890;
            if (setMainSupplyType == MainSupplyType.PHASE_1_DC)
            {
                // DC mains pass straight through with the tolerance applied. For example, 48 V
                // with 10 gives 52.8 V.
                maxDcLinkVoltage = setMainVoltage * (1 + (setUTolerancePositive / 100));
            }
            else
            {
                // AC mains are scaled by √2 as well as by the tolerance.
                maxDcLinkVoltage = Math.Sqrt(2) * setMainVoltage * (1 + (setUTolerancePositive / 100));
            }
            // Rounding up to whole volts means the limit is never understated. For example, 52.8 V
            // becomes 53 V.
            maxDcLinkVoltage = Math.Ceiling(maxDcLinkVoltage);
            return maxDcLinkVoltage;
        }

        /// <summary>
        /// Inverts GetMaxDcLinkVoltage. The initial 18 is always overwritten by one of the two
        /// branches.
        /// </summary>
        private double GetMaxMainVoltageFromMaxDcLinkVoltage(double dMaxDcLinkVoltage, MainSupplyType setMainSupplyType, double setUTolerancePositive)
        {
            double mainVoltage = 18;
            if (setMainSupplyType == MainSupplyType.PHASE_1_DC)
            {
                mainVoltage = dMaxDcLinkVoltage / (1 + (setUTolerancePositive / 100));
            }
            else
            {
                mainVoltage = dMaxDcLinkVoltage / (Math.Sqrt(2) * (1 + (setUTolerancePositive / 100)));
            }
            // Rounding down keeps the resulting mains voltage from mapping back above the given
            // DC-link limit. For example, 623 V on AC with 10 gives 623 / (√2 × 1.1) ≈ 400.5,
            // which becomes 400; 400 V maps forward to 623 again.
            mainVoltage = Math.Floor(mainVoltage);
            return mainVoltage;

        }

        /// <summary>
        /// Gets chopper driveDependBrakeResistorMaxDCLinkVoltage from provided power supply drive and chopper drive
        /// under consideration of the max DC Link voltage of power supply module.
        /// </summary>
        internal static Privalix.TcDriveCommon.Unit.MDDouble GetDriveDependBrakeResistorMaxDCLinkVoltage(TcDMDrive drvPowerSupply, TcDMDrive drvChopper, BrakeResistanceModel brakeResistanceModel)
        {
            // Returns null when there is no brake resistor model or it has no MaxDCLinkVoltage.
            // Otherwise it starts from the resistor's value, as returned by Clone, and may raise
            // it.
            Privalix.TcDriveCommon.Unit.MDDouble driveDependBrakeResistorMaxDCLinkVoltage = null;
            if (brakeResistanceModel != null)
            {
                if (brakeResistanceModel.MaxDCLinkVoltage != null)
                {
                    driveDependBrakeResistorMaxDCLinkVoltage = brakeResistanceModel.MaxDCLinkVoltage.Clone();
                    if (driveDependBrakeResistorMaxDCLinkVoltage != null)
                    {
                        if (drvPowerSupply?.DataBaseModel != null)
                        {
                            // An adjustment happens only when both drives have database models,
                            // the first drive is a power supply and the second is a chopper.
                            if (drvChopper?.DataBaseModel != null && drvPowerSupply.IsPowerSupply && drvChopper.IsChopper)
                            {
                                var maxThresholdVoltageInV = drvChopper.DataBaseModel.ChopperModule.getMaxThresholdVoltage(drvPowerSupply.Infeed.PowerSupplyMains.PowerSupplyType);
                                var maxDclinkVoltageInV = drvPowerSupply.DataBaseModel.InfeedModule.getMaxDcLinkVoltage(drvPowerSupply.Infeed.PowerSupplyMains.PowerSupplyType);
                                // The value is raised only when the supply's maximum DC-link
                                // voltage for its supply type is above the chopper's maximum
                                // threshold voltage. Otherwise the resistor value is returned
                                // unchanged.
                                if (maxThresholdVoltageInV != null &&
                                    maxDclinkVoltageInV != null && maxDclinkVoltageInV.ValueInSI > maxThresholdVoltageInV.ValueInSI)
                                {
                                    // If the resistor limit is above the threshold, it becomes the
                                    // supply maximum. For example, with a threshold of 800 V and a
                                    // supply maximum of 850 V, a resistor limit of 820 V becomes
                                    // 850 V.
                                    if (driveDependBrakeResistorMaxDCLinkVoltage.ValueInSI > maxThresholdVoltageInV.ValueInSI)
                                    {
                                        driveDependBrakeResistorMaxDCLinkVoltage.ValueInSI = maxDclinkVoltageInV.ValueInSI;
                                    }
                                    else
                                    {
                                        // Otherwise the limit is raised by the gap and capped at
                                        // the supply maximum. For example, 780 V + (850 − 800)
                                        // gives 830 V, and min(830, 850) is 830 V.
                                        double difference = Math.Abs(maxDclinkVoltageInV.ValueInSI - maxThresholdVoltageInV.ValueInSI);
                                        driveDependBrakeResistorMaxDCLinkVoltage.ValueInSI = Math.Min(driveDependBrakeResistorMaxDCLinkVoltage.ValueInSI + difference, maxDclinkVoltageInV.ValueInSI);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return driveDependBrakeResistorMaxDCLinkVoltage;
        }

        /// <summary>
        /// The result depends only on the motor model: it is its MaxDcLinkVoltage as returned by
        /// Clone, or null when either the model or its value is null.
        /// </summary>
        internal static Privalix.TcDriveCommon.Unit.MDDouble GetDriveDependMotorMaxDCLinkVoltage(TcDMDrive drvPowerSupply, SynchronAcMotorModel synMotorModel)
        {
            Privalix.TcDriveCommon.Unit.MDDouble driveDependMotorMaxDCLinkVoltage = null;
            if (synMotorModel != null)
            {
                if (synMotorModel.MaxDcLinkVoltage != null)
                {
                    driveDependMotorMaxDCLinkVoltage = synMotorModel.MaxDcLinkVoltage.Clone();
                }
            }
            return driveDependMotorMaxDCLinkVoltage;
        }

        /// <summary>
        /// Check if value of proposed mains voltage is valid, with all followers and currently constructed drive instance.
        /// </summary>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive and must provide its value.</param>
        /// <param name="setMainVoltage">The mains voltage value to be checked</param>
        /// <param name="setMainSupplyType">The supply type to be applied for calculation of max dc-link.</param>
        /// <param name="setUTolerancePositive">The positive tolerance factor of value <paramref name="setMainVoltage"/> to be applied for calculation of max dc-link.</param>
        /// <param name="dmmessages">The collection of detected failings.</param>
        /// <returns>True (1), if value of proposed mains voltage is valid with all followers and currently constructed drive instance, otherwise false (0).</returns>
        public bool CheckPowerSupplyMaxDclinkVoltageSuitable(IDriveTree drvTree, double setMainVoltage, MainSupplyType setMainSupplyType, double setUTolerancePositive, ref List<DMMessage> dmmessages)
        {
            // Counts failures in nFailed, and each failure also adds a DMMessage to dmmessages.
            // The checks run only when the proposed maximum DC-link voltage is above the current
            // one. A lower or equal value, an unknown current value, or a failed lookup of the
            // supply or its definition container passes without any checks.
            int nFailed = 0;
            TcDMDrive drvPowerSupply;
            IDriveRefTypeContainer drvDef;
            LookupPowerSupplyAndDriveDefTypeContainer(drvTree, out drvPowerSupply, out drvDef);
            if (drvDef != null && drvPowerSupply != null)
            {
                var para = drvPowerSupply.Infeed.PowerSupplyMains;
                double setMaxDcLinkVoltage = GetMaxDcLinkVoltage(setMainVoltage, setMainSupplyType, setUTolerancePositive);
                TwinCATLogic tcLogicPower = GetTwinCATLogic(drvPowerSupply);
                // The current limit comes from the logic when there is one, and otherwise from the
                // model's stored MaxDcLinkVoltage.
                var oldMaxDcLinkVoltageInV = tcLogicPower != null ? tcLogicPower.GetMaxDcLinkVoltage(drvPowerSupply) : para.MaxDcLinkVoltage;
                if (oldMaxDcLinkVoltageInV.HasValue && setMaxDcLinkVoltage > oldMaxDcLinkVoltageInV.Value)
                {
                    // The supply drive itself is checked first, then every follower below the
                    // definition container, at any depth.
                    CheckDMDriveMaxDclinkVoltageSuitable(drvPowerSupply, drvPowerSupply, setMaxDcLinkVoltage, ref dmmessages, ref nFailed);
                    CheckMaxDclinkVoltageSuitableAllFollowers(drvDef, drvPowerSupply, setMaxDcLinkVoltage, ref dmmessages, ref nFailed);
                }
            }
            return nFailed == 0;
        }


        /// <summary>
        /// Two drives are in the same group when both product revisions match the same pattern in
        /// SupportedDriveTypes. They are also in the same group when both match any of the four
        /// listed patterns, even different ones. A null drive or an empty revision gives false.
        /// </summary>
        private bool IsSameProductGroup(TcDMDrive targetDrvData, TcDMDrive sourceDrvData)
        {
            if (targetDrvData != null && sourceDrvData != null)
            {
                if (!string.IsNullOrEmpty(targetDrvData.ProductRevision) && !string.IsNullOrEmpty(sourceDrvData.ProductRevision))
                {
                    foreach (string regStr in SupportedDriveTypes)
                    {
                        if (Regex.IsMatch(targetDrvData.ProductRevision, regStr) && Regex.IsMatch(sourceDrvData.ProductRevision, regStr))
                        {
                            return true;
                        }
                    }
                    if (Regex.IsMatch(targetDrvData.ProductRevision, AX8xxx) ||
                        Regex.IsMatch(targetDrvData.ProductRevision, AMP8xxx) ||
                        Regex.IsMatch(targetDrvData.ProductRevision, MD8xxx) ||
                        Regex.IsMatch(targetDrvData.ProductRevision, MD6xxx)
                        )
                    {
                        if (Regex.IsMatch(sourceDrvData.ProductRevision, AX8xxx) ||
                            Regex.IsMatch(sourceDrvData.ProductRevision, AMP8xxx) ||
                            Regex.IsMatch(sourceDrvData.ProductRevision, MD8xxx) ||
                            Regex.IsMatch(sourceDrvData.ProductRevision, MD6xxx)
                            )
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only drives in the same product group as the supply are checked. A null drive fails the
        /// group test, so followers without data are skipped. A drive that is both a chopper and an
        /// axis module goes through both checks.
        /// </summary>
        private void CheckDMDriveMaxDclinkVoltageSuitable(TcDMDrive tcDMDrive, TcDMDrive drvPowerSupply, double setMaxDcLinkVoltage, ref List<DMMessage> dmmessages, ref int nFailed)
        {
            if (IsSameProductGroup(tcDMDrive, drvPowerSupply))
            {
                if (tcDMDrive.IsChopper)
                {

                    TwinCATLogic tcLogicChopper = GetTwinCATLogic(tcDMDrive);
                    var tcLogic = tcLogicChopper;
                    if (tcLogic != null)
                    {
                        var maxInDcLinkVoltageInV = tcLogic.GetMaxDcLinkVoltage(tcDMDrive);
                        var offlineParameterlist = tcLogic.GetOfflineParameterlist();
                        var extBRpara = tcLogic.GetParamterPerDMPropName(tcDMDrive, offlineParameterlist, "ExternalBrakeResistorMode", 0);
                        // The asynchronous status check is run on the thread pool and waited for
                        // synchronously with Result. The chopper is checked only when Item2 of the
                        // returned tuple is true.
                        if (Task.Run(async () => { return await tcLogic.CheckExternalBrakeResistorStatus(tcDMDrive, extBRpara, WhichValue.SetValue); }).Result.Item2)
                        {
                            Privalix.TcDriveCommon.Unit.MDDouble driveDependBrakeResistorMaxDCLinkVoltage = GetDriveDependBrakeResistorMaxDCLinkVoltage(drvPowerSupply, tcDMDrive, tcDMDrive.ExternalBrakeResistor?.BrakeResistanceModel);
                            if (driveDependBrakeResistorMaxDCLinkVoltage != null)
                            {
                                double driveDependBrakeResistorMaxDCLinkVoltageInV = driveDependBrakeResistorMaxDCLinkVoltage.ValueInSI;
                                // A resistor limit at or below double.Epsilon is treated as unset
                                // and never fails. Otherwise, a proposed maximum above the limit
                                // adds one failure and a message that suggests resetting the
                                // external brake resistor.
                                if (driveDependBrakeResistorMaxDCLinkVoltageInV > double.Epsilon && setMaxDcLinkVoltage > driveDependBrakeResistorMaxDCLinkVoltageInV)
                                {
                                    nFailed++;
                                    DMMessage dmMsg = null;
                                    dmMsg = new DMMessage() { Location = tcDMDrive, Cause = DMMessageCause.PowerSupplyMaxDcLinkVoltageTooHigh };
                                    dmMsg.Description = string.Format(Culture.Strings._0_The_max_DClink_voltage_1_V_d, drvPowerSupply.Name, setMaxDcLinkVoltage, tcDMDrive.ExternalBrakeResistor.DatabaseType.OrderCode, driveDependBrakeResistorMaxDCLinkVoltageInV);
                                    dmMsg.Remedys.Add(DMMessageRemedy.ResetExternalBrakeResistor);
                                    dmmessages.Add(dmMsg);
                                }
                            }
                        }
                    }
                }
                if (tcDMDrive.IsAxisModule)
                {
                    if (tcDMDrive.Inverter != null)
                    {
                        // Each inverter channel is checked on its own, and each failing channel
                        // adds its own failure and message.
                        foreach (var badInfo in tcDMDrive.Inverter.Channels)
                        {
                            double? maxInDcLinkVoltageInV = null;
                            // Only the first block of each channel is examined.
                            const int indexCurChn = 0;
                            // The limit comes from the synchronous motor's database value when
                            // there is one. Otherwise it comes from the logic's maximum DC-link
                            // voltage for the channel. A channel with neither is skipped.
                            if (badInfo.Block?[indexCurChn]?.Motor?.SynchronAcMotorDatabase != null)
                            {
                                var synMotor = badInfo.Block[indexCurChn].Motor.SynchronAcMotorDatabase;
                                Privalix.TcDriveCommon.Unit.MDDouble driveDependMotorMaxDCLinkVoltage = GetDriveDependMotorMaxDCLinkVoltage(drvPowerSupply, synMotor);
                                if (driveDependMotorMaxDCLinkVoltage != null)
                                {
                                    maxInDcLinkVoltageInV = driveDependMotorMaxDCLinkVoltage.ValueInSI;
                                }
                            }
                            else
                            {
                                var tcLogic = GetTwinCATLogic(tcDMDrive);
                                if (tcLogic != null)
                                {
                                    maxInDcLinkVoltageInV = tcLogic.GetMaxDcLinkVoltage(badInfo);
                                }
                            }
                            // For example, a proposed 623 V against a motor limit of 600 V fails,
                            // and the message suggests resetting the motor.
                            if (maxInDcLinkVoltageInV.HasValue && setMaxDcLinkVoltage > maxInDcLinkVoltageInV.Value)
                            {
                                nFailed++;
                                DMMessage dmMsg = null;
                                dmMsg = new DMMessage() { Location = badInfo, Cause = DMMessageCause.PowerSupplyMaxDcLinkVoltageTooHigh };
                                string sChnText = GetInvChnText(badInfo.ChnId);
                                dmMsg.Description = string.Format(Culture.Strings._0_The_max_DClink_voltage_1_V_d_1, tcDMDrive.Name + " [" + sChnText + "]", setMaxDcLinkVoltage, badInfo.Block[indexCurChn].Motor.DatabaseType.OrderCode, maxInDcLinkVoltageInV.Value);
                                dmMsg.Remedys.Add(DMMessageRemedy.ResetMotor);
                                dmmessages.Add(dmMsg);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the container tree depth first. Each item's drive is checked and then its own
        /// items, so a follower's followers are checked too. A null container or an empty item list
        /// ends the recursion.
        /// </summary>
        private void CheckMaxDclinkVoltageSuitableAllFollowers(IDriveRefTypeContainer drvDefContainer, TcDMDrive drvPowerSupply, double setMaxDcLinkVoltage, ref List<DMMessage> dmmessages, ref int nFailed)
        {
            var followerList = drvDefContainer != null ? drvDefContainer.ContainerItems : null;
            if (followerList?.Count > 0)
            {
                foreach (IDriveRefTypeContainer drvRefContainer in followerList)
                {
                    CheckDMDriveMaxDclinkVoltageSuitable(DMUtil.GetDriveRef(drvRefContainer)?.Data, drvPowerSupply, setMaxDcLinkVoltage, ref dmmessages, ref nFailed);
                    CheckMaxDclinkVoltageSuitableAllFollowers(drvRefContainer, drvPowerSupply, setMaxDcLinkVoltage, ref dmmessages, ref nFailed);
                }
            }
        }

        /// <summary>
        /// Lowers the main voltage of the power supply, if it exceeds the value allowed by the max DClink voltage of the drives fed by it.
        /// </summary>
        /// <param name="tcLogic">The tc logic instance used to set the main voltage.</param>
        /// <param name="drvTree">The starting drive tree node, that belong to a power supply drive.</param>
        public void ResetPowerSupplyMainVoltage(TwinCATLogic tcLogic, IDriveTree drvTree)
        {
            TcDMDrive drvPowerSupply;
            IDriveRefTypeContainer drvDef;
            // Nothing happens if the supply drive or its definition container cannot be found.
            LookupPowerSupplyAndDriveDefTypeContainer(drvTree, out drvPowerSupply, out drvDef);
            if (drvDef != null && drvPowerSupply != null)
            {
                // The DC-link limit is taken from the supply's container tree. When no limit is
                // known, the mains voltage is left as it is.
                var maxDcLinkVoltageInV = GetMaxDcLinkVoltageFromTopDriveRefTypeContainer(drvDef, drvPowerSupply, null);
                if (maxDcLinkVoltageInV.HasValue)
                {
                    // The limit is converted back to a mains voltage using the supply's own type
                    // and positive tolerance. For example, 623 V on AC with 10 gives 400 V.
                    double setMainVoltage = GetMaxMainVoltageFromMaxDcLinkVoltage(maxDcLinkVoltageInV.Value, drvPowerSupply.Infeed.PowerSupplyMains.PowerSupplyType, drvPowerSupply.Infeed.PowerSupplyMains.UTolerancePositive);
                    // The mains voltage is only ever lowered, never raised. For example, a current
                    // 480 V becomes 400 V, while a current 380 V is kept.
                    if (setMainVoltage < drvPowerSupply.Infeed.PowerSupplyMains.MainVoltage)
                    {
                        // A null TwinCATLogic throws only when a lowering is actually needed. When
                        // no change is needed, a null logic is accepted without error.
                        if (tcLogic != null)
                        {
                            tcLogic.TrySetDriveManagerParameter(drvTree, drvPowerSupply.Infeed.PowerSupplyMains, "MainVoltage", setMainVoltage);
                        }
                        else
                        {
                            throw new NotSupportedException("Not supported if TwinCATLogic is null.");
                        }
                    }
                }
            }


        }
    }
}
