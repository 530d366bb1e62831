/*
 * Base for motor manual data-sheet screens. It keeps an ordered collection of grouped input view
 * models, plus one parameter collection per group, with virtual hooks that load that collection
 * from a DMMotorType and turn it back into DSParameterType lists. Most hooks are empty or return
 * null here, so the behaviour comes from derived classes; the temperature-sensor and holding-brake
 * hooks carry real logic. Validate walks the groups in order and stops at the first invalid one.
 * AddRemoveEventHandler wires selected groups' PropertyChangedEventHandler events to a single
 * forwarding event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorManualDataSheetBaseViewModel : ObservableObject
    {
        #region member
        /// <summary>
        /// Group names. TemperatureSensorGroupName also becomes the Name of the temperature-sensor
        /// parameter collection.
        /// </summary>
        public readonly string BasicInputGroupName = "Basic";
        public readonly string NominalPointsGroupName = "NominalPoints";
        public readonly string HoldingBrakeGroupName = "HoldingBrake";
        public readonly string TemperatureSensorGroupName = "TemperatureSensor";
        public readonly string OnlineEvaluableGroupName = "OnlineEvaluable";

        private OnlineEvaluableInputViewModel onlineEvaluableGroup;
        #endregion member

        #region Constructor
        public MotorManualDataSheetBaseViewModel()
            : base()
        {
            // Created empty here so Validate and AddRemoveEventHandler can iterate before a
            // derived class adds groups.
            this.GroupedManualInputs = new ObservableCollection<GroupedManualInputDataViewModel>();
        }
        #endregion Constructor

        #region Property
        public ObservableCollection<GroupedManualInputDataViewModel> GroupedManualInputs { get; protected set; }

        /// <summary>
        /// Looks up the first parameter with the given name and returns its Value only when it is
        /// stored as visibleString. A missing list, a missing entry or a numeric type gives
        /// String.Empty.
        /// </summary>
        protected string GetInitText(DataNameType dt, List<DSParameterType> initDatabaseParameters)
        {
            if (initDatabaseParameters != null)
            {
                var parameter = initDatabaseParameters.FirstOrDefault(p => p.Name == dt);
                if (parameter != null && parameter.Data != null && parameter.Data.type == DataTypeType.visibleString)
                {
                    return parameter.Data.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Counterpart for numbers. It accepts any type except visibleString and parses with the
        /// invariant culture, so "1.5" reads as one and a half under every UI culture. Absent data
        /// gives 0, and text that isn't a number makes Double.Parse throw.
        /// </summary>
        protected double GetInitDouble(DataNameType dt, List<DSParameterType> initDatabaseParameters)
        {
            if (initDatabaseParameters != null)
            {
                var parameter = initDatabaseParameters.FirstOrDefault(p => p.Name == dt);
                if (parameter != null && parameter.Data != null && parameter.Data.type != DataTypeType.visibleString)
                {
                    return Double.Parse(parameter.Data.Value, CultureInfo.InvariantCulture);
                }
            }
            return default(Double);
        }

        /// <summary>
        /// Same lookup as GetInitDouble but parsed as Int32, so a stored "2.0" throws instead of
        /// being rounded. Absent data gives 0.
        /// </summary>
        protected int GetInitInt(DataNameType dt, List<DSParameterType> initDatabaseParameters)
        {
            if (initDatabaseParameters != null)
            {
                var parameter = initDatabaseParameters.FirstOrDefault(p => p.Name == dt);
                if (parameter != null && parameter.Data != null && parameter.Data.type != DataTypeType.visibleString)
                {
                    return Int32.Parse(parameter.Data.Value, CultureInfo.InvariantCulture);
                }
            }
            return default(int);
        }

        #endregion Property

        #region Method
        /// <summary>
        /// Empty here; derived classes fill GroupedManualInputs for the given motor.
        /// </summary>
        internal virtual void InitResetGroupedManualInputs(DMMotorType initmotorType, bool supporOnlineEvaluate, bool raisedFromMotorChanged, bool raisedFromTakeOver)
        {
        }

        /// <summary>
        /// Validate input data model
        /// </summary>
        internal virtual bool Validate(bool bSilentValidation = false, bool bShowErrorMessagebox = true, bool skipOnlineEvaluableGroup = false)
        {
            // Groups are checked in collection order, and the first failure ends the loop. Later
            // groups are therefore not validated and at most one message box appears. An empty
            // collection counts as valid.
            foreach (var g in this.GroupedManualInputs)
            {
                // The online evaluable group is skipped while its evaluation is running or when
                // the caller asks. It is matched by reference, so OnlineEvaluableGroup must be the
                // same instance that sits in GroupedManualInputs.
                if ((g == OnlineEvaluableGroup) && (OnlineEvaluableGroup.IsOnlineEvaluateExcuting || skipOnlineEvaluableGroup))
                {
                    // do nothing
                }
                else
                {
                    if (!g.Validate(bSilentValidation))
                    {
                        if (bShowErrorMessagebox)
                        {
                            MessageBox.Show(Application.Current.MainWindow, String.Format(Strings._0_is_not_valid, g.GroupName));
                        }
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion Method

        #region Abstract
        internal bool SupportOnlineEvaluate { get; set; }

        internal OnlineEvaluableInputViewModel OnlineEvaluableGroup
        {
            get
            {
                return onlineEvaluableGroup;
            }
            set
            {
                onlineEvaluableGroup = value;
            }
        }

        /// <summary>
        /// Left unset by this class: InitMiFieDataSheetParaCol is empty and
        /// GetMiFiDSParameterTypeList returns null here.
        /// </summary>
        protected ManualDataSheetParameterCollection mifiDataSheetParaCol;
        protected virtual void InitMiFieDataSheetParaCol(DMMotorType initmotortype)
        {
        }

        protected virtual List<DSParameterType> GetMiFiDSParameterTypeList(bool raisedFromTakeOver = false)
        {
            return null;
        }

        /// <summary>
        /// Same empty-hook pattern as the MiFi collection.
        /// </summary>
        protected ManualDataSheetParameterCollection lqiDataSheetParaCol;
        protected virtual void InitLqiDataSheetParaCol(DMMotorType initmotortype)
        {
        }

        protected virtual List<DSParameterType> GetLqiDSParameterTypeList(bool raisedFromTakeOver = false)
        {
            return null;
        }

        protected ManualDataSheetParameterCollection holdingBrakeDataSheetParaCol;
        protected virtual void InitHoldingBrakeDataSheetParaCol(DMMotorType initmotortype)
        {
        }

        /// <summary>
        /// Returns a parameter list only for a holding brake with an existing collection. Any other
        /// brake type, or a missing collection, gives null.
        /// </summary>
        protected virtual List<DSParameterType> GetHoldingBrakeDSParameterTypeList(MotorBrakeFilterEnum brakeType)
        {
            List<DSParameterType> dsParameterTypeList = null;
            if (brakeType == MotorBrakeFilterEnum.HoldingBrake && holdingBrakeDataSheetParaCol != null) 
            {
                dsParameterTypeList = holdingBrakeDataSheetParaCol.GetDSParameterTypeList(true);
                if (dsParameterTypeList != null) 
                {
                    // A BrakeType entry is appended as int32 with value 1 only when the collection
                    // did not already produce one, so no second BrakeType entry is added.
                    if (dsParameterTypeList.FirstOrDefault(p => p.Name == DataNameType.BrakeType) == null)
                    {
                        DSParameterType dsp = new DSParameterType();
                        dsp.Name = DataNameType.BrakeType;
                        dsp.Data = new ParameterTypeData() { type = DataTypeType.int32, Value = (1).ToString() };
                        dsParameterTypeList.Add(dsp);
                    }
                }
            }
            return dsParameterTypeList;
        }

        protected ManualDataSheetParameterCollection temperatureSensorDataSheetParaCol;
        protected virtual void InitTemperatureSensorDataSheetParaCol(DMMotorType initmotortype)
        {
            // Created once with two ten-element vectors, temperature and resistance, defaulting to
            // 0.0. Later calls reuse it and keep its values.
            if (this.temperatureSensorDataSheetParaCol == null)
            {
                this.temperatureSensorDataSheetParaCol = new ManualDataSheetParameterCollection
                {
                    Name = TemperatureSensorGroupName,
                    Fixed = true,
                };
                this.temperatureSensorDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), Strings.Temperature, 10, Privalix.TcDriveCommon.Systems.UnitType.TEMPERATURE, 0.0);
                this.temperatureSensorDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), Strings.Resistance, 10, Privalix.TcDriveCommon.Systems.UnitType.RESISTANCE, 0.0);
            }
            if (initmotortype != null && initmotortype.DatabaseParameters != null)
            {
                var dt = initmotortype.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorCharacteristic);
                // Values are copied only when the motor carries a TempSensorCharacteristic table
                // with exactly two rows. Row 0 fills the temperatures and row 1 the resistances;
                // otherwise the previous contents stay.
                if (dt != null && dt.DataTable != null && dt.DataTable.Length == 2)
                {
                    this.temperatureSensorDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), dt.DataTable[0].item);
                    this.temperatureSensorDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), dt.DataTable[1].item);
                }
            }
        }

        /// <summary>
        /// Builds sensor type, connection and characteristic entries from the temperature-sensor
        /// group. It returns null when that group is absent or its sensor switch is off.
        /// </summary>
        protected virtual List<DSParameterType> GetTemperatureDSParameterTypeList()
        {
            List<DSParameterType> dsParameterTypeList = null;

            var group = this.GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.TemperatureSensor);
            if (group != null)
            {
                TemperatureSensorInputViewModel vm = (group as TemperatureSensorInputViewModel);
                if (vm.HasTemperatureSensorSwitch)
                {
                    dsParameterTypeList = new List<DSParameterType>();
                    DSParameterType dsp1 = new DSParameterType();
                    dsp1.Name = DataNameType.TempSensorType;
                    var tempSensorVal = 0;
                    if (vm.HasTemperatureSensorSwitch)
                    {
                        tempSensorVal = (int)vm.SelectedTempSensorTypeEnum;
                        // A selected type that is not a defined TempSensorTypeEnum value is
                        // written as 1 instead.
                        if (!Enum.IsDefined(typeof(TempSensorTypeEnum), tempSensorVal))
                        {
                            tempSensorVal = 1;
                        }
                    } 
                    dsp1.Data = new ParameterTypeData() { type = DataTypeType.int16, Value = tempSensorVal.ToString() };
                    dsParameterTypeList.Add(dsp1);

                    DSParameterType dsp2 = new DSParameterType();
                    dsp2.Name = DataNameType.TempSensorCon;
                    dsp2.Data = new ParameterTypeData() { type = DataTypeType.int16, Value = ((int)vm.SelectedTempSensorConEnum).ToString() };
                    dsParameterTypeList.Add(dsp2);

                    DSParameterType dsp3 = new DSParameterType();
                    dsp3.Name = DataNameType.TempSensorCharacteristic;
                    // Each row holds ten values, matching the ten-element vectors created in
                    // InitTemperatureSensorDataSheetParaCol. Shorter vectors would make the
                    // indexing below fail.
                    int tableLength = 10;

                    // dsp3 is added before its table is built. Because the list holds the
                    // reference, the DataTable assigned after the loop still appears in the
                    // returned list.
                    dsParameterTypeList.Add(dsp3);
                    var dataTableEntryList = new List<ParameterTypeDataTable>();

                    var unitPair = SynchronAcMotorModel.GetDefaultParameterTableUnits(dsp3.Name);
                    for (int row = 0; row < 2; row++)
                    {
                        var dataTableEntry = new ParameterTypeDataTable();
                        dataTableEntryList.Add(dataTableEntry);
                        dataTableEntry.type = DataTypeType.real64;

                        // Row 0 uses the X unit and the temperature vector; row 1 uses the Y unit
                        // and the resistance vector. Each row records its SI numerator and
                        // denominator and stores values converted from SI into that unit.
                        var unitNumDenom = (row == 0) ? unitPair.X_Unit : unitPair.Y_Unit;

                        var vectorUnit = UnitUtil.GetUnitFromNumDenom(unitNumDenom.Numerator, unitNumDenom.Denominator);
                        dataTableEntry.unitSiNumerator = unitNumDenom.Numerator;
                        dataTableEntry.unitSiDenominator = unitNumDenom.Denominator;
                        dataTableEntry.item = new Double[tableLength];
                        for (int idx = 0; idx < tableLength; idx++)
                        {
                            if (row == 0)
                            {
                                dataTableEntry.item[idx] = vectorUnit.ConvertFromSI(vm.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString())[idx]);
                            }
                            else if (row == 1)
                            {
                                dataTableEntry.item[idx] = vectorUnit.ConvertFromSI(vm.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString())[idx]);
                            }
                        }
                    }
                    dsp3.DataTable = dataTableEntryList.ToArray();
                }
            }

            return dsParameterTypeList;
        }
        #endregion Abstract

        #region BaseForViewModel
        /// <summary>
        /// The base implementation yields no motor and returns false; derived screens build the
        /// DMMotorType from their groups.
        /// </summary>
        internal virtual bool TryGetInputDMMotorType(out DMMotorType selDMMotorType, bool raisedFromTakeOver = false, bool shouldVerifyOnlineEvaluableItem = true)
        {
            selDMMotorType = null;
            return false;
        }

        public event PropertyChangedEventHandler PropertyChangedEventHandler;
        /// <summary>
        /// Re-raises a group's change on PropertyChangedEventHandler with the original sender, so
        /// listeners can see which group changed.
        /// </summary>
        public void ManualInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.PropertyChangedEventHandler != null)
            {
                this.PropertyChangedEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Only Basic groups and the child groups of an RmsPointsInputViewModel in NominalPoints
        /// are wired, not that group itself. Calls should be paired: adding twice subscribes twice
        /// and forwards each change twice. Groups added after the call are not wired.
        /// </summary>
        internal void AddRemoveEventHandler(bool add)
        {
            if (this.GroupedManualInputs != null)
            {
                foreach (var groupManualInput in this.GroupedManualInputs)
                {
                    if (groupManualInput.Group == ManualDataSheetItemGroup.Basic)
                    {
                        if (add)
                        {
                            groupManualInput.PropertyChangedEventHandler += this.ManualInputPropertyChanged;
                        }
                        else
                        {
                            groupManualInput.PropertyChangedEventHandler -= this.ManualInputPropertyChanged;
                        }
                    }
                    else if (groupManualInput.Group == ManualDataSheetItemGroup.NominalPoints && groupManualInput is RmsPointsInputViewModel)
                    {
                        if (groupManualInput is RmsPointsInputViewModel)
                        {
                            var rmsPointsVM = (RmsPointsInputViewModel)groupManualInput;
                            if (rmsPointsVM.ChildGroupedManualInputs != null)
                            {
                                foreach (GroupedManualInputDataViewModel childGroup in rmsPointsVM.ChildGroupedManualInputs)
                                {
                                    if (add)
                                    {
                                        childGroup.PropertyChangedEventHandler += this.ManualInputPropertyChanged;
                                    }
                                    else
                                    {
                                        childGroup.PropertyChangedEventHandler -= this.ManualInputPropertyChanged;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion BaseForViewModel
    }

}
