/*
 * Copies parameter values read from an AX5000 drive's SoE parameter list into the drive-model
 * parameter blocks. The public UpdateModelWithPara picks a branch by block type, walks the block's
 * parameter definitions and hands each property name to TryUpdateDMParaWithDrivePara. That method
 * uses GetParamterPerDMPropName to find the matching SoE item, reads it as a double through
 * TcLogic's startup list, converts it where needed and writes it into the block. For most block
 * types a write happens only when the value differs. The channel used for reads comes from the
 * tree node when it is an inverter channel, otherwise channel 0.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using static CalreTra.TcBaseData.Extra;

namespace CalreTra.TcDriveManagerLib
{
  public partial class AX5000TcHelper
    : TcDriveHelperBase, ITcDriveHelper
  {

    /// <summary>
    /// Updates one property of one block from its drive parameter and returns true only when it
    /// wrote something. A missing parameter, an unreadable value or an unhandled block type all
    /// leave the result false. For the mains, load and filter branches, a write happens only when
    /// Extra.HasMinimalDifference returns false for the current and the new value. The modulo,
    /// position-offset and asynchronous-controller branches write whenever a value was read.
    /// </summary>
    private async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, List<ParaData> _parameters, Privalix.TcDriveCommon.Systems.IParameterBlock iparablock, string propName, WhichValue whichValue)
    {
      // Reads always target channel 0 unless the tree node is an inverter channel, in which case
      // its ChnId is used.
      int nChn = 0;
      if (drvTree is DMInverterChannelType)
        nChn = (drvTree as DMInverterChannelType).ChnId;
      bool bRet = false;

      // special handling for special cases

      if (iparablock is InfeedTypePowerSupplyMains)
      {
        InfeedTypePowerSupplyMains infeedPowMains = (InfeedTypePowerSupplyMains)iparablock;
        if (iparablock.HasParameter(propName))
        {
          SoEDataItem para = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
          if (para != null)
          {
            // The value is read through TcLogic.Startuplist using the requested WhichValue; null
            // means it could not be turned into a double and nothing is changed.
            double? dValue = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para, whichValue, true);
            if (dValue.HasValue)
            {
              // special conversion (float to enum) !!!!
              if (propName == "PowerSupplyType")
              {
                // Maps the drive's numeric code to the enum: 0 gives PHASE_3_AC, 1 gives
                // PHASE_1_AC and 2 gives PHASE_1_DC. Any other value, such as 3, falls back to
                // PHASE_3_AC.
                MainSupplyType type = MainSupplyType.PHASE_3_AC;
                if (dValue == 0)
                  type = MainSupplyType.PHASE_3_AC;
                if (dValue == 1)
                  type = MainSupplyType.PHASE_1_AC;
                if (dValue == 2)
                  type = MainSupplyType.PHASE_1_DC;

                if (infeedPowMains.PowerSupplyType != type)
                {
                  infeedPowMains.PowerSupplyType = type;
                  bRet = true;
                }
              }
              else
              {
                // Numeric mains properties are compared with the block's current value before
                // writing, so an unchanged value returns false.
                if (!Extra.HasMinimalDifference(infeedPowMains.GetParameter(propName), dValue.Value))
                {
                  infeedPowMains.SetObjectParameter(propName, dValue.Value);
                  bRet = true;
                }
              }
            }
          }
        }
      }
      else if (iparablock is InverterChannelTypeBlockLoad)
      {
        InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
        if (load.Parent is DMInverterChannelTypeBlock)
        {
          DMInverterChannelTypeBlock dmInverterChnTypeBlock = (DMInverterChannelTypeBlock)load.Parent;
          // A motor model is taken only for the synchronous construction types SyncRot,
          // SyncLinActuator and SyncLin. For any other motor type, or with no motor, every load
          // property returns false.
          DSMotorType motorDSType = (dmInverterChnTypeBlock.Motor != null ? dmInverterChnTypeBlock.Motor.DatabaseType : null);
          SynchronAcMotorModel motorModel = null;
          if ((motorDSType != null) && (motorDSType.ConstructType == ConstrTypeType.SyncRot || motorDSType.ConstructType == ConstrTypeType.SyncLinActuator
          || motorDSType.ConstructType == ConstrTypeType.SyncLin))
            motorModel = dmInverterChnTypeBlock.Motor.SynchronAcMotorDatabase;

          if (iparablock.HasParameter(propName) && motorModel != null)
          {
            if (propName == "MaxApplicationTorqueForce")
            {
              // Both lookups use the channel block's Id as the parameter set. The torque limit is
              // derived from two drive parameters rather than read directly.
              SoEDataItem paraIChr = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredChannelPeakCurrent", (dmInverterChnTypeBlock.Id));
              SoEDataItem paraTfDeviation = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MaxApplicationTorqueForce", (dmInverterChnTypeBlock.Id));
              double? dIdev_peak = null;
              if (paraIChr != null)
                dIdev_peak = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, paraIChr, whichValue, true);
              double? dTorque_limit_rel = null;
              if (paraTfDeviation != null)
                dTorque_limit_rel = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, paraTfDeviation, whichValue, true);

              if (dIdev_peak.HasValue && dTorque_limit_rel.HasValue && motorModel.TorqueForceConstant != null)
              {
                // Torque/force constant times peak current times a percentage limit. For example,
                // 1.5 in SI, 10 and 200 give 1.5 × 10 × 200 / 100 = 30.
                double newVal = motorModel.TorqueForceConstant.ValueInSI * dIdev_peak.Value * dTorque_limit_rel.Value / 100.0;
                if (!Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, newVal))
                {
                  load.MaxApplicationTorqueForce = newVal;
                  bRet = true;
                }
              }
            }
            else
            {
              // Only LoadInertiaMass is renamed: rotary and linear-actuator motors read
              // LoadInertia, and SyncLin motors read LoadMass. All other names pass through
              // unchanged.
              string tempPropName = propName;
              if (motorDSType.ConstructType == ConstrTypeType.SyncRot || motorDSType.ConstructType == ConstrTypeType.SyncLinActuator)
              {
                if (propName == "LoadInertiaMass")
                  tempPropName = "LoadInertia";
              }
              else
              {
                if (propName == "LoadInertiaMass")
                  tempPropName = "LoadMass";
              }

              // Looking up the already-resolved name means GetParamterPerDMPropName goes straight
              // to its index lookup and does not run its own mass/inertia detection.
              SoEDataItem para = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, tempPropName, (dmInverterChnTypeBlock.Id));
              if (para != null)
              {
                double? dDriverValue = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para, whichValue, true);
                if (dDriverValue.HasValue)
                {
                  if (tempPropName == "LoadInertia")
                  {
                    // The inertia value from the drive is divided by 10000, so 25 becomes 0.0025.
                    // The stored value is rounded to 5 decimals, while the comparison uses the
                    // unrounded value.
                    double dValI = dDriverValue.Value / 10000.0;
                    if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dValI))
                    {
                      load.LoadInertiaMass = Math.Round(dValI, 5);
                      bRet = true;
                    }
                  }
                  else if (tempPropName == "LoadMass")
                  {
                    if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dDriverValue.Value))
                    {
                      load.LoadInertiaMass = Math.Round(dDriverValue.Value, 5);
                      bRet = true;
                    }
                  }
                  else if (tempPropName == "MaxApplicationSpeed")
                  {
                    double dSpeedLmt = dDriverValue.Value;
                    // By the SoE IDN layout, bit 15 clear marks an S parameter and the low 12 bits
                    // hold the number. The conversion below therefore applies only to S-number
                    // 0x5B, in any parameter set.
                    ushort AdsIdxSpeedLmt = (ushort)para.Index;
                    if (((AdsIdxSpeedLmt & 0x0FFF) == 0x5B) && ((AdsIdxSpeedLmt & 0x8000) == 0))
                    {
                      // we have a Int32 inc/s
                      // get inc/sec from drv value 1073741824 max = ms
                      dSpeedLmt = dDriverValue.Value * 60000 / (((long)int.MaxValue)+1);
                      // in drive inc/sec   <-> 1.073.741.824 max value equals 1ms (so 60000 inc/s == 1rpm)
                      // conversion needs factor 60000 (60s/min * 1000 ms/sec)
                    }

                    // Rotary loads convert the value as rpm to SI. Linear loads convert it to m/s
                    // through the pole pair length when that length is positive; otherwise the
                    // value is used as it is.
                    double dSpLmt = dSpeedLmt;
                    if (load.IsMotorRotary)
                    {
                      dSpLmt = Math.Round(new Privalix.TcDriveCommon.Unit.AngularSpeedUnit(Privalix.TcDriveCommon.Unit.AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertToSI(dSpeedLmt), 5);
                    }
                    else if (motorModel.PolePairLength.ValueInSI > 0)
                    {
                      double? dRes = ConvertRpmToMperS(motorModel.PolePairLength.ValueInSI, dSpeedLmt);
                      dSpLmt = dRes.Value;
                    }

                    // This comparison passes an extra argument of 3 to HasMinimalDifference,
                    // unlike the other comparisons in this method.
                    if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, dSpLmt, 3))
                    {
                      load.MaxApplicationSpeed = dSpLmt;
                      bRet = true;
                    }
                  }
                }
              }
            }
          }
        }
      }
      else if (iparablock is ControllerFilter)
      {
        ControllerFilter filter = iparablock as ControllerFilter;
        if (iparablock.HasParameter(propName))
        {
          // Filter parameters are looked up under the property name with the filter Id appended,
          // always in parameter set 0. For example, filter Id 2 looks up the name plus "2".
          SoEDataItem para = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id.ToString(), 0);
          if (para != null)
          {
            double? dValue = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para, whichValue, true);
            if (dValue.HasValue)
            {
              if (propName == DriveManagerParaNames.Filter_Type_n)
              {
                // The value is cast to int, so fractions are truncated; 2.9 becomes 2, which is
                // PhaseCorrection1stOrder. 1 to 5 map to the filter types in order, and any other
                // value gives NoFilter.
                ControllerFilterType type = ControllerFilterType.NoFilter;
                if ((int)dValue.Value == 1)
                  type = ControllerFilterType.LowPass1stOrder;
                if ((int)dValue.Value == 2)
                  type = ControllerFilterType.PhaseCorrection1stOrder;
                if ((int)dValue.Value == 3)
                  type = ControllerFilterType.LowPass2ndOrder;
                if ((int)dValue.Value == 4)
                  type = ControllerFilterType.PhaseCorrection2ndOrder;
                if ((int)dValue.Value == 5)
                  type = ControllerFilterType.Notch;

                if (filter.FilterType != type)
                {
                  filter.FilterType = type;
                  bRet = true;
                }
              }
              else
              {
                // Other filter properties are written only when they differ from the block's
                // current value.
                if (!Extra.HasMinimalDifference(filter.GetParameter(propName), dValue.Value))
                {
                  filter.SetObjectParameter(propName, dValue.Value);
                  bRet = true;
                }
              }
            }
          }
        }
      }
      else if (iparablock is DriveModuloType)
      {
          DriveModuloType modulo = (DriveModuloType)iparablock;
          if (iparablock.HasParameter(propName))
          {
              SoEDataItem para = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
              if (para != null)
              {
                  double? dValue = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para, whichValue, true);
                  if (dValue.HasValue)
                  {
                      // The nullable value is passed as it is, and the write counts as an update
                      // even if the value is unchanged.
                      modulo.SetObjectParameter(propName, dValue);
                      bRet = true;
                  }
              }
          }
      }
      else if (iparablock is PositionOffsetType)
      {
          var ap = (PositionOffsetType)iparablock;
          if (iparablock.HasParameter(propName))
          {
              // Offset parameters are looked up by property name plus the block's FeedbackId, in
              // parameter set 0.
              SoEDataItem para = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + ap.FeedbackId, 0);
              if (para != null)
              {
                  if (whichValue == WhichValue.ActValue)
                  {
                      // When actual values are requested, the parameter is uploaded from the drive
                      // before reading.
                      await TcLogic.UploadParameter(para, nChn);
                  }
                  double? value = null;

                  // the two parameters require an online upload + the n_act
                  if (propName == DriveManagerParaNames.PositionOffset_Storage_Online_n || propName == DriveManagerParaNames.PositionOffset_Value_Online_n)
                  {
                      // The two online offset properties are always uploaded and read as actual
                      // values, whatever whichValue says. All others are read as set values in the
                      // current culture.
                      await TcLogic.UploadParameter(para, nChn);
                      value = para.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                  }
                  else
                  {
                      value = para.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                  }

                  if (value != null)
                  {
                      iparablock.SetObjectParameter(propName, value);
                      bRet = true;
                  }
              }
          }
      }
      else if (iparablock is ControllerTypeAsynchron)
      {
          var ctrl = iparablock as ControllerTypeAsynchron;

          if (iparablock.HasParameter(propName))
          {
              SoEDataItem para = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, ctrl.Id);
              if (para != null)
              {
                  double? value = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para, whichValue, true);
                  if (value.HasValue)
                  {
                      // Controller values are truncated to int before being written, so 3.7 is
                      // stored as 3.
                      iparablock.SetObjectParameter(propName, (int)value.Value);
                      bRet = true;
                  }
              }
          }
      }

      return bRet;
    }


    /// <summary>
    /// Uses TcLogic's offline parameter list as the source and defers to the list-taking overload.
    /// </summary>
    public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, IParameterBlock iparablock, WhichValue whichValue)
    {
      List<ParaData> lAds = TcLogic.GetOfflineParameterlist();
      return await UpdateModelWithPara(drvTree, lAds, iparablock, whichValue);
    }

    // copy the parameter data to the driver model ... could be changed?!
    public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, WhichValue whichValue)
    {
      // Same channel selection as TryUpdateDMParaWithDrivePara.
      int nChn = 0;
      if (drvTree is DMInverterChannelType)
        nChn = (drvTree as DMInverterChannelType).ChnId;

      bool bRet = false;

      // A null or empty list returns false before any block is touched.
      if (_parameters == null || _parameters.Count == 0)
      {
        return false;
      }

      // now we should have a para list for the modell

      int nSucceedCount = 0;
      if (iparablock is InfeedTypePowerSupplyMains)
      {
        InfeedTypePowerSupplyMains infeedPowMains = (InfeedTypePowerSupplyMains)iparablock;

        ParameterDefinition pdef = null;

        // Each non-null parameter definition is updated by its property name. nSucceedCount counts
        // only the calls that actually changed the model.
        for (int i = 0; i < infeedPowMains.NrOfParameters; i++)
        {
          pdef = infeedPowMains.GetParameterDefinition((uint)i);
          if (pdef == null)
            continue;
          string propName = pdef.propertyName;

          if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue))
            nSucceedCount++;
        }

        // True only when every defined parameter changed. A null definition or one value that
        // already matches makes it false, even though the other values were written.
        bRet = nSucceedCount == infeedPowMains.NrOfParameters;
      }
      else if (iparablock is InverterChannelTypeBlockLoad)
      {
        InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
        if (load.Parent is DMInverterChannelTypeBlock)
        {
          DMInverterChannelTypeBlock dmInverterChnTypeBlock = (DMInverterChannelTypeBlock)load.Parent;
          DSMotorType motorDSType = (dmInverterChnTypeBlock.Motor != null ? dmInverterChnTypeBlock.Motor.DatabaseType : null);
          SynchronAcMotorModel motorModel = null;
          // Here any motor database type is enough to enter the loop. The per-property update
          // still returns false unless the construction type is synchronous.
          if (motorDSType != null)
            motorModel = dmInverterChnTypeBlock.Motor.SynchronAcMotorDatabase;
          if (motorModel != null)
          {

            ParameterDefinition pdef = null;

            for (int i = 0; i < load.NrOfParameters; i++)
            {
              pdef = load.GetParameterDefinition((uint)i);
              if (pdef == null)
                continue;
              string propName = pdef.propertyName;

              if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue))
                nSucceedCount++;
            }

            // For loads, one changed property is enough to return true.
            bRet = nSucceedCount > 0;
          }
        }
      }
      else if (iparablock is ControllerFilter)
      {
        ControllerFilter filter = iparablock as ControllerFilter;

        ParameterDefinition pdef = null;

        for (int i = 0; i < filter.NrOfParameters; i++)
        {
          pdef = filter.GetParameterDefinition((uint)i);
          if (pdef == null)
            continue;
          string propName = pdef.propertyName;

          if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue))
            nSucceedCount++;
        }

        // As for the mains block, true only when every filter parameter changed.
        bRet = nSucceedCount == filter.NrOfParameters;
      }
      else if (iparablock is DriveModuloType)
      {
        DriveModuloType modulo = (DriveModuloType)iparablock;

        ParameterDefinition pdef = null;

        // Values are still copied for this block type, but bRet is not set in this branch, so the
        // method returns false.
        for (int i = 0; i < modulo.NrOfParameters; i++)
        {
          pdef = modulo.GetParameterDefinition((uint)i);
          if (pdef == null)
            continue;
          string propName = pdef.propertyName;

          if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue))
            nSucceedCount++;
        }
      }
      else if (iparablock is PositionOffsetType)
      {
        PositionOffsetType posOffset = (PositionOffsetType)iparablock;

        ParameterDefinition pdef = null;

        // Each property is read here, including the online ones that trigger an upload from the
        // drive.
        for (int i = 0; i < posOffset.NrOfParameters; i++)
        {
          pdef = posOffset.GetParameterDefinition((uint)i);
          if (pdef == null)
            continue;
          string propName = pdef.propertyName;

          if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue))
            nSucceedCount++;
        }
      }
      else if (iparablock is ControllerTypeAsynchron)
      {
        var ctrlAsynchon = iparablock as ControllerTypeAsynchron;

        ParameterDefinition pdef = null;

        // Values are copied as truncated integers; as with the modulo branch, the return value
        // stays false.
        for (int i = 0; i < ctrlAsynchon.NrOfParameters; i++)
        {
          pdef = ctrlAsynchon.GetParameterDefinition((uint)i);
          if (pdef == null)
            continue;
          string propName = pdef.propertyName;

          if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue))
            nSucceedCount++;
        }

      }

      return bRet;
    }


    /// <summary>
    /// Resolves a model property name to an SoE item in the list and returns null when no index
    /// path is known. The mass/inertia property names are redirected by the motor's construction
    /// type.
    /// </summary>
    public ParaData GetParamterPerDMPropName(IDriveTree drvTree, List<ParaData> _parameters, string propName, int nParaSet = 0)
    {
      if (propName == "LoadInertiaMass" || propName == "MotorInertiaMass")
      {
        // need to check the motor Data type first

        int nChn = (drvTree as DMInverterChannelType).ChnId;
        // Builds the IDN string from the parameter set, so nParaSet 1 gives "P-1-0050". That
        // item's set value is what decides between mass and inertia.
        SoEData data_0050 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0050", nParaSet)), null);
        bool bMass = true;
        bool bInertia = true;
        // bMass and bInertia are out parameters, so the values assigned just above are always
        // overwritten. Only bMass is used below.
        GetMotorConstructionTypeFromPara(data_0050, nChn, WhichValue.SetValue, TcLogic.CurrentCulture, out bMass, out bInertia);

        if (propName == "LoadInertiaMass")
        {
          // as default in our DB we have a load inertia
          if (!bMass)
          {
            // Recursing with LoadMass or LoadInertia takes the else branch, so the recursion is
            // one level deep.
            return GetParamterPerDMPropName(drvTree, _parameters, "LoadMass", nParaSet);
          }
          else
          {
            return GetParamterPerDMPropName(drvTree, _parameters, "LoadInertia", nParaSet);
          }
        }
        // Same choice for the motor: MotorMass when the data does not indicate mass-based
        // construction, otherwise MotorInertia.
        if (propName == "MotorInertiaMass")
        {
          // as default in our DB we have a motor inertia
          if (!bMass)
          {
            return GetParamterPerDMPropName(drvTree, _parameters, "MotorMass", nParaSet);
          }
          else
          {
            return GetParamterPerDMPropName(drvTree, _parameters, "MotorInertia", nParaSet);
          }
        }
      }
      else
      {
        // Other names are mapped to an index and sub-item path for the parameter set. A null
        // mapping falls through to return null.
        Tuple<ushort, string> indexSubItemPath = GetIndexSubItemPath(drvTree, propName, nParaSet);
        if (indexSubItemPath != null)
        {
          return LookupSoEDataItem(_parameters, indexSubItemPath.Item1, indexSubItemPath.Item2);
        }
      }
      return null;
    }
  }
}
