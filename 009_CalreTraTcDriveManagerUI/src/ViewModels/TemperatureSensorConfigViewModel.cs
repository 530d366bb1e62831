/*
 * Dialog view model that configures a motor's temperature sensor. InitResetGroupedManualInputs
 * reads the sensor type, connection and resistance-over-temperature table from a motor's database
 * parameters into a parameter collection and an input group the user edits. OnOkButton validates
 * that group, packs it back into DSParameterType entries and hands them to
 * TwinCATLogic.ConfigureMotorTemperatureSensor. The dialog completes through the base OK handling
 * only when that call reports success. The input group is created only in
 * InitResetGroupedManualInputs, so that method has to run before OnOkButton, which uses the group
 * straight away.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CalreTra.TcBaseData;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Systems;

    public class TemperatureSensorConfigViewModel : DMDialogVMBase
    {
        /// <summary>
        /// Logic, drive tree and work block come only from the three-argument constructor; with the
        /// parameterless one they stay null and OK never reaches the configuration call.
        /// </summary>
        private TcDriveManagerLib.TwinCATLogic tcLogic;
        private TcDriveManagerLib.DMInverterChannelTypeBlock workBlock;
        private TcDriveManagerLib.IDriveTree drvTree;

        private TemperatureSensorInputViewModel tempSenGroup;
        /// <summary>
        /// Created once and then reused, so repeated initialisation refills the same collection
        /// that the input group was built on.
        /// </summary>
        protected TcDriveManagerLib.ManualDataSheetParameterCollection temperatureSensorDataSheetParaCol;
        
        public TemperatureSensorConfigViewModel() : base()
        {
        }

        public TemperatureSensorConfigViewModel(TcDriveManagerLib.TwinCATLogic tcLogic, TcDriveManagerLib.IDriveTree drvTree, TcDriveManagerLib.DMInverterChannelTypeBlock workBlock)
            : this()
        {
            this.tcLogic = tcLogic;
            this.drvTree = drvTree;
            this.workBlock = workBlock;
            IsOkButtonEnabled = true;
        }

        public TemperatureSensorInputViewModel TemperatureSensorGroup
        {
            get { return tempSenGroup; }
        }

        /// <summary>
        /// Starts from no sensor and the Limit connection. Each default is replaced only when the
        /// motor has a matching parameter whose data converts to a number, and that number is cast
        /// directly to the enumeration.
        /// </summary>
        internal void InitResetGroupedManualInputs(TcDriveManagerLib.DMMotorType initmotorType)
        {
            TcDriveManagerLib.TempSensorTypeEnum sensorType = TcDriveManagerLib.TempSensorTypeEnum.Item0noswitchorsensor;
            TcDriveManagerLib.TempSensorConEnum sensorCon = TcDriveManagerLib.TempSensorConEnum.Limit;

            if (initmotorType != null && initmotorType.DatabaseParameters!=null)
            {
                
                TcDriveBase.DSParameterType value = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.TempSensorType);
                if (value != null && value.Data != null)
                {
                    double? dVal = TcDriveManagerLib.DMUtil.GetDoubleValue(value.Data);
                    if (dVal.HasValue)
                    {
                        sensorType = (TcDriveManagerLib.TempSensorTypeEnum)dVal.Value;
                    }
                }

                value = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.TempSensorCon);
                if (value != null && value.Data != null)
                {
                    double? dVal = TcDriveManagerLib.DMUtil.GetDoubleValue(value.Data);
                    if (dVal.HasValue)
                    {
                        sensorCon = (TcDriveManagerLib.TempSensorConEnum)dVal.Value;
                    }
                }
            }
            // The table collection is filled before the group is built, because the group is
            // constructed from this collection.
            InitTemperatureSensorDataSheetParaCol(initmotorType);

            // The group is created only on the first call with a collection; later calls reuse and
            // refresh it.
            if (tempSenGroup == null && temperatureSensorDataSheetParaCol != null)
            {
                tempSenGroup = new TemperatureSensorInputViewModel(this.temperatureSensorDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
            }

            if (tempSenGroup != null)
            {
                tempSenGroup.RefreshView();
                // With a sensor present, a type that the group reports as not matching its current
                // values is replaced by Item1CharacteristicsTable before it is selected; with no
                // sensor the previous selection is left as it was.
                if (sensorType != TcDriveManagerLib.TempSensorTypeEnum.Item0noswitchorsensor)
                {
                    if (!tempSenGroup.IsTempSensorTypeMatchsCurrentValues(sensorType))
                    {
                        sensorType = TcDriveManagerLib.TempSensorTypeEnum.Item1CharacteristicsTable;
                    }
                    tempSenGroup.SelectedTemperatureSensorType = TcDriveManagerLib.DMUtil.GetXmlEnumName(sensorType);
                }
                // The sensor switch is on exactly when the resulting type is anything other than
                // no sensor.
                tempSenGroup.HasTemperatureSensorSwitch = sensorType != TcDriveManagerLib.TempSensorTypeEnum.Item0noswitchorsensor;
                tempSenGroup.SelectedTempSensorConEnum = sensorCon;
            }
        }

        /// <summary>
        /// If validation fails or the configuration call returns false, base.OnOkButton is not
        /// reached and the dialog stays open.
        /// </summary>
        internal override async Task OnOkButton()
        {
            if (tempSenGroup.Validate(false))
            {
                List<TcDriveBase.DSParameterType> pmList = GetTemperatureDSParameterTypeList();

                // With the switch off, pmList is null and false is passed, so the logic is asked
                // to configure without a sensor.
                bool confTempSensor = tempSenGroup != null && tempSenGroup.HasTemperatureSensorSwitch;
                if (tcLogic != null && drvTree != null && tcLogic.ConfigureMotorTemperatureSensor(drvTree, workBlock.Id, pmList, confTempSensor))
                {
                    await base.OnOkButton();
                }
            }
        }

        /// <summary>
        /// The collection holds two vectors of ten values, temperature and resistance. The motor's
        /// TempSensorRT table is copied only when it has exactly two columns, with the first column
        /// going to temperature and the second to resistance; otherwise the vectors keep their
        /// earlier values.
        /// </summary>
        protected virtual void InitTemperatureSensorDataSheetParaCol(TcDriveManagerLib.DMMotorType initmotortype)
        {
            if (temperatureSensorDataSheetParaCol == null)
            {

                temperatureSensorDataSheetParaCol = new TcDriveManagerLib.ManualDataSheetParameterCollection() { Name = Culture.Strings.Temperature_sensor, Fixed = true };
                temperatureSensorDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), Culture.Strings.Temperature, 10, UnitType.TEMPERATURE);
                temperatureSensorDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), Culture.Strings.Resistance, 10, UnitType.RESISTANCE);
            }

            if (initmotortype != null && initmotortype.DatabaseParameters != null)
            {
                TcDriveBase.DSParameterType value = initmotortype.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.TempSensorRT);
                if (value != null && value.DataTable != null && value.DataTable.Length == 2)
                {
                    temperatureSensorDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), value.DataTable[0].item);
                    temperatureSensorDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), value.DataTable[1].item);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no group or the sensor switch is off; otherwise returns three
        /// parameters in this order: sensor type, connection, and a two-column table of ten rows.
        /// </summary>
        protected virtual List<TcDriveBase.DSParameterType> GetTemperatureDSParameterTypeList()
        {

            List<TcDriveBase.DSParameterType> pmList = null;

            if (tempSenGroup != null && tempSenGroup.HasTemperatureSensorSwitch)
            {
                pmList = new List<TcDriveBase.DSParameterType>();

                //TEMPERATURE_SENSOR_TYPE
                TcDriveBase.DSParameterType pm = new TcDriveBase.DSParameterType() { Name = TcDriveBase.DataNameType.TempSensorType };
                int iVal = 0;
                // This check repeats the enclosing one and so always holds here; a selected value
                // that is not defined in TempSensorTypeEnum is written as 1.
                if (tempSenGroup.HasTemperatureSensorSwitch)
                {
                    iVal = (int)tempSenGroup.SelectedTempSensorTypeEnum;
                    if (!Enum.IsDefined(typeof(TcDriveManagerLib.TempSensorTypeEnum), iVal))
                    {
                        iVal = 1;
                    }
                }
                pm.Data = new TcDriveBase.ParameterTypeData() { type = TcDriveBase.DataTypeType.int64, Value = iVal.ToString() };
                pmList.Add(pm);


                // TEMPERATURE_SENSOR_CONNECTION
                pm = new TcDriveBase.DSParameterType();
                pm.Name = TcDriveBase.DataNameType.TempSensorCon;
                pm.Data = new TcDriveBase.ParameterTypeData() { type = TcDriveBase.DataTypeType.int64, Value = ((int)tempSenGroup.SelectedTempSensorConEnum).ToString() };
                pmList.Add(pm);

                // TEMPERATURE_SENSOR_DATATABLE_COLUMN2
                uint rows = 10;
                pm = new TcDriveBase.DSParameterType() { Name = TcDriveBase.DataNameType.TempSensorRT };
                // The entry is added before its table is built; since it is the same object, the
                // DataTable assigned at the end is part of the list item.
                pmList.Add(pm);

                // make data table
                List<TcDriveBase.ParameterTypeDataTable> dataTableList = new List<TcDriveBase.ParameterTypeDataTable>();
                // Column 0 (temperature) uses the pair's X unit and column 1 (resistance) its Y
                // unit.
                TcDriveBase.UnitFractionPair pair = SynchronAcMotorModel.GetDefaultParameterTableUnits(pm.Name);

                for (int index = 0; index < 2; index++)
                {
                    TcDriveBase.ParameterTypeDataTable dataTable = new TcDriveBase.ParameterTypeDataTable();
                    dataTableList.Add(dataTable);
                    dataTable.type = TcDriveBase.DataTypeType.DT_ARRAY;
                    TcDriveBase.UnitFraction fraction = index == 0 ? pair.X_Unit : pair.Y_Unit;
                    Privalix.TcDriveCommon.Unit.Unit fractionUnit = TcDriveBase.UnitUtil.GetUnitFromNumDenom(fraction.Numerator, fraction.Denominator);
                    dataTable.unitSiNumerator = fraction.Numerator;
                    dataTable.unitSiDenominator = fraction.Denominator;
                    dataTable.item = new double[rows];
                    for (int rowIndex = 0; rowIndex < rows; rowIndex++)
                    {
                        if (index == 0)
                        {
                            // Vector values are held in SI and are converted into the column's
                            // unit before storing, so the numbers agree with the numerator and
                            // denominator written just above.
                            dataTable.item[rowIndex] = fractionUnit.ConvertFromSI(tempSenGroup.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString())[rowIndex]);
                        }
                        else if (index == 1)
                        {
                            dataTable.item[rowIndex] = fractionUnit.ConvertFromSI(tempSenGroup.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString())[rowIndex]);
                        }
                    }
                }

                // setting data table
                pm.DataTable = dataTableList.ToArray();
            }
            return pmList;
        }
    }
}
