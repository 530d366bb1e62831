/*
 * Edits a motor's current-versus-torque or current-versus-force curve, which is held as two vector
 * parameters in the manual data sheet collection: one of current values and one of torque or force
 * values. RefreshView builds one grid editor per array element for each vector and subscribes to
 * it, so every edited value redraws the polynomial-fit diagram from the collection. Each column
 * has its own unit selector that can push the chosen unit into its editors. InitReset sets whether
 * the drive is rotary, which picks the torque or force wording and is passed on to validation.
 * Validate checks the curve only when automatic generation is switched off.
 */
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MiFiInputViewModel : GroupedManualInputDataViewModel
    {
        /// <summary>
        /// Set only by InitReset, so it stays false until InitReset runs; it selects the torque
        /// wording and is handed to DMUtil.ValidateMiOrFiCurve.
        /// </summary>
        private bool isRotary;
        private bool automaticGenerateMiFiCurve = true;
        public bool AutomaticGenerateMiFiCurve
        {
            get => automaticGenerateMiFiCurve;
            set
            {
                // Info is cleared only when SetProperty reports a change to true, because in
                // automatic mode Validate accepts the curve and an earlier curve error no longer
                // applies.
                if (SetProperty(ref automaticGenerateMiFiCurve, value))
                {
                    if (automaticGenerateMiFiCurve)
                        Info = null;
                }
            }
        }

        /// <summary>
        /// Checkbox caption chosen by InitReset from the rotary flag; this auto-property raises no
        /// change notification of its own.
        /// </summary>
        public string AutomaticGenerateMiFiCurveText { get; set; }

        public MiFiInputViewModel(ManualDataSheetParameterCollection manualDataSheetParaCol, MDEditorViewModel.DriveUnitGroup driveUnitGroup = MDEditorViewModel.DriveUnitGroup.Normal)
              : base(ManualDataSheetItemGroup.MiFiCurve, manualDataSheetParaCol, driveUnitGroup)
        {
            CurrentMDEditors = new System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel>();
            TorqueForceMDEditors = new System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel>();
            TorqueForceCurrentCurve = new PolyFitCharacteristicDiagram();
        }

        /// <summary>
        /// Rebinds the view model to a collection and a drive kind. It touches neither the editors
        /// nor the plot, so those keep showing the earlier data until RefreshView runs.
        /// </summary>
        internal void InitReset(ManualDataSheetParameterCollection manualDataSheetParaCol, bool isRotary)
        {
            this.isRotary = isRotary;
            this.manualDataSheetParaCol = manualDataSheetParaCol;
            this.AutomaticGenerateMiFiCurveText = isRotary ? Culture.Strings.Automatically_generate_the_tor : Culture.Strings.Automatically_generate_the_for;
            this.TorqueOrForceText = isRotary ? Culture.Strings.Torque : Culture.Strings.Force;
        }

        public PolyFitCharacteristicDiagram TorqueForceCurrentCurve { get; private set; }

        /// <summary>
        /// Reads both vectors from the collection on every call, so the diagram always shows the
        /// collection's current values. It returns without drawing when no collection is set.
        /// </summary>
        private void RefreshPlot()
        {
            if (ManualDataSheetParaCol == null)
                return;
            Vector currentArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.MiFi_I.ToString());
            Vector mOrFArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.MiFi_MorF.ToString());
            TorqueForceCurrentCurve.setData(new Vector(currentArr), new Vector(mOrFArr));
            TorqueForceCurrentCurve.RefreshPlot();
        }

        #region derived
        /// <summary>
        /// Rebuilds both editor lists from scratch. Handlers on the old editors are removed first,
        /// so discarded editors can no longer trigger redraws. Then each floating-point vector
        /// parameter named MiFi_I or MiFi_MorF gets one editor per element: an ArraySize of 3 gives
        /// rows I[0], I[1] and I[2], and an ArraySize of 0 leaves the list empty. The plot is
        /// redrawn at the end so it matches the new editors.
        /// </summary>
        internal override void RefreshView()
        {
            if (ManualDataSheetParaCol == null)
                return;
            // clear previose mdEditors
            foreach (MDEditorViewModel mdEditor in CurrentMDEditors)
            {
                mdEditor.PropertyChanged -= mdEditor_PropertyChanged;
            }
            CurrentMDEditors.Clear();
            foreach (MDEditorViewModel mdEditor in TorqueForceMDEditors)
            {
                mdEditor.PropertyChanged -= mdEditor_PropertyChanged; ;
            }
            TorqueForceMDEditors.Clear();
            foreach (ManualDataSheetItemWrapper itemWrapper in ManualDataSheetParaCol.ItemWrappers)
            {
                if (itemWrapper.ParaDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
                {
                    if (itemWrapper.ParaDef.propertyName == MotorDataNameTypeExtra.MiFi_I.ToString())
                    {
                        // The unit object is kept so the display-unit setter can change its Text
                        // later; until this line runs, currentUnit is null and that setter only
                        // stores the string.
                        currentUnit = UnitHelper.GetUnitFromUnitType(itemWrapper.ParaDef.unit);
                        CurrentDisplayUnits = currentUnit.GetUnitDisplayList();
                        for (int i = 0; i < itemWrapper.ArraySize; i++)
                        {
                            string rowDescription = string.Format("I[{0}]", i);
                            MDEditorViewModel mdEditor = new MDEditorViewModel(itemWrapper.ParaDef.propertyName, i, rowDescription, ManualDataSheetParaCol, itemWrapper.ConfigMode, "", "");
                            mdEditor.PropertyChanged += mdEditor_PropertyChanged;

                            // adjust the width, remove calculator, deccription and unit
                            mdEditor.ColDescriptionWidth = 0;
                            mdEditor.ColCalculatorWidth = 0;
                            mdEditor.ColUnitWidth = 0;

                            CurrentMDEditors.Add(mdEditor);
                        }
                    }
                    if (itemWrapper.ParaDef.propertyName == MotorDataNameTypeExtra.MiFi_MorF.ToString())
                    {
                        torqueForceUnit = UnitHelper.GetUnitFromUnitType(itemWrapper.ParaDef.unit);
                        TorqueForceDisplayUnits = torqueForceUnit.GetUnitDisplayList();
                        for (int i = 0; i < itemWrapper.ArraySize; i++)
                        {
                            // Row labels use M when the parameter's unit is a TorqueUnit and F
                            // otherwise, giving M[0] or F[0] for the first row.
                            string rowDescription = torqueForceUnit is TorqueUnit? string.Format("M[{0}]", i): string.Format("F[{0}]", i);
                            MDEditorViewModel mdEditor = new MDEditorViewModel(itemWrapper.ParaDef.propertyName, i, rowDescription, ManualDataSheetParaCol, itemWrapper.ConfigMode, "", "");
                            mdEditor.PropertyChanged += mdEditor_PropertyChanged;

                            // adjust the width, remove calculator, deccription and unit
                            mdEditor.ColDescriptionWidth = 0;
                            mdEditor.ColCalculatorWidth = 0;
                            mdEditor.ColUnitWidth = 0;

                            TorqueForceMDEditors.Add(mdEditor);
                        }
                    }
                }
            }
            RefreshPlot();
        }

        /// <summary>
        /// Only ValueInUnit changes trigger a redraw; all other editor property changes are ignored
        /// here.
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
        /// When true, choosing a new display unit for a column also sets it on every editor in that
        /// column; when false, only the column's unit object changes.
        /// </summary>
        private bool _convertIfUnitChanged = true; 
        public bool ConvertIfUnitChanged  { get => _convertIfUnitChanged; set => SetProperty(ref _convertIfUnitChanged,value); }

        #region for current unit
        private Unit currentUnit;
        public System.Collections.Generic.List<string> CurrentDisplayUnits { get; private set; }

        private string curCurrentDisplayUnit = string.Empty;
        /// <summary>
        /// The getter re-reads the unit's Text on each call, so it follows the unit object once
        /// RefreshView has created one. The setter does nothing if the text is unchanged. Otherwise
        /// it updates the unit, raises the notification, and pushes the text to each editor when
        /// ConvertIfUnitChanged is on. Before any unit exists, the value is only stored and
        /// returned.
        /// </summary>
        public string CurrentCurrentDisplayUnit
        {
            get
            {
                if (currentUnit != null) curCurrentDisplayUnit = currentUnit.Text;
                return curCurrentDisplayUnit;
            }
            set
            {
                if (currentUnit != null)
                {
                    if (currentUnit.Text != value)
                    {
                        currentUnit.Text = value;
                        OnPropertyChanged("CurrentCurrentDisplayUnit");
                        if (ConvertIfUnitChanged && CurrentMDEditors != null)
                        {
                            foreach (var mdFiComp in CurrentMDEditors)
                            {
                                mdFiComp.CurrentDisplayUnit = value;
                            }
                        }
                    }
                }
                else
                {
                    SetProperty(ref curCurrentDisplayUnit, value);
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel> CurrentMDEditors { get; private set; }
        #endregion

        #region for torque/force unit
        public string TorqueOrForceText { get; private set; }
        private Unit torqueForceUnit;
        public System.Collections.Generic.List<string> TorqueForceDisplayUnits { get; private set; }

        private string curResistanceDisplayUnit = string.Empty;
        /// <summary>
        /// Same pattern as CurrentCurrentDisplayUnit, applied to the torque or force unit and to
        /// TorqueForceMDEditors.
        /// </summary>
        public string CurrentTorqueForceDisplayUnit
        {
            get
            {
                if (torqueForceUnit != null) curResistanceDisplayUnit = torqueForceUnit.Text;
                return curResistanceDisplayUnit;
            }
            set
            {
                if (torqueForceUnit != null)
                {
                    if (torqueForceUnit.Text != value)
                    {
                        torqueForceUnit.Text = value;
                        OnPropertyChanged("CurrentTorqueForceDisplayUnit");
                        if (ConvertIfUnitChanged && TorqueForceMDEditors != null)
                        {
                            foreach (var mdFiComp in TorqueForceMDEditors)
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
        public System.Collections.ObjectModel.ObservableCollection<MDEditorViewModel> TorqueForceMDEditors { get; private set; }
        #endregion

        /// <summary>
        /// Always clears Info first. In automatic mode it returns true without reading the vectors.
        /// Otherwise both vectors go to DMUtil.ValidateMiOrFiCurve together with the rotary flag,
        /// and IsValid decides the result. A null result counts as invalid and sets no message, and
        /// silent validation leaves Info null whatever the outcome.
        /// </summary>
        internal override bool Validate(bool bSilentValidation = false)
        {
            Info = null;
            if (!automaticGenerateMiFiCurve)
            {
                Vector currentArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.MiFi_I.ToString());
                Vector mOrFArr = ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.MiFi_MorF.ToString());
                VerifyResult verifyResult = DMUtil.ValidateMiOrFiCurve(isRotary, currentArr.ToArray(), mOrFArr.ToArray());
                if (verifyResult != null)
                {
                    if (!bSilentValidation)
                        Info = verifyResult.ErrMessage;
                    return verifyResult.IsValid;
                }
                return false;
            }
            return true;
        }
    }
}
