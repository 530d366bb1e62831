/*
 * Lets the user pick a motor temperature sensor type and connection and edit its
 * temperature-to-resistance table, which is held as two vector parameters in the manual data sheet
 * collection. Selecting a type by its XML enum name loads that type's default table through
 * DMUtil, writes it into the collection, and rebuilds the per-element editors and the diagram.
 * Each edited value redraws the diagram, and each column has a unit selector that can push its
 * unit into the editors. Turning the sensor switch on with no type chosen selects a default type.
 * Validate requires a connection and strictly increasing temperatures, but only while the switch
 * is on and a type is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System.Text;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class TemperatureSensorInputViewModel : GroupedManualInputDataViewModel
    {
        private bool hasTemperatureSensorSwitch;
        /// <summary>
        /// The setter always raises a change notification, even when the value is unchanged.
        /// Switching on while the type is still Item0noswitchorsensor goes through
        /// SelectedTemperatureSensorType, so the Item4KTY84130 default table is loaded into the
        /// collection. Switching off keeps the chosen type and its table.
        /// </summary>
        public bool HasTemperatureSensorSwitch
        {
            get => hasTemperatureSensorSwitch;
            set
            {
                if (hasTemperatureSensorSwitch != value)
                {
                    hasTemperatureSensorSwitch = value;
                    if (hasTemperatureSensorSwitch && selTempSensorTypeEnum == TempSensorTypeEnum.Item0noswitchorsensor)
                    {
                        SelectedTemperatureSensorType = DMUtil.GetXmlEnumName(TempSensorTypeEnum.Item4KTY84130);
                    }
                }
                RaisePropertyChanged("HasTemperatureSensorSwitch");
            }
        }
        /// <summary>
        /// Holds the names of every TempSensorTypeEnum value except Item0noswitchorsensor, so the
        /// no-sensor choice cannot be picked from this list.
        /// </summary>
        public List<String> TemperatureSensorTypes { get; private set; }
        private string selTempSensorTypeStr;
        /// <summary>
        /// The sensor-type reaction runs only when SetProperty reports a new string, but
        /// HasTemperatureSensorSwitch is announced again on every assignment.
        /// </summary>
        public string SelectedTemperatureSensorType
        {
            get => selTempSensorTypeStr;
            set
            {
                if (SetProperty(ref selTempSensorTypeStr, value))
                {
                    OnSelTemperatureSensorTypeChanged();
                }
                RaisePropertyChanged("HasTemperatureSensorSwitch");
            }
        }

        public List<TempSensorConAndInfo> TemperatureSensorConnections { get; private set; }
        /// <summary>
        /// This auto-property raises no notification itself; the SelectedTempSensorConEnum setter
        /// raises one for it.
        /// </summary>
        public TempSensorConAndInfo SelectedTemperatureSensorConnection { get; set; }

        /// <summary>
        /// Maps between the selected connection entry and its enum, and a null selection reads as
        /// Item0Noconnect. Setting picks the first entry with that enum. If no entry matches, the
        /// selection becomes null and reads back as Item0Noconnect, which Validate rejects.
        /// </summary>
        public TempSensorConEnum SelectedTempSensorConEnum
        {
            get
            {
                if (SelectedTemperatureSensorConnection == null)
                    return TempSensorConEnum.Item0Noconnect;

                return SelectedTemperatureSensorConnection.TempSensorCon;
            }
            set
            {
                if (TemperatureSensorConnections != null)
                {
                    SelectedTemperatureSensorConnection = TemperatureSensorConnections.FirstOrDefault(p => p.TempSensorCon == value);
                }
                RaisePropertyChanged("SelectedTemperatureSensorConnection");
            }
        }

        /// <summary>
        /// Kept in step with selTempSensorTypeStr by OnSelTemperatureSensorTypeChanged; Validate
        /// and the switch setter read this enum rather than the string.
        /// </summary>
        private TempSensorTypeEnum selTempSensorTypeEnum;
        public TempSensorTypeEnum SelectedTempSensorTypeEnum => selTempSensorTypeEnum;

        /// <summary>
        /// Fills the type list and preselects the first connection when WholeList is non-empty. No
        /// sensor type is selected here, so the table stays as the collection holds it until a type
        /// is chosen.
        /// </summary>
        public TemperatureSensorInputViewModel(ManualDataSheetParameterCollection manualDataSheetParaCol, MDEditorViewModel.DriveUnitGroup driveUnitGroup = MDEditorViewModel.DriveUnitGroup.Normal)
            : base(ManualDataSheetItemGroup.TemperatureSensor, manualDataSheetParaCol, driveUnitGroup)
        {
            TemperatureSensorTypes = new List<string>();
            foreach (TempSensorTypeEnum type in Enum.GetValues(typeof(TempSensorTypeEnum)))
            {
                if (type != TempSensorTypeEnum.Item0noswitchorsensor)
                {
                    TemperatureSensorTypes.Add(DMUtil.GetXmlEnumName(type));
                }
            }
            TemperatureSensorConnections = TempSensorConAndInfo.WholeList;
            if (TemperatureSensorConnections.Count > 0)
            {
                SelectedTemperatureSensorConnection = TemperatureSensorConnections.First();
            }
            TemperatureMDEditors = new System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel>();
            ResistanceMDEditors = new System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel>();
            TemperatureResistanceCurve = new BaseCharacteristicDiagram();
        }

        /// <summary>
        /// Finds the enum whose XML name equals the selected string; if no name matches, the
        /// previous enum value stays. For any type other than Item0noswitchorsensor it writes that
        /// type's default temperature and resistance arrays into the collection and clears Info,
        /// but only when DMUtil reports that defaults exist. The editors and plot are rebuilt in
        /// either case. Selecting the no-sensor type leaves the table and the view untouched.
        /// </summary>
        private void OnSelTemperatureSensorTypeChanged()
        {
            foreach (TempSensorTypeEnum type in Enum.GetValues(typeof(TempSensorTypeEnum)))
            {
                if (DMUtil.GetXmlEnumName(type) == selTempSensorTypeStr)
                {
                    selTempSensorTypeEnum = type;
                    break;
                }
            }
            if (selTempSensorTypeEnum != TempSensorTypeEnum.Item0noswitchorsensor)
            {
                double[] tempratureArr = null;
                double[] resistanceArr = null;
                if (DMUtil.GetDefautlMotorTempSensorRTValues(selTempSensorTypeEnum, ref tempratureArr, ref resistanceArr))
                {
                    ManualDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), (Vector)tempratureArr);
                    ManualDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), (Vector)resistanceArr);
                    Info = string.Empty;
                }
                RefreshView();
            }
        }

        /// <summary>
        /// Tells whether the collection's current table corresponds to the given type. When both
        /// vectors equal a zero vector of the temperature length, the table counts as
        /// Item0noswitchorsensor only. Any other table matches a real type when both vectors equal
        /// that type's defaults from DMUtil. Missing vectors, a type without defaults, or a
        /// non-zero table checked against Item0noswitchorsensor all give false.
        /// </summary>
        internal bool IsTempSensorTypeMatchsCurrentValues(TempSensorTypeEnum eTempSenorType)
        {
            Vector tempratureArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString());
            Vector resistanceArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString());
            if (tempratureArr != null && resistanceArr != null)
            {
                double[] zeroArr = new double[tempratureArr.Count()];
                if (resistanceArr.Equals((Vector)zeroArr) && tempratureArr.Equals((Vector)zeroArr))
                {
                    return eTempSenorType == TempSensorTypeEnum.Item0noswitchorsensor;
                }
                else if (eTempSenorType != TempSensorTypeEnum.Item0noswitchorsensor)
                {
                    double[] tempratureArrTmp = null;
                    double[] resistanceArrTmp = null;
                    if (DMUtil.GetDefautlMotorTempSensorRTValues(eTempSenorType, ref tempratureArrTmp, ref resistanceArrTmp))
                    {
                        if (tempratureArr.Equals((Vector)tempratureArrTmp) && resistanceArr.Equals((Vector)resistanceArrTmp))
                            return true;
                    }
                }
            }
            return false;
        }

        public BaseCharacteristicDiagram TemperatureResistanceCurve { get; private set; }

        /// <summary>
        /// Reads both vectors from the collection and passes them straight to the diagram, so each
        /// call draws the collection's current values.
        /// </summary>
        private void RefreshPlot()
        {
            Vector tempratureArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString());
            Vector resistanceArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString());
            TemperatureResistanceCurve.setData(tempratureArr,resistanceArr);
            TemperatureResistanceCurve.RefreshPlot();
        }

        #region derived
        /// <summary>
        /// Old editors are unsubscribed before the lists are cleared, so discarded editors stop
        /// redrawing the plot. Then one editor per element is created for the TemperatureSensorRT_T
        /// and TemperatureSensorRT_R vectors: with ArraySize 4 that gives rows T[0] to T[3] and
        /// R[0] to R[3]. The plot is redrawn last.
        /// </summary>
        internal override void RefreshView()
        {
            // clear previose mdEditors
            foreach (MDEditorViewModel mdEditor in TemperatureMDEditors)
            {
                mdEditor.PropertyChanged -= mdEditor_PropertyChanged;
            }
            TemperatureMDEditors.Clear();
            foreach (MDEditorViewModel mdEditor in ResistanceMDEditors)
            {
                mdEditor.PropertyChanged -= mdEditor_PropertyChanged; ;
            }
            ResistanceMDEditors.Clear();
            foreach (ManualDataSheetItemWrapper itemWrapper in ManualDataSheetParaCol.ItemWrappers)
            {
                if (itemWrapper.ParaDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
                {
                    if (itemWrapper.ParaDef.propertyName == MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString())
                    {
                        // The unit object is kept so CurrentTemeratureDisplayUnit can change its
                        // Text later; before this line runs, that setter only stores the string.
                        tempratureUnit = UnitHelper.GetUnitFromUnitType(itemWrapper.ParaDef.unit);
                        TemperatureDisplayUnits = tempratureUnit.GetUnitDisplayList();
                        for (int i = 0; i < itemWrapper.ArraySize; i++)
                        {
                            string rowDescription = string.Format("T[{0}]", i);
                            MDEditorViewModel mdEditor = new MDEditorViewModel(itemWrapper.ParaDef.propertyName, i, rowDescription, ManualDataSheetParaCol, itemWrapper.ConfigMode, "", "");
                            mdEditor.PropertyChanged += mdEditor_PropertyChanged;

                            // adjust the width, remove calculator, deccription and unit
                            mdEditor.ColDescriptionWidth = 0;
                            mdEditor.ColCalculatorWidth = 0;
                            mdEditor.ColUnitWidth = 0;

                            TemperatureMDEditors.Add(mdEditor);
                        }
                    }
                    if (itemWrapper.ParaDef.propertyName == MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString())
                    {
                        resistanceUnit = UnitHelper.GetUnitFromUnitType(itemWrapper.ParaDef.unit);
                        ResistanceDisplayUnits = resistanceUnit.GetUnitDisplayList();
                        for (int i = 0; i < itemWrapper.ArraySize; i++)
                        {
                            string rowDescription = string.Format("R[{0}]", i);
                            MDEditorViewModel mdEditor = new MDEditorViewModel(itemWrapper.ParaDef.propertyName, i, rowDescription, ManualDataSheetParaCol, itemWrapper.ConfigMode, "", "");
                            mdEditor.PropertyChanged += mdEditor_PropertyChanged;

                            // adjust the width, remove calculator, deccription and unit
                            mdEditor.ColDescriptionWidth = 0;
                            mdEditor.ColCalculatorWidth = 0;
                            mdEditor.ColUnitWidth = 0;

                            ResistanceMDEditors.Add(mdEditor);
                        }
                    }
                }
            }
            RefreshPlot();
        }

        /// <summary>
        /// Only ValueInUnit changes redraw the temperature-resistance plot.
        /// </summary>
        private void mdEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is MDEditorViewModel &&
                e.PropertyName == "ValueInUnit")
            {
                RefreshPlot();
            }
        }
        #endregion

        /// <summary>
        /// When true, a new unit choice for a column is also set on every editor in that column.
        /// </summary>
        private bool _convertIfUnitChanged = true;
        public bool ConvertIfUnitChanged
        {
            get => _convertIfUnitChanged;
            set => SetProperty(ref _convertIfUnitChanged, value);
        }

        #region for temperature unit
        private Unit tempratureUnit;
        public List<string> TemperatureDisplayUnits { get; private set; }
        private string curTemperatureDisplayUnit = string.Empty;
        /// <summary>
        /// The getter follows the temperature unit's Text once RefreshView has created the unit.
        /// The setter ignores an unchanged text. Otherwise it updates the unit, raises the
        /// notification, and pushes the text to each temperature editor when ConvertIfUnitChanged
        /// is on. Without a unit it only stores the string.
        /// </summary>
        public string CurrentTemeratureDisplayUnit
        {
            get
            {
                if (tempratureUnit != null) curTemperatureDisplayUnit = tempratureUnit.Text;
                return curTemperatureDisplayUnit;
            }
            set
            {
                if (tempratureUnit != null)
                {
                    if (tempratureUnit.Text != value)
                    {
                        tempratureUnit.Text = value;
                        OnPropertyChanged("CurrentTemeratureDisplayUnit");
                        if (ConvertIfUnitChanged && TemperatureMDEditors != null)
                        {
                            foreach (var mdFiComp in TemperatureMDEditors)
                            {
                                mdFiComp.CurrentDisplayUnit = value;
                            }
                        }
                    }
                }
                else
                {
                    SetProperty(ref curTemperatureDisplayUnit, value);
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel> TemperatureMDEditors { get; private set; }
        #endregion

        #region for resistance unit
        private Unit resistanceUnit;
        public List<string> ResistanceDisplayUnits { get; private set; }

        private string curResistanceDisplayUnit = string.Empty;
        /// <summary>
        /// Same logic as CurrentTemeratureDisplayUnit, applied to the resistance unit and to
        /// ResistanceMDEditors.
        /// </summary>
        public string CurrentResistanceDisplayUnit
        {
            get
            {
                if (resistanceUnit != null) curResistanceDisplayUnit = resistanceUnit.Text;
                return curResistanceDisplayUnit;
            }
            set
            {
                if (resistanceUnit != null)
                {
                    if (resistanceUnit.Text != value)
                    {
                        resistanceUnit.Text = value;
                        OnPropertyChanged("CurrentResistanceDisplayUnit");
                        if (ConvertIfUnitChanged && ResistanceMDEditors != null)
                        {
                            foreach (var mdFiComp in ResistanceMDEditors)
                            {
                                mdFiComp.CurrentDisplayUnit = value;
                            }
                        }
                    }
                }
                else
                {
                    SetProperty(ref curResistanceDisplayUnit, value);
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel> ResistanceMDEditors { get; private set; }
        #endregion

        /// <summary>
        /// Returns true without any check unless the switch is on and a real type is selected. In
        /// that case a missing connection fails with a connection message. The temperatures must
        /// also rise strictly from each entry to the next; resistance values are not checked here.
        /// </summary>
        internal override bool Validate(bool bSilentValidation = false)
        {
            Info = null;
            if (hasTemperatureSensorSwitch && selTempSensorTypeEnum != TempSensorTypeEnum.Item0noswitchorsensor)
            {
                if (SelectedTempSensorConEnum == TempSensorConEnum.Item0Noconnect)
                {
                    if (!bSilentValidation)
                        Info = string.Format(Culture.Strings.Temperature_sensor_connection_);
                    return false;
                }
                Vector tempratureArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString());
                Vector resistanceArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString());

                string err1 = string.Empty;
                string err2 = string.Empty;
                // Looping while i + 1 < Size compares each adjacent pair without indexing past the
                // end, so tables with fewer than two entries pass unchecked.
                for (int i = 0; i + 1 < tempratureArr.Size; i++)
                {
                    // A difference below double.Epsilon means zero or negative, since Epsilon is
                    // the smallest positive double. For example, 20, 20, 40 fails at the first
                    // pair, while 20, 40, 60 passes.
                    if (tempratureArr[i+1] - tempratureArr[ i] < double.Epsilon)
                    {
                        // In silent mode it fails at the first fault without setting err1 or Info.
                        if (bSilentValidation)
                            return false;
                        err1 = Culture.Strings.Temperature_has_to_be_increasing;
                        break;
                    }
                }
                // Reached with no recorded error, so the table is accepted.
                if (string.IsNullOrEmpty(err1) && string.IsNullOrEmpty(err2))
                    return true;

                // Each non-empty message becomes its own line in Info; in silent mode this step is
                // skipped and the method only returns false.
                if (!bSilentValidation)
                {
                    StringBuilder sb = new StringBuilder();
                    if (!string.IsNullOrEmpty(err1))
                        sb.AppendLine(err1);
                    if (!string.IsNullOrEmpty(err2))
                        sb.AppendLine(err2);
                    Info = sb.ToString();
                }
                return false;
            }
            return true;
        }
    }
}
