/*
 * Copies parameter values read from a drive into the matching drive-manager model block, and
 * reports whether the block received a value. TryUpdateDMParaWithDrivePara branches on the block's
 * concrete type. It finds the drive parameter for a model property name with
 * GetParamterPerDMPropName, reads it as a double, then maps, scales or truncates it and writes it
 * into the block. Modulo values are derived by calling the method on itself for their source
 * properties. UpdateModelWithPara supplies the offline parameter list from TcLogic to the overload
 * that takes a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
	public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
	{
		/// <summary>
		/// Returns false when the block type has no branch, the block lacks propName, no drive
		/// parameter is found, or the value cannot be read. Returns true when a value was written.
		/// Some branches write only on a change, others every time.
		/// </summary>
		public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, WhichValue whichValue)
		{
			// Only a branch that writes into the block sets this to true.
			bool ret = false;

			if (iparablock is InfeedTypePowerSupplyMains)
			{
				InfeedTypePowerSupplyMains infeedPowMains = (InfeedTypePowerSupplyMains)iparablock;
				if (iparablock.HasParameter(propName))
				{
					var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName);
					if (paraData != null)
					{
						double? setValue = await TryGetDoubleFromPara(TcLogic.Startuplist, paraData as CoEDataItem, whichValue, TcLogic.CurrentCulture, false);
						if (setValue.HasValue)
						{
							if (propName == "PowerSupplyType")
							{
								// A drive value other than 0, 1 or 2, such as 5 or 1.5, leaves the
								// enum's default value here, and that default is written if it
								// differs from the stored type.
								MainSupplyType supplyType = default(MainSupplyType);
								if (setValue == 0)
									supplyType = MainSupplyType.PHASE_3_AC;
								else if (setValue == 1)
									supplyType = MainSupplyType.PHASE_1_AC;
								else if (setValue == 2)
									supplyType = MainSupplyType.PHASE_1_DC;
								if (infeedPowMains.PowerSupplyType != supplyType)
								{
									infeedPowMains.PowerSupplyType = supplyType;
									ret = true;
								}
							}
							else if (propName == "UmainsPhaseErrDetection" || propName == "LongFilterForUmainsPhaseErrDetection")
							{
								// The double is truncated to an int, and individual bits of that
								// int feed the two phase-error properties.
								var bitmask = (int)setValue.Value;
								if (propName == "UmainsPhaseErrDetection")
								{
									// Bit 2 is inverted: for bitmask 4 (binary 100) bit 2 is set
									// and v is 0, and for bitmask 0 v is 1.
									int v = ((bitmask >> 2) & 1) == 0 ? 1 : 0;
									if (infeedPowMains.UmainsPhaseErrDetection != v)
									{
										infeedPowMains.UmainsPhaseErrDetection = v;
										ret = true;
									}
								}
								else if (propName == "LongFilterForUmainsPhaseErrDetection")
								{
									// Bit 3 is copied unchanged: for bitmask 8 v is 1, and for
									// bitmask 4 v is 0.
									int v = (bitmask >> 3) & 1;
									if (infeedPowMains.LongFilterForUmainsPhaseErrDetection != v)
									{
										infeedPowMains.LongFilterForUmainsPhaseErrDetection = v;
										ret = true;
									}
								}
							}
							else if (!Extra.HasMinimalDifference(infeedPowMains.GetParameter(propName), setValue.Value))
							{
								infeedPowMains.SetObjectParameter(propName, setValue.Value);
								ret = true;
							}
						}
					}
				}
			}
			else if (iparablock is RegenTypePowerSupplyMains)
			{
				RegenTypePowerSupplyMains regenPowMains = (RegenTypePowerSupplyMains)iparablock;
				if (iparablock.HasParameter(propName))
				{
					var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName);
					if (paraData != null)
					{
						double? setValue = await TryGetDoubleFromPara(TcLogic.Startuplist, paraData as CoEDataItem, whichValue, TcLogic.CurrentCulture, false);
						if (setValue.HasValue)
						{
							// The regenerative block reads a differently named drive property but
							// applies the same 0/1/2 mapping to PowerSupplyType.
							if (propName == "PowerSupplyRegeneratorPowerSupplyType")
							{
								MainSupplyType supplyType = default(MainSupplyType);
								if (setValue == 0)
									supplyType = MainSupplyType.PHASE_3_AC;
								else if (setValue == 1)
									supplyType = MainSupplyType.PHASE_1_AC;
								else if (setValue == 2)
									supplyType = MainSupplyType.PHASE_1_DC;

								if (regenPowMains.PowerSupplyType != supplyType)
								{
									regenPowMains.PowerSupplyType = supplyType;
									ret = true;
								}
							}
							else if (!Extra.HasMinimalDifference(regenPowMains.GetParameter(propName), setValue.Value))
							{
								regenPowMains.SetObjectParameter(propName, setValue.Value);
								ret = true;
							}
						}
					}
				}
			}
			else if (iparablock is InverterChannelTypeBlockLoad)
			{
				InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
				// A load whose parent is not a DMInverterChannelTypeBlock is skipped, so the
				// method returns false.
				if (load.Parent is DMInverterChannelTypeBlock)
				{
					if (iparablock.HasParameter(propName))
					{
						var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName);
						if (paraData != null)
						{

							var dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, paraData as CoEDataItem, whichValue, TcLogic.CurrentCulture, true);

							if (dVal.HasValue)
							{
								if (propName == "LoadInertiaMass")
								{
									if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dVal.Value))
									{
										// The comparison uses the unrounded drive value, while the
										// stored value is rounded to 5 decimals.
										load.LoadInertiaMass = Math.Round(dVal.Value, 5);
										ret = true;
									}
								}
								else if (propName == "MaxApplicationTorqueForce")
								{
									// The drive value is a percentage of the motor rated torque.
									// For a rated torque of 2.5 and a drive value of 200, torqueNM
									// is 2.5 * 200 / 100 = 5.0.
									var motorRatedTorque = GetParamterPerDMPropName(drvTree, _parameters, "MotorRatedTorque") as CoEDataItem;
									if (motorRatedTorque != null)
									{
										// The rated torque is always read as SetValue, whatever
										// whichValue asks for. A missing or non-positive rated
										// torque leaves the load unchanged.
										var currTorque = motorRatedTorque.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
										if (currTorque.HasValue && currTorque>0)
										{
											double torqueNM = currTorque.Value * dVal.Value / 100;
											if (!Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, torqueNM))
											{
												load.MaxApplicationTorqueForce = torqueNM;
												ret = true;
											}
										}
									}
								}
								else if (propName == "MaxApplicationSpeed")
								{
									// typical unit "rpm"
									double speed = dVal.Value;
									// For rotary motors the rpm value is converted to the
									// AngularSpeedUnit SI value and rounded to 5 decimals. For
									// other motors the drive value is stored as read.
									if (load.IsMotorRotary)
										speed = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertToSI(dVal.Value), 5);

									if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, speed, 3))
									{
										load.MaxApplicationSpeed = speed;
										ret = true;
									}
								}
								else if (propName == DriveManagerParaNames.GearRatioLoadSide ||
									propName == DriveManagerParaNames.GearRatioMotorSide)
								{

									// Gear ratios are written only when the modulo data storage
									// parameter reads as a positive int. Otherwise ret stays
									// false.
									double? moduloStorage = null;
									var paraDataModulo = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_DataStorage);
									if (paraDataModulo != null)
									{
										moduloStorage = await TryGetDoubleFromPara(TcLogic.Startuplist, paraDataModulo as CoEDataItem, whichValue, TcLogic.CurrentCulture, false);
									}
									if (moduloStorage.HasValue && ((int)moduloStorage.Value > 0))
									{
										// the GearRatioMotorSide and GearRatioLoadSide are derived from the modulo setting when modulo is On
										int val = (int)dVal.Value;
										// The ratio is truncated to an int and written without
										// comparing it to the stored value.
										load.SetIntParameter(propName, val);
										ret = true;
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
					// Each filter's drive parameter name is propName with the filter's Id
					// appended, so several filters share one model property name.
					var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id);
					if (paraData != null)
					{
						double? setValue = await TryGetDoubleFromPara(TcLogic.Startuplist, paraData as CoEDataItem, whichValue, TcLogic.CurrentCulture, false);
						if (setValue.HasValue)
						{
							if (propName == DriveManagerParaNames.Filter_Type_n)
							{
								// A value of 0, or any value outside 1 to 5, keeps NoFilter.
								ControllerFilterType filterType = ControllerFilterType.NoFilter;
								if ((int)setValue.Value == 1)
									filterType = ControllerFilterType.LowPass1stOrder;
								if ((int)setValue.Value == 2)
									filterType = ControllerFilterType.PhaseCorrection1stOrder;
								if ((int)setValue.Value == 3)
									filterType = ControllerFilterType.LowPass2ndOrder;
								if ((int)setValue.Value == 4)
									filterType = ControllerFilterType.PhaseCorrection2ndOrder;
								if ((int)setValue.Value == 5)
									filterType = ControllerFilterType.Notch;

								if (filter.FilterType != filterType)
								{
									filter.FilterType = filterType;
									ret = true;
								}
							}
							else if (!Extra.HasMinimalDifference(filter.GetParameter(propName), setValue.Value))
							{
								filter.SetObjectParameter(propName, setValue.Value);
								ret = true;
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
					var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName);
					if (paraData != null)
					{
						double? setValue = await TryGetDoubleFromPara(TcLogic.Startuplist, paraData as CoEDataItem, whichValue, TcLogic.CurrentCulture, false);
						if (setValue.HasValue)
						{
							// Modulo parameters are truncated to int and written without a change
							// check, so any readable value returns true.
							int val = (int)setValue.Value;
							modulo.SetObjectParameter(propName, val);
							ret = true;
						}
					}
					else
					{
						// When no drive parameter matches propName, the modulo properties are
						// derived by updating their source properties through recursive calls.
						if (propName == DriveManagerParaNames.Modulo_IsOn)
						{
							// convert integer ModuloDataStorage to Bool IsModuloOn
							var ret_DataStorage = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_DataStorage, whichValue);
							if (ret_DataStorage)
							{
								// Any nonzero storage value switches modulo on.
								modulo.IsModuloOn = ((int)modulo.ModuloDataStorage != 0);
								ret = true;
							}
						}
						else if (propName == DriveManagerParaNames.Modulo_Value)
						{
							// ModuloValue is not directly a parameter, but derived from MaxPosRangeLimit-MinPosRangeLimit+1
							var ret_MaxPos = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_MaxPositionRange, whichValue);
							if (ret_MaxPos)
								ret_MaxPos = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_MinPositionRange, whichValue);
							if (ret_MaxPos)
							{
								// For a maximum of 359 and a minimum of 0, ModuloValue is 359 - 0
								// + 1 = 360.
								modulo.ModuloValue = (double)modulo.MaxPosRangeLimit - (double)modulo.MinPosRangeLimit + 1;
								ret = true;
							}
						}
					}
				}
			}
			else if (iparablock is PositionOffsetType)
			{
				PositionOffsetType fb = (PositionOffsetType)iparablock;
				if (iparablock.HasParameter(propName))
				{
					// The position-offset parameter name carries the block's FeedbackId as a
					// suffix, so each feedback has its own entry.
					var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName + fb.FeedbackId);
					if (paraData != null)
					{
						double? setValue = null;
						// The online properties first refresh actual values through
						// TcLogic.UpdateActValues and then read ActValue. Other properties read
						// SetValue. whichValue is not used in this branch.
						if (propName == DriveManagerParaNames.PositionOffset_Storage_Online_n ||
							propName == DriveManagerParaNames.PositionOffset_Value_Online_n)
						{
							await TcLogic.UpdateActValues(new List<ParaData>() { paraData as CoEDataItem });
							setValue = (paraData as CoEDataItem).TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
						}
						else
						{
							setValue = (paraData as CoEDataItem).TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
						}

						if (setValue.HasValue)
						{
							// The nullable double is passed as it is, and the write happens
							// whether or not it differs from the stored value.
							iparablock.SetObjectParameter(propName, setValue);
							ret = true;
						}
					}
				}

			}
			else if (iparablock is ControllerTypeAsynchron)
			{
				if (iparablock.HasParameter(propName))
				{
					var paraData = GetParamterPerDMPropName(drvTree, _parameters, propName);
					if (paraData != null)
					{
						double? setValue = await TryGetDoubleFromPara(TcLogic.Startuplist, paraData as CoEDataItem, whichValue, TcLogic.CurrentCulture, true);
						if (setValue.HasValue)
						{
							// The value is truncated to an int and written without a change check.
							iparablock.SetObjectParameter(propName, (int)setValue.Value);
							ret = true;
						}
					}
				}
			}
			return ret;
		}



		/// <summary>
		/// Uses TcLogic's offline parameter list as the source and awaits the overload that takes
		/// the list explicitly.
		/// </summary>
		public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, IParameterBlock iparablock, WhichValue whichValue)
		{
			List<ParaData> offlineParameterlist = TcLogic.GetOfflineParameterlist();
			return await UpdateModelWithPara(drvTree, offlineParameterlist, iparablock, whichValue);
		}
	}
}
