/*
 * Builds and refreshes the editable manual data sheet groups for a rotary synchronous motor: basic
 * ratings, nominal operating points and holding brake. Each Init method fills its group from the
 * motor's database record when that record's construct type is SyncRot, and otherwise with empty
 * text and zero values under the same keys, labels and units. Group collections are created once
 * and then kept in fields, so later Init calls refill the existing groups.
 * GetNominalPointsDSParameterTypeList reads the nominal point child groups back and turns them
 * into two X/Y data tables: rated torque and rated speed, each against rated mains voltage.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
	public class SynRotMotorManualDataSheetViewModel : SynMotorManualDataSheetViewModel
	{
		/// <summary>
		/// The base receives ConstrTypeType.SyncRot, the same construct type the Init methods below
		/// test the database record against before they copy its values.
		/// </summary>
		public SynRotMotorManualDataSheetViewModel() : base(ConstrTypeType.SyncRot) { }

		protected override void InitBasicDataSheetParaCol(DMMotorType initmotorType, bool raisedFromTakeOver = false)
		{
			// The group is created only on the first call and kept afterwards, so each later call
			// writes its entries into the same collection instead of building a new group.
			if (synBasicDataSheetParaCol == null)
			{
				synBasicDataSheetParaCol = new ManualDataSheetParameterCollection()
				{
					Name = BasicInputGroupName,
					Fixed = true
				};
			}

			AngularSpeedUnit angularSpeedUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
			VoltageConstantUnit voltageConstantUnit = new VoltageConstantUnit(VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRpm);
			// Of these three units, only timeUnit is read below. The stored thermal time constant
			// is treated as minutes and converted to SI seconds, so a stored 30 becomes 1800.
			TimeUnit timeUnit = new TimeUnit(TimeUnit.TimeUnitEnum.min);

			// The null-conditional chain yields null when the motor or its synchronous record is
			// missing, so the comparison is false. In that case, as for a record of another
			// construct type, the placeholder branch runs and no member of initmotorType is
			// touched.
			if ((initmotorType?.SynchronAcMotorDatabase?.ConstructType == ConstrTypeType.SyncRot) || (initmotorType?.SynchronAcMotorDatabase?.ConstructType == ConstrTypeType.SyncRot))
			{
				synBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.Vendor.ToString(), "Vendor", initmotorType.SynchronAcMotorDatabase.VendorName);
				// An empty or null order code on the record falls back to the database type's
				// electric motor type, which can itself be null when DatabaseType is missing.
				string sOrderCode = initmotorType.SynchronAcMotorDatabase.OrderCode;
				if (string.IsNullOrEmpty(sOrderCode))
				{
					sOrderCode = initmotorType.DatabaseType?.ElectricMotorType;
				}
				synBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.OrderCode.ToString(), "Order code", sOrderCode);
				// Each numeric field is copied as its SI value, and a null field becomes 0.0. A
				// record missing a value therefore shows the same zero as the placeholder branch.
				double dContiStallMoT = (initmotorType.SynchronAcMotorDatabase.ContinousStallTorqueForce != null) ? initmotorType.SynchronAcMotorDatabase.ContinousStallTorqueForce.ValueInSI : 0.0;
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.M0.ToString(), "Standstill torque", UnitType.TORQUE, dContiStallMoT);
				double dContiStallCur = (initmotorType.SynchronAcMotorDatabase.ContinousStallCurrent != null) ? initmotorType.SynchronAcMotorDatabase.ContinousStallCurrent.ValueInSI : 0.0;
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.I0rms.ToString(), "Standstill current", UnitType.CURRENT, dContiStallCur);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Inrms.ToString(), "Rated current", UnitType.CURRENT, (initmotorType.SynchronAcMotorDatabase.RmsCurrent != null) ? initmotorType.SynchronAcMotorDatabase.RmsCurrent.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mpeak.ToString(), "Peak torque", UnitType.TORQUE, (initmotorType.SynchronAcMotorDatabase.PeakTorqueForce != null) ? initmotorType.SynchronAcMotorDatabase.PeakTorqueForce.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Iprms.ToString(), "Peak current", UnitType.CURRENT, (initmotorType.SynchronAcMotorDatabase.PeakCurrent != null) ? initmotorType.SynchronAcMotorDatabase.PeakCurrent.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Nmax.ToString(), "Max. mechanical speed", UnitType.ROT_VELOCITY, (initmotorType.SynchronAcMotorDatabase.MaxMechanicalSpeed != null) ? initmotorType.SynchronAcMotorDatabase.MaxMechanicalSpeed.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Unrms.ToString(), "Max. rated mains voltage", UnitType.VOLTAGE, (initmotorType.SynchronAcMotorDatabase.NomRmsUmain != null) ? initmotorType.SynchronAcMotorDatabase.NomRmsUmain.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Umaxrms.ToString(), "Max. DC-Link voltage", UnitType.VOLTAGE, (initmotorType.SynchronAcMotorDatabase.MaxDcLinkVoltage != null) ? initmotorType.SynchronAcMotorDatabase.MaxDcLinkVoltage.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kEMF.ToString(), "Voltage constant", UnitType.VOLTAGE_DIVIDED_BY_VELOCITY, (initmotorType.SynchronAcMotorDatabase.VoltageConstant != null) ? initmotorType.SynchronAcMotorDatabase.VoltageConstant.ValueInSI : 0.0);
				// Pole pairs are stored as a quantity and truncated to int, so 4.0 gives 4 and any
				// fractional part is dropped.
				synBasicDataSheetParaCol.EnsureIntItemWrapper(DataNameType.PolePairs.ToString(), "Pole pairs", UnitType.SCALAR, (initmotorType.SynchronAcMotorDatabase.PolePairs != null) ? (int)initmotorType.SynchronAcMotorDatabase.PolePairs.ValueInSI : 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE, (initmotorType.SynchronAcMotorDatabase.WindingResistancePh2Ph != null) ? initmotorType.SynchronAcMotorDatabase.WindingResistancePh2Ph.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance L Ph-Ph 20°C", UnitType.INDUCTANCE, (initmotorType.SynchronAcMotorDatabase.WindingInductancePh2Ph != null) ? initmotorType.SynchronAcMotorDatabase.WindingInductancePh2Ph.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.J.ToString(), "Motor inertia with brake and encoder", UnitType.INERTIA, (initmotorType.SynchronAcMotorDatabase.Inertia != null) ? initmotorType.SynchronAcMotorDatabase.Inertia.ValueInSI : 0.0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TMotorWarn.ToString(), "Motor warning temperature", UnitType.TEMPERATURE, (initmotorType.SynchronAcMotorDatabase.WarningTemerature != null) ? initmotorType.SynchronAcMotorDatabase.WarningTemerature.ValueInSI : 0.0, 1);
				// Warning temperature comes from the record, while shut down temperature, thermal
				// time constant and i²t time constant come from the motor's DatabaseParameters
				// through GetInitDouble.
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TMotorLimit.ToString(), "Motor shut down temperature", UnitType.TEMPERATURE, GetInitDouble(DataNameType.TMotorLimit, initmotorType.DatabaseParameters), 1);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mtc.ToString(), "Motor thermal time constant", UnitType.TIME, timeUnit.ConvertToSI(GetInitDouble(DataNameType.Mtc, initmotorType.DatabaseParameters)));
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Ti2t.ToString(), "Time constant i²t", UnitType.TIME, GetInitDouble(DataNameType.Ti2t, initmotorType.DatabaseParameters), 1);
			}
			else
			{
				// Same keys, labels, units and order as the filled branch, so the group has the
				// same entries whichever branch runs; only the values differ.
				synBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.Vendor.ToString(), "Vendor", null);
				synBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.OrderCode.ToString(), "Order code", null);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.M0.ToString(), "Standstill torque", UnitType.TORQUE, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.I0rms.ToString(), "Standstill current", UnitType.CURRENT, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Inrms.ToString(), "Rated current", UnitType.CURRENT, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mpeak.ToString(), "Peak torque", UnitType.TORQUE, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Iprms.ToString(), "Peak current", UnitType.CURRENT, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Nmax.ToString(), "Max. mechanical speed", UnitType.ROT_VELOCITY, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Unrms.ToString(), "Max. rated mains voltage", UnitType.VOLTAGE, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Umaxrms.ToString(), "Max. DC-Link voltage", UnitType.VOLTAGE, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kEMF.ToString(), "Voltage constant", UnitType.VOLTAGE_DIVIDED_BY_VELOCITY, 0);
				synBasicDataSheetParaCol.EnsureIntItemWrapper(DataNameType.PolePairs.ToString(), "Pole pairs", UnitType.SCALAR, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance L Ph-Ph 20°C", UnitType.INDUCTANCE, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.J.ToString(), "Motor inertia with brake and encoder", UnitType.INERTIA, 0);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TMotorWarn.ToString(), "Motor warning temperature", UnitType.TEMPERATURE, 0, 1);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TMotorLimit.ToString(), "Motor shut down temperature", UnitType.TEMPERATURE, 0, 1);
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mtc.ToString(), "Motor thermal time constant", UnitType.TIME, 0); //sec
				synBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Ti2t.ToString(), "Time constant i²t", UnitType.TIME, 0, 1);
			}
		}

		/// <summary>
		/// The base initialisation runs first, then this group is either built for the first time
		/// or has its children cleared and rebuilt from the record's RMS operating points.
		/// </summary>
		protected override void InitNominalPointsDataSheetParaCol(DMMotorType initmotorType)
		{
			base.InitNominalPointsDataSheetParaCol(initmotorType);

			if (synNominalPointsDataSheetParaCol == null)
			{
				// The first call creates the group and adds one child collection per operating
				// point.
				synNominalPointsDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = NominalPointsGroupName };

				bool isMotorTypeNull = (initmotorType == null) || (initmotorType.SynchronAcMotorDatabase == null);

				// A motor that is present but not SyncRot, or that has no operating points, falls
				// through both ifs and leaves the new group with no children.
				if (!isMotorTypeNull
					&& ((initmotorType.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncRot)
					&& initmotorType.SynchronAcMotorDatabase.RmsOperationPoints != null
					&& initmotorType.SynchronAcMotorDatabase.RmsOperationPoints.Count > 0))
				{
					foreach (var op in initmotorType.SynchronAcMotorDatabase.RmsOperationPoints)
					{
						// Every row child is named NominalPointsGroupName;
						// GetNominalPointsDSParameterTypeList selects children by exactly this
						// name, so renaming it here drops the rows from the tables.
						ManualDataSheetParameterCollection manDataSheetAddparaCol = new ManualDataSheetParameterCollection() { Name = NominalPointsGroupName };
						manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Un.ToString(), "Rated mains voltage", UnitType.VOLTAGE, op.RmsUmain.ValueInSI);
						manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Nn.ToString(), "Rated speed", UnitType.ROT_VELOCITY, op.RmsSpeed.ValueInSI);
						manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Mn.ToString(), "Rated torque", UnitType.TORQUE, op.RmsTorqueForce.ValueInSI);

						synNominalPointsDataSheetParaCol.Childs.Add(manDataSheetAddparaCol);
					}
				}

				// Only a missing motor or record gets one zero row on the first call, giving the
				// user a row to edit.
				if (isMotorTypeNull)
				{
					ManualDataSheetParameterCollection manDataSheetAddparaCol = new ManualDataSheetParameterCollection() { Name = NominalPointsGroupName };
					AngularSpeedUnit angularSpeedUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);

					manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Un.ToString(), "Rated mains voltage", UnitType.VOLTAGE, 0);
					manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Nn.ToString(), "Rated speed", UnitType.ROT_VELOCITY, 0);
					manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Mn.ToString(), "Rated torque", UnitType.TORQUE, 0);

					synNominalPointsDataSheetParaCol.Childs.Add(manDataSheetAddparaCol);
				}
			}
			else
			{
				// On later calls all rows are removed before refilling. Unlike the first call, no
				// zero row is added when the motor is missing, so the group can end up with no
				// children.
				synNominalPointsDataSheetParaCol.Childs.Clear();
				if ((initmotorType != null) && (initmotorType.SynchronAcMotorDatabase != null) && (initmotorType.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncRot)
					&& initmotorType.SynchronAcMotorDatabase.RmsOperationPoints != null
					&& initmotorType.SynchronAcMotorDatabase.RmsOperationPoints.Count > 0)
				{
					foreach (var op in initmotorType.SynchronAcMotorDatabase.RmsOperationPoints)
					{
						ManualDataSheetParameterCollection manDataSheetAddparaCol = new ManualDataSheetParameterCollection() { Name = NominalPointsGroupName };
						manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Un.ToString(), "Rated mains voltage", UnitType.VOLTAGE, op.RmsUmain.ValueInSI);
						manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Nn.ToString(), "Rated speed", UnitType.ROT_VELOCITY, op.RmsSpeed.ValueInSI);
						manDataSheetAddparaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Mn.ToString(), "Rated torque", UnitType.TORQUE, op.RmsTorqueForce.ValueInSI);

						synNominalPointsDataSheetParaCol.Childs.Add(manDataSheetAddparaCol);
					}
				}
			}
		}

		/// <summary>
		/// Returns null until InitNominalPointsDataSheetParaCol has created the group. Otherwise it
		/// returns the group's own parameter list, with an MnUnrms and an NnUnrms table appended
		/// when row children exist.
		/// </summary>
		protected override List<DSParameterType> GetNominalPointsDSParameterTypeList()
		{
			if (synNominalPointsDataSheetParaCol != null)
			{
				List<DSParameterType> DSParametertypeList = synNominalPointsDataSheetParaCol.GetDSParameterTypeList(true);
				// The query is deferred: Count() and the later foreach each enumerate Childs
				// again, so the children must not change between them.
				var subPointsPC = from child in synNominalPointsDataSheetParaCol.Childs where child.Name == NominalPointsGroupName select child;
				int count = subPointsPC.Count();
				// With no rows the list is returned as GetDSParameterTypeList produced it, which
				// may be null.
				if (count > 0)
				{
					if (DSParametertypeList == null)
						DSParametertypeList = new List<DSParameterType>();

					// Pass n = 0 builds the rated torque over mains voltage table, and pass n = 1
					// switches to rated speed over mains voltage.
					DataNameType namedEditTableX = DataNameType.MnUnrms;
					for (int n = 0; n < 2; n++)
					{
						if (n == 1)
							namedEditTableX = DataNameType.NnUnrms;

						// The default X/Y units for the table decide both the unit fields stored
						// in each column and the unit that SI values are converted into below.
						UnitFractionPair xyUnits = SynchronAcMotorModel.GetDefaultParameterTableUnits(namedEditTableX);

						// A table whose name is already in the list is left unchanged; only a
						// missing table is built and filled.
						DSParameterType dSParameterType = DSParametertypeList.FirstOrDefault(p => p.Name == namedEditTableX);
						if (dSParameterType == null)
						{
							dSParameterType = new DSParameterType() { Name = namedEditTableX };
							DSParametertypeList.Add(dSParameterType);

							List<ParameterTypeDataTable> ParameterTypeDataTableList = new List<ParameterTypeDataTable>();

							List<Unit> defaultUnitPairList = new List<Unit>();
							// Column j = 0 takes the X unit and column j = 1 the Y unit. This
							// order must match the EditTable_AccessType X/Y indices used when
							// filling. Each column is a real64 array sized to the row count.
							for (int j = 0; j < 2; j++)
							{
								ParameterTypeDataTable ParameterTypeDataTableslope = new ParameterTypeDataTable();
								ParameterTypeDataTableList.Add(ParameterTypeDataTableslope);
								ParameterTypeDataTableslope.type = DataTypeType.real64;
								UnitFraction ufq = (j == 0 ? xyUnits.X_Unit : xyUnits.Y_Unit);
								// The same units are also kept as Unit objects so that each SI
								// value can be converted into the table's default unit.
								defaultUnitPairList.Add(UnitUtil.GetUnitFromNumDenom(ufq.Numerator, ufq.Denominator));
								ParameterTypeDataTableslope.unitSiNumerator = ufq.Numerator;
								ParameterTypeDataTableslope.unitSiDenominator = ufq.Denominator;
								ParameterTypeDataTableslope.item = new double[count];
							}
							dSParameterType.DataTable = ParameterTypeDataTableList.ToArray();

							int indexpc = 0;
							// Rows are written in Childs order. With three operating points, count
							// is 3 and both tables get arrays of length 3, where entry i holds the
							// ith row's mains voltage as X and its rated torque or rated speed as
							// Y.
							foreach (ManualDataSheetParameterCollection pc in subPointsPC)
							{
								dSParameterType.DataTable[(int)EditTable_AccessType.DataNameTable_X_Axis].item[indexpc] = defaultUnitPairList[(int)EditTable_AccessType.DataNameTable_X_Axis].ConvertFromSI(pc.GetParameter(MotorDataNameTypeExtra.Un.ToString()));
								if (namedEditTableX == DataNameType.MnUnrms)
								{
									dSParameterType.DataTable[(int)EditTable_AccessType.DataNameTable_Y_Axis].item[indexpc] = defaultUnitPairList[(int)EditTable_AccessType.DataNameTable_Y_Axis].ConvertFromSI(pc.GetParameter(MotorDataNameTypeExtra.Mn.ToString()));
								}
								else
									if (namedEditTableX == DataNameType.NnUnrms)
								{
									dSParameterType.DataTable[(int)EditTable_AccessType.DataNameTable_Y_Axis].item[indexpc] = defaultUnitPairList[(int)EditTable_AccessType.DataNameTable_Y_Axis].ConvertFromSI(pc.GetParameter(MotorDataNameTypeExtra.Nn.ToString()));
								}
								indexpc++;
							}
						}
					}
				}
				return DSParametertypeList;
			}

			return null;
		}
		/// <summary>
		/// Runs the base initialisation, creates the fixed brake group once, then fills its four
		/// entries either from the motor's DatabaseParameters or with zeros.
		/// </summary>
		protected override void InitHoldingBrakeDataSheetParaCol(DMMotorType initmotortype)
		{
			base.InitHoldingBrakeDataSheetParaCol(initmotortype);
			if (holdingBrakeDataSheetParaCol == null)
			{
				holdingBrakeDataSheetParaCol = new ManualDataSheetParameterCollection()
				{
					Name = HoldingBrakeGroupName,
					Fixed = true
				};
			}

			// Unlike the basic group, brake values are read from DatabaseParameters through
			// GetInitDouble and not from the synchronous record's fields. The record only decides,
			// through its construct type, whether those values are used.
			if ((initmotortype != null) && (initmotortype.SynchronAcMotorDatabase != null) && (initmotortype.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncRot))
			{
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.MBrake.ToString(), "Holding torque", UnitType.TORQUE, GetInitDouble(DataNameType.MBrake, initmotortype.DatabaseParameters));
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME, GetInitDouble(DataNameType.TBrakeOff, initmotortype.DatabaseParameters));
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME, GetInitDouble(DataNameType.TBrakeOn, initmotortype.DatabaseParameters));
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.IBrakeMin.ToString(), "Min. motor brake current for brake monitoring", UnitType.CURRENT, GetInitDouble(DataNameType.IBrakeMin, initmotortype.DatabaseParameters), 1);
			}
			else
			{
				// A missing motor, a missing record or a construct type other than SyncRot gives
				// zeros under the same keys, labels and units as the filled branch.
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.MBrake.ToString(), "Holding torque", UnitType.TORQUE, 0);
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME, 0);
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME, 0);
				holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.IBrakeMin.ToString(), "Min. motor brake current for brake monitoring", UnitType.CURRENT, 0, 1);
			}
		}
	}
}
