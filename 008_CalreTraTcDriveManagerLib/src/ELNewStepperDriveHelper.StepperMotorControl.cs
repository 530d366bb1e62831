/*
 * Stepper-channel logic of the drive helper: it works out the top speed of a rotary stepper motor,
 * writes the channel's rated or peak current limit, picks standard or field-oriented control from
 * the commutation and encoder parameters, and reads or writes a fan flag. Values are read from the
 * offline parameter list held by TcLogic. Changes go through TcLogic.Startuplist, which is saved
 * only after a write has taken effect. The two control-mode entry points share
 * GetStepperMotorControlType and store its result in the block's stepper controller settings,
 * creating those settings when they are absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
	public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
	{
		#region Constants

		internal static readonly int ELNewStepper_ModuleChnIndexOffset_MDP742 = 0x0100;
		internal static readonly int ELNewStepper_ModuleChnIndexOffset_DS402 = 0x0800;
		internal static readonly int ELNewStepper_PdoChnIndexOffset = 0x0080; // = 128

		#endregion

		#region Data sheet mappings

		private static List<MotorDataSheetMapping> motorMappingList = new List<MotorDataSheetMapping>();
		private static List<MotorBrakeDataSheetMapping> motorBrakeMappingList = new List<MotorBrakeDataSheetMapping>();
		private static List<FeedbackDataSheetMapping> feedbackMappingList = new List<FeedbackDataSheetMapping>();

		#endregion

		#region Stepper motor control mode

		/// <summary>
		/// Returns null when the model or umain is null, for control modes other than Standard and
		/// FOCwithEnc, and whenever an exception escapes. Standard defers to the base calculation.
		/// </summary>
		protected override double? GetRotStepperMotorMaxSpeedInRpm(IDriveTree drvTree, CalreTra.TcDriveBase.Models.RotaryStepperMotorModel rotStepperMotorModel, StepperControlType controlMode, Privalix.TcDriveCommon.Unit.MDDouble umain)
		{
			try
			{
				if (rotStepperMotorModel != null && umain != null)
				{
					if (controlMode == StepperControlType.Standard)
					{
						return base.GetRotStepperMotorMaxSpeedInRpm(drvTree, rotStepperMotorModel, controlMode, umain);
					}
					else if (controlMode == StepperControlType.FOCwithEnc)
					{
						#region MaxOf  FieldWeakening-based speed and Umain-based speed

						// Stays null when no field-weakening setting is found or the curve
						// calculation throws, so the result then falls back to the umain-based
						// speed alone.
						double? fieldWeakeningMaxSpdInRpm = null;
						try
						{
							var alloffparalist = TcLogic.GetOfflineParameterlist();
							var fieldWeakeningSetting = GetFieldWeakeningSetting(drvTree, alloffparalist, rotStepperMotorModel, umain);
							if (fieldWeakeningSetting != null)
							{
								var sychMotMod = DMUtil.ConvertToSychronAcMotorModel(rotStepperMotorModel);
								var deviceMaxDCLinkVoltage = TcLogic.GetDeviceMaxDCLinkVoltage(drvTree, alloffparalist);
								var configuredPeakOrRatedChannelCurrent = TcLogic.GetConfiguredPeakOrRatedChannelCurrent(drvTree, alloffparalist, CurrentSettingType.In, 0);
								// Takes the largest speed value on the calculated field-weakening
								// curve, passing the configured rated channel current for both
								// current arguments.
								var maxSpd = CalreTra.TcDriveBase.Helper.SychronMotorCalHelper.CalculateFieldWeakeningMotorCurve(sychMotMod, fieldWeakeningSetting.Umain, deviceMaxDCLinkVoltage, fieldWeakeningSetting.IdLim, configuredPeakOrRatedChannelCurrent, configuredPeakOrRatedChannelCurrent, 200, false).Item1.Values.Max(); //rad/s
								// Converts rad/s to RPM: 314.16 rad/s × 60 / 2π ≈ 3000 RPM.
								fieldWeakeningMaxSpdInRpm = Convert.ToDouble(maxSpd) * 60.0 / (2.0 * Math.PI);
							}
						}
						catch
						{
						}

						#endregion
						var volConUnit = new Privalix.TcDriveCommon.Unit.VoltageConstantUnit(Privalix.TcDriveCommon.Unit.VoltageConstantUnit.VoltageConstantUnitEnum.milliVoltPerRpm);
						// For FOCwithEnc the returned speed is the larger of the field-weakening
						// result above and umain divided by the voltage constant in V/kRPM, scaled
						// to RPM. Example: 48 V over 12 V/kRPM gives 4000.
						double umainSpdInRpm = umain.ValueInSI / volConUnit.ConvertFromSI(rotStepperMotorModel.VoltageConstant.ValueInSI) * 1000.0;
						return fieldWeakeningMaxSpdInRpm.HasValue ? Math.Max(fieldWeakeningMaxSpdInRpm.Value, umainSpdInRpm) : umainSpdInRpm;
					}
				}
			}
			catch { }

			return null;
		}

		/// <summary>
		/// Writes dVal as the configured rated (In) or peak (Ipeak) current of block nBlock, but
		/// only when it does not exceed the maximum configurable current for the given supply.
		/// Returns true only if the startup list entry changed and the list was saved. Other
		/// setting types, a value above the maximum, a missing maximum or any exception (such as
		/// nBlock out of range) give false.
		/// </summary>
		public bool AdjustConfiguredPeakOrRatedChannelCurrent(DMInverterChannelType drvChannel, int nBlock, CalreTra.TcDriveBase.MainSupplyType mainSupplyType, Privalix.TcDriveCommon.Unit.MDDouble umains, CurrentSettingType settingType, double dVal)
		{
			try
			{
				var alloffparalist = TcLogic.GetOfflineParameterlist();
				var drivingBlock = drvChannel.Block[nBlock];
				var maxMotCurrOpt = TcLogic.GetMaxConfigurableCurrent(drvChannel, drivingBlock, settingType, mainSupplyType, umains, 1, false);
				if (maxMotCurrOpt != null)
				{
					var iChanged = 0;
					if (dVal <= maxMotCurrOpt.Value)
					{
						if (drivingBlock.Motor.Calc == null)
						{
							// Creates the Calc/CoE holder so the new value can be mirrored there
							// as well as in the startup list.
							drivingBlock.Motor.Calc = new DMCalc { CoE = new DMCalcCoE() };
						}
						if (settingType == CurrentSettingType.In)
						{
							double dval = dVal;
							// Looks up the CoE index and subindex of the named parameter for this
							// channel and protocol; the value is then written as text in the
							// current culture.
							var indexSubIndex = GetIndexSubIndex(drvChannel, TcLogic.ProtocalType, "ConfiguredChannelRatedCurrent", drvChannel.ChnId);
							if (SetValueInStartuplistAndDMCalcCoE(drivingBlock.Motor.Calc.CoE, TcLogic.Startuplist, alloffparalist, indexSubIndex.Item1, indexSubIndex.Item2, dval.ToString(TcLogic.CurrentCulture)))
							{
								iChanged++;
							}
						}
						else if (settingType == CurrentSettingType.Ipeak)
						{
							double dval = dVal;
							var indexSubIndex = GetIndexSubIndex(drvChannel, TcLogic.ProtocalType, "ConfiguredChannelPeakCurrent", drvChannel.ChnId);
							if (SetValueInStartuplistAndDMCalcCoE(drivingBlock.Motor.Calc.CoE, TcLogic.Startuplist, alloffparalist, indexSubIndex.Item1, indexSubIndex.Item2, dval.ToString(TcLogic.CurrentCulture)))
							{
								iChanged++;
							}
						}
					}
					if (iChanged > 0)
					{
						TcLogic.SaveStartuplist(false, false);
						return true;
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Async void: the caller gets no task to await, and any exception is swallowed. The mode
		/// is stored only when the first block has a rotary stepper motor database entry.
		/// </summary>
		public async void SetStepperMotorControlMode(IDriveTree drvTree, ParaData encParaData, ParaData commutationParaData, WhichValue whichValue)
		{
			try
			{
				var controlMode = await GetStepperMotorControlType(drvTree, encParaData, commutationParaData, whichValue);
				if (drvTree is DMInverterChannelType)
				{
					var drvChn = (DMInverterChannelType)drvTree;
					var block = drvChn.Block[0];
					var chnId = drvChn.ChnId;
					if (block != null && block.Motor != null && block.Motor.RotaryStepperMotorDatabase != null)
					{
						if (block.Controller.Stepper == null)
						{
							block.Controller.Stepper = new ControllerTypeStepper();
						}
						block.Controller.Stepper.ControlMode = controlMode;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Defaults to Standard. FOCwithEnc is chosen only when the commutation parameter reads 18
		/// and one more condition holds. Either the encoder parameter is a CoE item with a nonzero
		/// value, or there is no CoE encoder parameter and the root drive's product revision
		/// matches the ASI8xxx pattern. A CoE encoder item that reads zero keeps Standard.
		/// </summary>
		private async System.Threading.Tasks.Task<StepperControlType> GetStepperMotorControlType(IDriveTree drvTree, ParaData encParaData, ParaData commutationParaData, WhichValue whichValue)
		{
			var controlMode = StepperControlType.Standard;
			if (drvTree != null && commutationParaData != null && commutationParaData is CoEDataItem)
			{
				var commCoeData = commutationParaData as CoEDataItem;
				var eou = await TryGetDoubleFromPara(TcLogic.Startuplist, commCoeData, whichValue, TcLogic.CurrentCulture, false);
				if (eou != null && (int)eou.Value == 18) // 18 = 0x12
				{
					if (encParaData != null && encParaData is CoEDataItem)
					{
						var encCoeData = encParaData as CoEDataItem;
						var eou2 = await TryGetDoubleFromPara(TcLogic.Startuplist, encCoeData, whichValue, TcLogic.CurrentCulture, false);
						if (eou2 != null && (int)eou2.Value != 0)
						{
							controlMode = StepperControlType.FOCwithEnc;
						}
					}
					else if (Regex.IsMatch(TcLogic.RootTcDMDrive.ProductRevision, DriveLogic.ASI8xxx))
					{
						controlMode = StepperControlType.FOCwithEnc;
					}
				}
			}
			return controlMode;
		}

		/// <summary>
		/// Fetches the encoder-type and commutation-type parameters from the offline list, then
		/// decides the mode as GetStepperMotorControlType does. Unlike SetStepperMotorControlMode,
		/// it stores the mode on the first block without needing a motor database, and it lets
		/// exceptions propagate.
		/// </summary>
		public async System.Threading.Tasks.Task<StepperControlType> GetConfiguredStepperControlMode(IDriveTree drvTree, WhichValue wv)
		{
			var alloffparalist = TcLogic.GetOfflineParameterlist();
			var encTypeParaData = this.GetParamterPerDMPropName(drvTree, alloffparalist, DriveManagerParaNames.Stepper_Enc_Type, 0);
			var commutationTypeParaData = this.GetParamterPerDMPropName(drvTree, alloffparalist, DriveManagerParaNames.Stepper_CommutationType, 0);
			var controlMode = await GetStepperMotorControlType(drvTree, encTypeParaData, commutationTypeParaData, wv);
			// Update block.Controller.Stepper
			if (drvTree is DMInverterChannelType)
			{
				var drvChn = (DMInverterChannelType)drvTree;
				var block = drvChn.Block?.FirstOrDefault();
				if (block != null)
				{
					if (block.Controller.Stepper == null)
					{
						block.Controller.Stepper = new ControllerTypeStepper();
					}
					block.Controller.Stepper.ControlMode = controlMode;
				}
			}
			return controlMode;
		}

		#endregion

		#region MDP74072

		/// <summary>
		/// FAN: 0xF800:24
		/// </summary>
		internal bool IsFanApplied(IDriveTree drvTree, ParaData paraData)
		{
			// Reuses paraData when it already is the fan CoE item, and otherwise looks the item up
			// in the offline list. Returns true only when the item's set value, cast to int,
			// equals 1; any other value, a missing item or a null tree gives false.
			if (drvTree != null)
			{
				CoEDataItem fanDataItem = null;
				const int fanIndex = 0xF800;
				const int fanSubIndex = 24;
				if (paraData != null && paraData is CoEDataItem && paraData.Index == fanIndex && (paraData as CoEDataItem).SubIndex == fanSubIndex)
				{
					fanDataItem = paraData as CoEDataItem;
				}
				else
				{
					var alloffparalist = TcLogic.GetOfflineParameterlist();
					fanDataItem = LookupCoEDataItem(alloffparalist, fanIndex, fanSubIndex);
				}
				if (fanDataItem != null)
				{
					var fanEou = fanDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
					if (fanEou != null)
					{
						return (int)fanEou.Value == 1;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes 1 or 0 as the fan item's set value and makes sure the startup list holds a CoE
		/// init command for it. The list is saved, and true returned, only if that command was
		/// newly created or updated.
		/// </summary>
		internal bool ApplyFanOnOff(IDriveTree drvTree, ParaData paraData, bool bOn)
		{
			var bApplied = false;
			if (drvTree != null)
			{
				CoEDataItem fanDataItem = null;
				const int fanIndex = 0xF800;
				const int fanSubIndex = 24;
				if (paraData != null && paraData is CoEDataItem && paraData.Index == fanIndex && (paraData as CoEDataItem).SubIndex == fanSubIndex)
				{
					fanDataItem = paraData as CoEDataItem;
				}
				else
				{
					var alloffparalist = TcLogic.GetOfflineParameterlist();
					fanDataItem = LookupCoEDataItem(alloffparalist, fanIndex, fanSubIndex);
				}
				if (fanDataItem != null)
				{
					var fanVal = bOn ? 1 : 0;
					if (fanDataItem.SetDisplayValue(WhichValue.SetValue, fanVal.ToString(), TcLogic.CurrentCulture, false, true))
					{
						var r = TcLogic.Startuplist.EnsureCoEInitCmd(fanDataItem, false);
						if (r.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || r.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
						{
							TcLogic.SaveStartuplist(false, false);
							bApplied = true;
						}
					}
				}
			}

			return bApplied;
		}

		#endregion
	}
}
