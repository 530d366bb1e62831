/*
 * Copies drive parameter values from a parameter list into the matching model parameter block,
 * choosing the handling by the block's runtime type, and writes channel rated and peak current
 * limits back into the startup list. UpdateModelWithPara looks up one CoE item per model property
 * name through GetParamterPerDMPropName, reads it as a double through TryGetDoubleFromPara or
 * TryGetDoubleValueInUnit, and in most branches writes the model only when the value differs. The
 * current setters get the maximum configurable current from TcLogic.GetMaxConfigurableCurrent and
 * resolve the object index and subindex with GetIndexSubIndex. They then write through
 * SetValueInStartuplistAndDMCalcCoE, creating the motor's Calc object when it is missing. The
 * public current entry points read the offline parameter list and call TcLogic.SaveStartuplist
 * only after at least one write succeeded.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// The meaning of the result depends on the branch taken. The infeed, regen, energy
        /// management and filter branches return true only when every parameter definition produced
        /// a changed value, so a block whose values already match returns false. The load branch
        /// returns true when any parameter was counted. Only the asynchronous controller branch
        /// sets ret. A load block whose parent is not a DMInverterChannelTypeBlock falls through to
        /// the later type checks.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, WhichValue whichValue)
        {
            bool ret = false;
            // A null or empty list returns false before any block is read or modified.
            if (_parameters == null || _parameters.Count == 0)
            {
                return false;
            }
            // Counts only values that were actually written because they differed. Values that
            // already match are not counted.
            int nSucceedCount = 0;
            //InfeedTypePowerSupplyMains
            if (iparablock is InfeedTypePowerSupplyMains)
            {
                InfeedTypePowerSupplyMains infeedPowMains = (InfeedTypePowerSupplyMains)iparablock;
                // Walks the block's parameter definitions by index. A null definition is skipped
                // and therefore never counted.
                for (int i = 0; i < infeedPowMains.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = infeedPowMains.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        // The direct cast throws InvalidCastException if the lookup returns a
                        // non-CoE item. A null result stays null and the parameter is skipped.
                        CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (coeDataItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                            if (dVal.HasValue)
                            {
                                if (propName == "PowerSupplyType")
                                {
                                    // Only the codes 0, 1 and 2 map to a supply type. Any other
                                    // value, for example 3 or 1.5, leaves NONE, and NONE is then
                                    // written if it differs from the stored type.
                                    MainSupplyType supplyType = MainSupplyType.NONE;
                                    if (dVal == 0) supplyType = MainSupplyType.PHASE_3_AC;
                                    else if (dVal == 1) supplyType = MainSupplyType.PHASE_1_AC;
                                    else if (dVal == 2) supplyType = MainSupplyType.PHASE_1_DC;
                                    if (infeedPowMains.PowerSupplyType != supplyType)
                                    {
                                        infeedPowMains.PowerSupplyType = supplyType;
                                        ++nSucceedCount;
                                    }
                                }
                                else if (propName == "UmainsPhaseErrDetection" || propName == "LongFilterForUmainsPhaseErrDetection")
                                {
                                    // The cast truncates toward zero, so 12.9 becomes 12 before
                                    // the bits are tested.
                                    int rawVal = (int)dVal;
                                    if (propName == "UmainsPhaseErrDetection")
                                    {
                                        // Takes bit 2 inverted: a raw value of 4 or 12 gives 0,
                                        // and a raw value of 0 or 8 gives 1.
                                        int iVal = ((rawVal & 4) >> 2) == 0 ? 1 : 0;
                                        if (infeedPowMains.UmainsPhaseErrDetection != iVal)
                                        {
                                            infeedPowMains.UmainsPhaseErrDetection = iVal;
                                            ++nSucceedCount;
                                        }
                                    }
                                    else if (propName == "LongFilterForUmainsPhaseErrDetection")
                                    {
                                        // Takes bit 3 unchanged: a raw value of 12 or 8 gives 1,
                                        // and a raw value of 4 gives 0.
                                        int iVal = ((rawVal & 8) >> 3);
                                        if (infeedPowMains.LongFilterForUmainsPhaseErrDetection != iVal)
                                        {
                                            infeedPowMains.LongFilterForUmainsPhaseErrDetection = iVal;
                                            ++nSucceedCount;
                                        }
                                    }
                                }
                                else
                                {
                                    // The value is written and counted only when
                                    // HasMinimalDifference returns false for the stored and the
                                    // read value.
                                    if (!Extra.HasMinimalDifference(
                                        infeedPowMains.GetParameter(paradef.propertyName), dVal.Value))
                                    {
                                        infeedPowMains.SetParameter(paradef.propertyName, dVal.Value);
                                        ++nSucceedCount;
                                    }
                                }
                            }
                        }
                    }
                }
                // True only if the number of changed values equals the number of definitions.
                return nSucceedCount == infeedPowMains.NrOfParameters;
            }
            // Regen
            if (iparablock is RegenTypePowerSupplyMains)
            {
                // Works like the infeed branch, but the supply type comes from a differently named
                // property and no bit fields are extracted.
                RegenTypePowerSupplyMains regenPowMains = (RegenTypePowerSupplyMains)iparablock;
                for (int i = 0; i < regenPowMains.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = regenPowMains.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (coeDataItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                            if (dVal.HasValue)
                            {
                                if (propName == "PowerSupplyRegeneratorPowerSupplyType")
                                {
                                    MainSupplyType supplyType = MainSupplyType.NONE;
                                    if (dVal == 0) supplyType = MainSupplyType.PHASE_3_AC;
                                    else if (dVal == 1) supplyType = MainSupplyType.PHASE_1_AC;
                                    else if (dVal == 2) supplyType = MainSupplyType.PHASE_1_DC;
                                    if (regenPowMains.PowerSupplyType != supplyType)
                                    {
                                        regenPowMains.PowerSupplyType = supplyType;
                                        ++nSucceedCount;
                                    }
                                }
                                else
                                {
                                    if (!Extra.HasMinimalDifference(
                                        regenPowMains.GetParameter(paradef.propertyName), dVal.Value))
                                    {
                                        regenPowMains.SetParameter(paradef.propertyName, dVal.Value);
                                        ++nSucceedCount;
                                    }
                                }
                            }
                        }
                    }
                }
                // As in the infeed branch, any value that was unchanged or missing makes the
                // result false.
                return nSucceedCount == regenPowMains.NrOfParameters;
            }
            // RegenEnergyManagementType
            if (iparablock is RegenEnergyManagementType)
            {
                RegenEnergyManagementType regenEnergyManagement = (RegenEnergyManagementType)iparablock;
                for (int i = 0; i < regenEnergyManagement.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = regenEnergyManagement.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        // UmainsPeakVoltage has no parameter of its own. It is derived from the
                        // regenerator's mains voltage and its positive tolerance.
                        if (propName == "UmainsPeakVoltage")
                        {
                            CoEDataItem coeDataItemVRms = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "PowerSupplyRegeneratorMainVoltage");
                            CoEDataItem coeDataItemUTolerancePositive = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "PowerSupplyRegeneratorUTolerancePositive");
                            // If either source item is missing, the peak voltage is neither
                            // updated nor counted, so the branch cannot return true.
                            if (coeDataItemVRms != null && coeDataItemUTolerancePositive != null)
                            {
                                double? dValUmain = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItemVRms, whichValue, TcLogic.CurrentCulture, false);
                                double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItemUTolerancePositive, whichValue, TcLogic.CurrentCulture, false);
                                if (dValUmain.HasValue && dVal.HasValue)
                                {
                                    // Peak = Urms * (1 + tolerance% / 100) * √2. For example, 400
                                    // with a 10 % tolerance gives 400 * 1.1 * 1.41421 ≈ 622.25.
                                    double dUmainsPeakVoltage = dValUmain.Value * (1.0 + (dVal.Value / 100.0)) * Math.Sqrt(2);
                                    if (!Extra.HasMinimalDifference(regenEnergyManagement.GetParameter(paradef.propertyName), dUmainsPeakVoltage))
                                    {
                                        regenEnergyManagement.SetParameter(paradef.propertyName, dUmainsPeakVoltage);
                                        ++nSucceedCount;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Every other parameter is copied one to one, with the same change
                            // test as the other branches.
                            CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                            if (coeDataItem != null)
                            {
                                double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, false);
                                if (dVal.HasValue)
                                {
                                    if (!Extra.HasMinimalDifference(
                                        regenEnergyManagement.GetParameter(paradef.propertyName), dVal.Value))
                                    {
                                        regenEnergyManagement.SetParameter(paradef.propertyName, dVal.Value);
                                        ++nSucceedCount;
                                    }
                                }
                            }
                        }
                    }
                }
                return nSucceedCount == regenEnergyManagement.NrOfParameters;
            }
            // InverterChannelTypeBlockLoad
            if (iparablock is InverterChannelTypeBlockLoad)
            {
                InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
                // Only loads that belong to an inverter channel block are handled here. Other
                // loads reach no return in this branch.
                if (load.Parent is DMInverterChannelTypeBlock)
                {
                    for (int i = 0; i < load.NrOfParameters; i++)
                    {
                        ParameterDefinition paradef = load.GetParameterDefinition((uint)i);
                        if (paradef != null)
                        {
                            string propName = paradef.propertyName;
                            CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                            if (coeDataItem != null)
                            {
                                double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                if (dVal.HasValue)
                                {
                                    if (propName == "LoadInertiaMass")
                                    {
                                        // The comparison uses the unrounded value, but the stored
                                        // value is rounded to five decimals.
                                        if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dVal.Value))
                                        {
                                            load.LoadInertiaMass = Math.Round(dVal.Value, 5);
                                            ++nSucceedCount;
                                        }
                                    }
                                    else if(propName == "MaxApplicationTorqueForce")
                                    {
                                        // The rated torque is read directly as its set value, so
                                        // whichValue does not apply to it.
                                        CoEDataItem coeDataItemMotorRatedTorque = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MotorRatedTorque");
                                        if (coeDataItemMotorRatedTorque != null)
                                        {
                                            double? dMotorRatedTorque = coeDataItemMotorRatedTorque.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                            // A missing or non-positive rated torque skips the
                                            // parameter, so it is neither written nor counted.
                                            if (dMotorRatedTorque.HasValue && dMotorRatedTorque.Value > 0)
                                            {
                                                // The read value is a percentage of the rated
                                                // torque. For example, a rated torque of 2 with 150
                                                // % gives 3.
                                                double dMultyplyValue = dMotorRatedTorque.Value * dVal.Value / 100.0;
                                                if (!Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, dMultyplyValue))
                                                {
                                                    load.MaxApplicationTorqueForce = dMultyplyValue;
                                                    ++nSucceedCount;
                                                }
                                            }
                                        }
                                    }
                                    else if (propName == "MaxApplicationSpeed")
                                    {
                                        double dOutVal = dVal.Value;
                                        // For rotary motors the read value is treated as
                                        // revolutions per minute and converted to SI. For example,
                                        // 3000 rpm becomes about 314.15927 after rounding to five
                                        // decimals. Non-rotary values are used as read.
                                        if(load.IsMotorRotary)
                                        {
                                            dOutVal = Math.Round((new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute)).ConvertToSI(dVal.Value), 5);
                                        }
                                        if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, dOutVal, 3))
                                        {
                                            load.MaxApplicationSpeed = dOutVal;
                                            ++nSucceedCount;
                                        }
                                    }
                                    else if (propName == DriveManagerParaNames.GearRatioLoadSide || 
                                      propName == DriveManagerParaNames.GearRatioMotorSide)
                                    {
                                        // The modulo storage value decides whether the gear ratio
                                        // is applied. It is truncated to int, so a value between 0
                                        // and 1 counts as off.
                                        CoEDataItem itModulo = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_DataStorage);
                                        double? moduloValue = itModulo != null ? await TryGetDoubleFromPara(TcLogic.Startuplist, itModulo, whichValue, TcLogic.CurrentCulture) : null;
                                        if (moduloValue.HasValue && (int)moduloValue.Value > 0)
                                        {
                                            // The gear ratio is truncated to int before it is
                                            // stored.
                                            int outVal = (int)dVal.Value;
                                            load.SetIntParameter(propName, outVal);
                                        }
                                        // The gear ratio parameters are counted whether or not
                                        // they were written.
                                        ++nSucceedCount;
                                    }
                                }
                            }
                        }
                    }
                    // Any counted parameter makes the load update successful.
                    return nSucceedCount > 0;
                }
            }
            // ControllerFilter
            if (iparablock is ControllerFilter)
            {
                ControllerFilter filter = iparablock as ControllerFilter;
                for (int i = 0; i < filter.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = filter.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        // Filter parameters are keyed by the property name with the filter Id
                        // appended. For example, Id 2 looks up the name followed by "2".
                        CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id.ToString());
                        if (coeDataItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                            if (dVal.HasValue)
                            {
                                if (propName == DriveManagerParaNames.Filter_Type_n)
                                {
                                    // Values are truncated before mapping, so 2.7 selects
                                    // PhaseCorrection1stOrder. Codes 1 to 5 select a filter type,
                                    // and any other code, 0 included, selects NoFilter.
                                    ControllerFilterType newFilterType = ControllerFilterType.NoFilter;
                                    if (((int)dVal.Value) == 1) newFilterType = ControllerFilterType.LowPass1stOrder;
                                    if (((int)dVal.Value) == 2) newFilterType = ControllerFilterType.PhaseCorrection1stOrder;
                                    if (((int)dVal.Value) == 3) newFilterType = ControllerFilterType.LowPass2ndOrder;
                                    if (((int)dVal.Value) == 4) newFilterType = ControllerFilterType.PhaseCorrection2ndOrder;
                                    if (((int)dVal.Value) == 5) newFilterType = ControllerFilterType.Notch;
                                    if (filter.FilterType != newFilterType)
                                    {
                                        filter.FilterType = newFilterType;
                                        ++nSucceedCount;
                                    }
                                }
                                else
                                {
                                    if (!Extra.HasMinimalDifference(
                                        filter.GetParameter(paradef.propertyName), dVal.Value))
                                    {
                                        filter.SetParameter(paradef.propertyName, dVal.Value);
                                        ++nSucceedCount;
                                    }
                                }
                            }
                        }
                    }
                }
                // True only when every filter parameter, the filter type included, changed.
                return nSucceedCount == filter.NrOfParameters;
            }
            // ModuloType
            if (iparablock is DriveModuloType)
            {
                DriveModuloType modulo = (DriveModuloType)iparablock;
                // Keeps the maximum position range item so that its default value can be checked
                // after the loop.
                CoEDataItem coeDataItemUpperLimit = null;
                for (int i = 0; i < modulo.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = modulo.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (coeDataItem != null)
                        {
                            // When actual values are requested, the item is uploaded from the
                            // drive first. The value below is still read as the set value.
                            if (whichValue == WhichValue.ActValue)
                            {
                                await TcLogic.UploadParameter(coeDataItem);
                            }
                            if (propName == DriveManagerParaNames.Modulo_MaxPositionRange)
                            {
                                coeDataItemUpperLimit = coeDataItem;
                            }
                            double? dVal = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                            if (dVal.HasValue)
                            {
                                int value = (int)dVal.Value;
                                // Each modulo value is truncated to int and stored without a
                                // change test or count.
                                modulo.SetIntParameter(propName, value);
                            }
                        }
                    }
                }
                // The derived modulo fields are set only when the upper limit item exists and has
                // a default value.
                if (coeDataItemUpperLimit != null && coeDataItemUpperLimit.TryGetDoubleValueInUnit(WhichValue.DefaultValue, TcLogic.CurrentCulture) != null)
                {
                    // Modulo is on whenever the storage value truncates to a non-zero integer.
                    modulo.IsModuloOn = (uint)(int)modulo.ModuloDataStorage != 0;
                    // The range is inclusive at both ends. For example, a minimum of 0 and a
                    // maximum of 359 give a modulo value of 360.
                    modulo.ModuloValue = ((double)modulo.MaxPosRangeLimit - (double)modulo.MinPosRangeLimit) + 1;
                }
            }
            // PositionOffsetType
            if (iparablock is PositionOffsetType)
            {
                PositionOffsetType posOffset = (PositionOffsetType)iparablock;
                for (int i = 0; i < posOffset.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = posOffset.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        // Position offset parameters are keyed by the property name with the
                        // feedback Id appended.
                        string propName = string.Format(
                            "{0}{1}",
                            paradef.propertyName,
                            posOffset.FeedbackId
                            );
                        CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (coeDataItem != null)
                        {
                            if (whichValue == WhichValue.ActValue)
                            {
                                await TcLogic.UploadParameter(coeDataItem);
                            }
                            double? dVal = null;
                            // The online storage and value parameters are uploaded again and read
                            // as actual values. All other offset parameters use their set value.
                            if (paradef.propertyName == DriveManagerParaNames.PositionOffset_Storage_Online_n || paradef.propertyName == DriveManagerParaNames.PositionOffset_Value_Online_n)
                            {
                                await TcLogic.UploadParameter(coeDataItem);
                                dVal = coeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                            }
                            else
                            {
                                dVal = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                            }
                            if (dVal.HasValue)
                            {
                                // The parameter type decides whether an integer (truncated) or a
                                // floating point value is stored. Other types are ignored.
                                if (paradef.paramType == ParameterDefinition.ParameterType.INTERGER)
                                {
                                    posOffset.SetIntParameter(paradef.propertyName, (int)dVal.Value);
                                }
                                if (paradef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                                {
                                    posOffset.SetParameter(paradef.propertyName, dVal.Value);
                                }
                            }
                        }
                    }
                }
            }
            // ControllerTypeAsynchron
            if (iparablock is ControllerTypeAsynchron)
            {
                ControllerTypeAsynchron controlAsynchron = iparablock as ControllerTypeAsynchron;
                for (int i = 0; i < controlAsynchron.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = controlAsynchron.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (coeDataItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                            if (dVal.HasValue)
                            {
                                // Values are truncated to int and set as object parameters. ret
                                // becomes true as soon as one value could be read.
                                iparablock.SetObjectParameter(propName, (int)dVal.Value);
                                ret = true;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Only inverter channel nodes are handled. Any other node returns null. The frequency code
        /// is read from the offline parameter list.
        /// </summary>
        internal Privalix.TcDriveCommon.Unit.MDDouble GetChannelConfiguredPWMFrequency(IDriveTree drvTree)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                return GetChannelConfiguredPWMFrequency(drvChannel, _parameters);
            }
            return null;
        }

        private Privalix.TcDriveCommon.Unit.MDDouble GetChannelConfiguredPWMFrequency(DMInverterChannelType drvChannel, List<ParaData> _parameters)
        {
            if (drvChannel != null)
            {
                // The configured code is truncated and mapped: 0 gives 8 kHz, 1 gives 16 kHz and 2
                // gives 4 kHz. Any other code, or a missing value, returns null.
                double? dVal = TcLogic.TryGetDoubleValueInUnit(drvChannel, _parameters, WhichValue.SetValue, "ConfiguredChannelPWMFrequency");
                if(dVal.HasValue)
                {
                    int iVal = (int)dVal.Value;
                    double? dFrequency = null;
                    if(iVal == 0) { dFrequency = 8; }
                    if (iVal == 1) { dFrequency = 16; }
                    if (iVal == 2) { dFrequency = 4; }
                    if (dFrequency.HasValue)
                    {
                        return new Privalix.TcDriveCommon.Unit.MDDouble(dFrequency.Value, (new Privalix.TcDriveCommon.Unit.FrequencyUnit(Privalix.TcDriveCommon.Unit.FrequencyUnit.FrequencyUnitEnum.kHz)));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works only on the first block of a channel whose motor has a synchronous or an
        /// asynchronous database. The startup list is saved only when at least one current was
        /// written. In every other case the method returns false.
        /// </summary>
        public bool SetChannelContinousAndPeakCurrent(IDriveTree drvTree, MainSupplyType mainSupplyType, Privalix.TcDriveCommon.Unit.MDDouble umains, bool compareOldCurrent)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                int blockIndex = 0;
                DMInverterChannelTypeBlock workBlock = drvChannel.Block != null && drvChannel.Block.Count > blockIndex ? drvChannel.Block[blockIndex] : null;
                if (workBlock != null && workBlock.Motor != null)
                {
                    if ((workBlock.Motor.SynchronAcMotorDatabase != null)
                        || (workBlock.Motor.AsynchronAcMotorDatabase != null))
                    {
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        if (SetChannelContinousAndPeakCurrent(drvChannel, workBlock, _parameters, 
                            mainSupplyType, 
                            umains,
                            compareOldCurrent))
                        {
                            TcLogic.SaveStartuplist(false, false);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs two passes: pass 0 handles the rated current and pass 1 the peak current. Each pass
        /// computes its own maximum and object address. considerIpeakToIn defaults to false for
        /// callers that omit it.
        /// </summary>
        private bool SetChannelContinousAndPeakCurrent(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock, List<ParaData> _parameters, 
            MainSupplyType mainSupplyType,
            Privalix.TcDriveCommon.Unit.MDDouble umains,
            bool compareOldCurrent,
            bool considerIpeakToIn = false)
        {
            int successfullyModifyCount = 0;
            for (int iSetting = 0; iSetting < 2; iSetting++)
            {
                double? dResultVal = null;
                Tuple<int, int> indexSubIndex = null;
                if (iSetting == 0)
                {
                    dResultVal = TcLogic.GetMaxConfigurableCurrent(drvChannel, 
                        workBlock, 
                        CurrentSettingType.In, 
                        mainSupplyType,
                        umains,
                        DefaultSynDrvIpeakToIn,
                        considerIpeakToIn);
                    indexSubIndex = GetIndexSubIndex(drvChannel, TcLogic.ProtocalType, "ConfiguredChannelRatedCurrent", drvChannel.ChnId);
                }
                else if (iSetting == 1)
                {
                    dResultVal = TcLogic.GetMaxConfigurableCurrent(drvChannel, 
                        workBlock, 
                        CurrentSettingType.Ipeak, 
                        mainSupplyType,
                        umains,
                        DefaultSynDrvIpeakToIn,
                        considerIpeakToIn);
                    indexSubIndex = GetIndexSubIndex(drvChannel, TcLogic.ProtocalType, "ConfiguredChannelPeakCurrent", drvChannel.ChnId);
                }
                // A pass is skipped when no maximum could be computed, no address was found, or
                // the address has no CoE item in the list.
                if (dResultVal.HasValue && indexSubIndex != null)
                {
                    CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, indexSubIndex.Item1, indexSubIndex.Item2);
                    if (coeDataItem != null)
                    {
                        double? dVal = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                        // With compareOldCurrent, a positive existing value at or below the
                        // maximum is kept. For example, with a maximum of 8 an existing 5 stays
                        // and an existing 10 is replaced by 8. A zero existing value is always
                        // replaced.
                        if (compareOldCurrent && dVal.HasValue && (dVal.Value > double.Epsilon) && (dVal.Value <= dResultVal.Value))
                        {
                            // don't change
                        }
                        else
                        {
                            // The Calc object and its CoE part are created on first use so that
                            // the write has a target.
                            if (workBlock.Motor.Calc == null)
                            {
                                workBlock.Motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                            }
                            // The value is formatted with the same culture that is used to parse
                            // values elsewhere in this class.
                            string strVal = dResultVal.Value.ToString(TcLogic.CurrentCulture);
                            if (SetValueInStartuplistAndDMCalcCoE(workBlock.Motor.Calc.CoE, TcLogic.Startuplist, _parameters,
                                indexSubIndex.Item1, indexSubIndex.Item2, strVal))
                            {
                                successfullyModifyCount++;
                            }
                        }
                    }
                }
            }
            // True when either the rated current or the peak current was written.
            return successfullyModifyCount > 0;
        }

        /// <summary>
        /// Derives a value for one object entry of the channel from the drive's rated current. It
        /// returns false when the entry is missing or no positive current is found.
        /// </summary>
        private bool SetChannelMaximalTotalEarthLeakageCurrent(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock, List<ParaData> _parameters)
        {
            bool ret = false;
            // The index advances by 1024 per channel. Channel 0 uses 12867 and channel 1 uses
            // 13891, both with subindex 7.
            int index = 12867 + 1024 * drvChannel.ChnId;
            int subIndex = 0x7;
            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, index, subIndex);
            if (coeDataItem != null)
            {
                TcDMDrive rootDrive = IDriveTreeHelper.GetRootDMDrive(drvChannel);
                int bloackIdx = 0;
                // The database lookup always uses block 0, 400 V and a three-phase AC supply,
                // independent of workBlock and the actual mains.
                MDDouble mainVoltage = new MDDouble(400.0, new VoltageUnit());
                bool mainSupplyIsDC = false;
                MDDouble currVal = TwinCATLogic.LookupChannelCurrentInDatabase(
                    rootDrive,
                    bloackIdx,
                    CurrentSettingType.In,
                    MainSupplyType.PHASE_3_AC,
                    mainVoltage, null, null, mainSupplyIsDC);
                if (currVal != null && currVal.ValueInSI > double.Epsilon)
                {
                    if (workBlock.Motor.Calc == null)
                    {
                        workBlock.Motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                    }
                    // 0.8 / √16 is 0.2, so a rated current of 10 A gives 2.
                    double vVal = 0.8 / Math.Sqrt(16) * currVal.ValueInSI;
                    ret = SetValueInStartuplistAndDMCalcCoE(workBlock.Motor.Calc?.CoE, TcLogic.Startuplist, _parameters,
                        index, subIndex, vVal.ToString(TcLogic.CurrentCulture));
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes a caller-supplied rated or peak current only when it does not exceed the computed
        /// maximum. The startup list is saved after a successful write. Any exception, for example
        /// nBlock out of range or a null Motor, ends in false.
        /// </summary>
        public bool AdjustConfiguredPeakOrRatedChannelCurrent(DMInverterChannelType drvChannel, int nBlock,
            MainSupplyType mainSupplyType,
            Privalix.TcDriveCommon.Unit.MDDouble umains,
            CurrentSettingType settingType, double dVal)
        {
            try
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                double? dResultVal = TcLogic.GetMaxConfigurableCurrent(drvChannel, workBlock, settingType, 
                    mainSupplyType,
                    umains,
                    DefaultSynDrvIpeakToIn);
                if (dResultVal.HasValue)
                {
                    int successCount = 0;
                    // A requested value above the maximum is not written, and the method then
                    // returns false.
                    if (dVal <= dResultVal.Value)
                    {
                        if (workBlock.Motor.Calc == null)
                        {
                            workBlock.Motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                        }
                        // Only the rated and peak setting types are written. Any other setting
                        // type leaves successCount at zero.
                        if (settingType == CurrentSettingType.In)
                        {
                            double dValue = dVal;
                            Tuple<int, int> indexSubIndex = GetIndexSubIndex(drvChannel, TcLogic.ProtocalType, "ConfiguredChannelRatedCurrent", drvChannel.ChnId);
                            if (SetValueInStartuplistAndDMCalcCoE(workBlock.Motor.Calc.CoE, TcLogic.Startuplist, _parameters,
                                indexSubIndex.Item1, indexSubIndex.Item2, dValue.ToString(TcLogic.CurrentCulture)))
                            {
                                successCount++;
                            }
                        }
                        else if (settingType == CurrentSettingType.Ipeak)
                        {
                            double dValue = dVal;
                            Tuple<int, int> indexSubIndex = GetIndexSubIndex(drvChannel, TcLogic.ProtocalType, "ConfiguredChannelPeakCurrent", drvChannel.ChnId);
                            if (SetValueInStartuplistAndDMCalcCoE(workBlock.Motor.Calc.CoE, TcLogic.Startuplist, _parameters,
                                indexSubIndex.Item1, indexSubIndex.Item2, dValue.ToString(TcLogic.CurrentCulture)))
                            {
                                successCount++;
                            }
                        }
                    }
                    // The startup list is saved only after a successful write, matching
                    // SetChannelContinousAndPeakCurrent.
                    if (successCount > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }
}
