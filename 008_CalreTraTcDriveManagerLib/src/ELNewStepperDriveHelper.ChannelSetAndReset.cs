using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Members of the stepper helper that its other parts and ITcDriveHelper call: parameters by
    /// property name, motor and feedback set and reset, operation mode, position resolution and
    /// digital inputs. The objects of a channel lie one channel offset apart (GetIndexSubIndex).
    /// </summary>
    public partial class ELNewStepperDriveHelper
    {
        public ParaData GetParamterPerDMPropName(IDriveTree drvTree, List<ParaData> _parameters, string dmParaName, int nBlock = 0)
        {
            Tuple<int, int> addr = _parameters != null ? GetIndexSubIndex(drvTree, TcLogic.ProtocalType, dmParaName, drvTree is DMInverterChannelType chn ? chn.ChnId : 0) : null;
            return addr != null ? LookupCoEDataItem(_parameters, addr.Item1, addr.Item2) : null;
        }

        /// <summary>
        /// Configures the channel for the stepper motor of the block: data sheet values, motor
        /// data and velocity control. Error codes: 0x207 no motor, 256 no data sheet, 258 no data
        /// sheet parameters, 517 construction not supported, 518 no stepper motor model.
        /// </summary>
        public long SetChannelMotor(IDriveTree drvTree, int nBlock, MainSupplyType mainSupplyType, MDDouble uMainForDeviceCurrent, MDDouble uMainForMotorSpeed)
        {
            if (!(drvTree is DMInverterChannelType dmChannel))
                return 1;
            DMInverterChannelTypeBlock workBlock = dmChannel.Block[nBlock];
            DMMotorType motor = workBlock?.Motor;
            if (motor == null)
                return 0x0207;
            if (motor.DatabaseType == null)
                return 256;
            if (motor.DatabaseParameters == null)
                return 258;
            MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(TcLogic.ProtocalType, motor.DatabaseType.ConstructType, dmChannel.ChnId);
            if (dsMapping == null)
                return 517;
            RotaryStepperMotorModel motorModel = motor.RotaryStepperMotorDatabase;
            if (motorModel == null)
                return 518;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            Startuplist startuplist = TcLogic.Startuplist;
            if (startuplist == null)
                return 1;
            MappingParaDataWithMotorDatasheet(_parameters, startuplist, motor.DatabaseParameters, dsMapping);
            motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
            SetCalMotorDataPara(dmChannel, motor.Calc.CoE, motor, motorModel, startuplist, _parameters, dsMapping, uMainForMotorSpeed);
            SetVCtrlParameter(dmChannel, motor.Calc.CoE, motorModel, workBlock.Load?.LoadInertiaMass ?? 0, startuplist, _parameters);
            TcLogic.SaveStartuplist(false);
            return 0;
        }

        /// <summary>Gives the motor's data sheet parameters and calculated commands their defaults back (0, 0x208 nothing set, 0x207 no motor).</summary>
        public long ResetChannelMotor(IDriveTree drvTree, int nBlock, bool shouldResetSlot)
        {
            if (!(drvTree is DMInverterChannelType dmChannel) || dmChannel.Block[nBlock]?.Motor == null)
                return 0x0207;
            DMMotorType motor = dmChannel.Block[nBlock].Motor;
            MotorDataSheetMapping dsMapping = motor.DatabaseType != null ? GetMotorDataSheetMapping(TcLogic.ProtocalType, motor.DatabaseType.ConstructType, dmChannel.ChnId) : null;
            return ResetMappedParametersToDefault(dmChannel, dsMapping?.Items.Select(m => m.ParaRef as CoEMappingParaRef), motor.Calc?.CoE);
        }

        /// <summary>
        /// Writes the data sheet values of the block's feedback of that use into its mapped
        /// parameters. Error codes: 0x303 no such feedback, 772 no feedback model, 773 interface
        /// not supported.
        /// </summary>
        public long SetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse)
        {
            if (!(drvTree is DMInverterChannelType dmChannel))
                return 1;
            DMFeedbackType dmFeedback = dmChannel.Block[nBlock]?.Feedback?.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
            if (dmFeedback == null)
                return 0x303;
            FeedbackModel model = dmFeedback.FeedbackDatabaseModel;
            if (model == null || dmFeedback.DatabaseType == null)
                return 772;
            FeedbackDataSheetMapping dsMapping = GetFeedbackDataSheetMapping(TcLogic.ProtocalType, model.AbsolutePositionInterface, model.RelativePositionInterface, feedbackUse, dmFeedback.DatabaseType.IsRotary, dmChannel.ChnId);
            if (dsMapping == null)
                return 773;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            dmFeedback.Calc = new DMCalc() { CoE = new DMCalcCoE() };
            foreach (var mappingItem in dsMapping.Items)
            {
                CoEDataItem item = LookupCoEDataItem(_parameters, mappingItem.ParaRef as CoEMappingParaRef);
                FeedbackParameterType dsPara = dmFeedback.DatabaseParameters?.FirstOrDefault(p => p.Name == mappingItem.DataName);
                string value = dsPara?.Data?.Value ;
                if (item != null && !item.IsReadOnly && value != null && item.SetDisplayValue(WhichValue.SetValue, value, System.Globalization.CultureInfo.InvariantCulture))
                {
                    var cmd = TcLogic.Startuplist.EnsureCoEInitCmd(item).Item1;
                    if (cmd != null)
                        EnsureCopiedInitCmdInCalCoE(dmFeedback.Calc.CoE, cmd);
                }
            }
            TcLogic.SaveStartuplist(false);
            return 0;
        }

        /// <summary>Gives the commands calculated for the feedback their defaults back (0, 0x208 nothing set, 0x303 no such feedback).</summary>
        public long ResetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool shouldResetSlot)
        {
            DMFeedbackType dmFeedback = (drvTree as DMInverterChannelType)?.Block[nBlock]?.Feedback?.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
            if (dmFeedback == null)
                return 0x303;
            return ResetMappedParametersToDefault(drvTree, null, dmFeedback.Calc?.CoE);
        }

        /// <summary>The feedback interfaces the data sheet mapping supports: a rotary EnDat 2.1 with sine/cosine tracks.</summary>
        public void GetSupportedFeedbackInterfaces(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse, out Dictionary<KindType, List<AbsolutePositionInterfaceType>> absItfs, out Dictionary<KindType, List<RelativePositionInterfaceType>> relItfs)
        {
            absItfs = null;
            relItfs = null;
            if (drvTree is DMInverterChannelType)
            {
                absItfs = new Dictionary<KindType, List<AbsolutePositionInterfaceType>>() { { KindType.Item0Rotatory, new List<AbsolutePositionInterfaceType>() { AbsolutePositionInterfaceType.Item2EnDat21 } } };
                relItfs = new Dictionary<KindType, List<RelativePositionInterfaceType>>() { { KindType.Item0Rotatory, new List<RelativePositionInterfaceType>() { RelativePositionInterfaceType.Item1Sinecosine1Vpp } } };
            }
        }

        /// <summary>Recomputes the velocity controller gains with the block's load inertia; false without a stepper motor model or load.</summary>
        public bool RecalVCtrlKpTn(IDriveTree drvTree, int nBlock)
        {
            DMInverterChannelTypeBlock workBlock = (drvTree as DMInverterChannelType)?.Block[nBlock];
            if (workBlock?.Motor?.RotaryStepperMotorDatabase == null || workBlock.Load == null)
                return false;
            if (workBlock.Motor.Calc == null)
                workBlock.Motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
            SetVCtrlParameter(drvTree, workBlock.Motor.Calc.CoE, workBlock.Motor.RotaryStepperMotorDatabase, workBlock.Load.LoadInertiaMass, TcLogic.Startuplist, TcLogic.GetOfflineParameterlist());
            TcLogic.SaveStartuplist(false);
            return true;
        }

        public List<Tuple<ParaData, bool>> GetOperationModeParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            ParaData mode = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Controller_OperationMode);
            return mode != null ? new List<Tuple<ParaData, bool>>() { new Tuple<ParaData, bool>(mode, true) } : null;
        }

        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, WhichValue whichValue)
        {
            return await GetPositionResolutionNumDenom(drvTree, TcLogic.GetOfflineParameterlist(), whichValue);
        }

        /// <summary>2^(single turn bits of feedback 1) increments a revolution, 2^20 when the bits cannot be read.</summary>
        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            CoEDataItem bitsItem = GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_SingleTurnBits") as CoEDataItem;
            if (bitsItem != null && whichValue == WhichValue.ActValue)
                await TcLogic.UpdateActValues(new List<ParaData> { bitsItem });
            double? bits = bitsItem?.TryGetDoubleValueInUnit(whichValue, TcLogic.CurrentCulture, false);
            return new ScalingFactor() { Numerator = Math.Pow(2, bits > 0 ? bits.Value : 20), Denominator = 1 };
        }

        /// <summary>The stepper drive reports no motor type or serial number.</summary>
        public Task<Tuple<string, string>> GetMotorOnlineTypeAndSerialNr(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            return Task.FromResult(new Tuple<string, string>(string.Empty, string.Empty));
        }

        /// <summary>The digital inputs of the channel, bits 16 to 19 of its status object (0x6010 or 0x60FD for DS402).</summary>
        public async Task<Dictionary<int, int>> GetOnlineDigitalIOStateFromPara(IDriveTree drvTree)
        {
            Dictionary<int, int> states = new Dictionary<int, int>();
            if (drvTree is DMInverterChannelType chn)
            {
                int nIndex = TcLogic.ProtocalType == EcProtocolType.CoE_DS402 ? 0x60FD + ELNewStepper_ModuleChnIndexOffset_DS402 * chn.ChnId : 0x6010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * chn.ChnId;
                CoEDataItem item = LookupCoEDataItem(TcLogic.GetOfflineParameterlist(), nIndex, 0);
                if (item != null)
                {
                    await TcLogic.UpdateActValues(new List<ParaData> { item });
                    double? value = item.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                    for (int i = 0; value.HasValue && i < 4; i++)
                        states.Add(i, (int)(((long)value.Value >> (16 + i)) & 1));
                }
            }
            return states;
        }

        /// <summary>The stepper terminal has no brake resistor connection.</summary>
        public Task<ExternalBrakeResistorType> TryGetExternalBrakeResistorFromDevice(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            return Task.FromResult<ExternalBrakeResistorType>(null);
        }
    }
}
