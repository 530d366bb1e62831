/*
 * Edits an Lq-over-current curve as two rows of per-element editors, one for the current vector
 * Lqi_I and one for the inductance vector Lqi_Lq, and draws the pair as a characteristic diagram.
 * RefreshView rebuilds both editor lists from the parameter collection's floating-point vector
 * items, subscribes to each editor and then redraws. Any later ValueInUnit change from an editor
 * redraws again through mdEditor_PropertyChanged. The two display-unit properties wrap Unit
 * objects that only exist once RefreshView has found the matching vector. When conversion is
 * enabled, a unit change is pushed to every editor of that row. Validate checks both vectors
 * together through DMUtil.ValidateLqiCurve.
 */
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class LqiInputViewModel : GroupedManualInputDataViewModel
    {
        /// <summary>
        /// When true, choosing a new display unit for a row also switches every editor in that row
        /// to it. When false, only the Unit object's text changes.
        /// </summary>
        private bool _convertIfUnitChanged = true;
        public bool ConvertIfUnitChanged
        {
            get { return _convertIfUnitChanged; }
            set { SetProperty(ref _convertIfUnitChanged, value); }
        }

        /// <summary>
        /// Cached unit text for the current row. It serves as the value while currentUnit is still
        /// null, that is before RefreshView has found an Lqi_I vector.
        /// </summary>
        private string curCurrentDisplayUnit = String.Empty;
        private Privalix.TcDriveCommon.Unit.Unit currentUnit;
        public List<String> CurrentDisplayUnits { get; private set; }
        public string CurrentCurrentDisplayUnit
        {
            // Once a Unit exists, its Text wins and overwrites the cache, so the cache only
            // matters before the first RefreshView.
            get
            {
                if (currentUnit != null)
                {
                    curCurrentDisplayUnit = currentUnit.Text;
                }
                return curCurrentDisplayUnit;
            }
            set
            {
                // With a Unit present, a value equal to its Text is ignored. Otherwise the Unit
                // text changes, bindings are notified and, if ConvertIfUnitChanged is set, each
                // current editor receives the same unit string.
                if (currentUnit != null)
                {
                    if (currentUnit.Text != value)
                    {
                        this.currentUnit.Text = value;
                        OnPropertyChanged("CurrentCurrentDisplayUnit");
                        if (this.ConvertIfUnitChanged && this.CurrentMDEditors != null)
                        {
                            foreach (var md in this.CurrentMDEditors)
                            {
                                md.CurrentDisplayUnit = value;
                            }
                        }
                    }
                }
                else
                {
                    // Without a Unit, only the cached string is stored and notified; no editor is
                    // touched.
                    SetProperty(ref curCurrentDisplayUnit, value);
                }
            }
        }

        public ObservableCollection<MDEditorViewModel> CurrentMDEditors { get; private set; }

        public string InductanceText { get; private set; }

        private string curInductanceDisplayUnit = String.Empty;
        private Privalix.TcDriveCommon.Unit.Unit inductanceUnit;
        public List<String> InductanceDisplayUnits { get; private set; }

        /// <summary>
        /// Same pattern as CurrentCurrentDisplayUnit, but bound to inductanceUnit and
        /// InductanceMDEditors.
        /// </summary>
        public string CurrentInductanceDisplayUnit
        {
            get
            {
                if (inductanceUnit != null)
                {
                    curInductanceDisplayUnit = inductanceUnit.Text;
                }
                return curInductanceDisplayUnit;
            }
            set
            {
                if (inductanceUnit != null)
                {
                    if (inductanceUnit.Text != value)
                    {
                        this.inductanceUnit.Text = value;
                        OnPropertyChanged("CurrentInductanceDisplayUnit");
                        if (this.ConvertIfUnitChanged && this.InductanceMDEditors != null)
                        {
                            foreach (var md in this.InductanceMDEditors)
                            {
                                md.CurrentDisplayUnit = value;
                            }
                        }
                    }
                }
                else
                {
                    SetProperty(ref curInductanceDisplayUnit, value);
                }
            }
        }

        public ObservableCollection<MDEditorViewModel> InductanceMDEditors { get; private set; }

        public BaseCharacteristicDiagram InductanceCurrentCurve { get; private set; }

        public LqiInputViewModel(ManualDataSheetParameterCollection manualDataSheetParaCol, MDEditorViewModel.DriveUnitGroup driveUnitGroup = MDEditorViewModel.DriveUnitGroup.Normal)
            : base(ManualDataSheetItemGroup.LqiCurve, manualDataSheetParaCol, driveUnitGroup)
        {
            // Both collections start empty so RefreshView can iterate them before the first build.
            // The diagram object is created once and only receives new data later.
            CurrentMDEditors = new ObservableCollection<MDEditorViewModel>();
            InductanceMDEditors = new ObservableCollection<MDEditorViewModel>();
            this.InductanceCurrentCurve = new BaseCharacteristicDiagram();
        }

        /// <summary>
        /// Points the group at a new parameter collection and resets the label text. Existing
        /// editors stay as they were until RefreshView runs.
        /// </summary>
        internal void InitReset(ManualDataSheetParameterCollection manualDataSheetParaCol)
        {
            this.manualDataSheetParaCol = manualDataSheetParaCol;

            this.InductanceText = "Inductance Lq";
        }

        /// <summary>
        /// Reads both vectors fresh from the parameter collection and hands them to the diagram,
        /// current vector first and Lq vector second, then redraws. It does nothing without a
        /// collection.
        /// </summary>
        private void RefreshPlot()
        {
            if (this.ManualDataSheetParaCol == null) { return; }

            var iValue = this.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_I.ToString());
            var lqValue = this.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_Lq.ToString());
            this.InductanceCurrentCurve.setData(new Vector(iValue), new Vector(lqValue));

            this.InductanceCurrentCurve.RefreshPlot();
        }

        internal override void RefreshView()
        {
            if (this.ManualDataSheetParaCol == null) { return; }

            // Handlers are detached before clearing. Otherwise discarded editors would keep
            // calling mdEditor_PropertyChanged and stay referenced by this view model.
            foreach (var md in this.CurrentMDEditors)
            {
                md.PropertyChanged -= this.mdEditor_PropertyChanged;
            }
            this.CurrentMDEditors.Clear();

            foreach (var md in this.InductanceMDEditors)
            {
                md.PropertyChanged -= this.mdEditor_PropertyChanged;
            }
            this.InductanceMDEditors.Clear();

            foreach (var ipt in this.ManualDataSheetParaCol.ItemWrappers)
            {
                // Only floating-point vector items become editors. A vector named Lqi_I or Lqi_Lq
                // gets one editor per element, so an ArraySize of 3 gives the labels I[0], I[1],
                // I[2].
                if (ipt.ParaDef.paramType == Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
                {
                    if (ipt.ParaDef.propertyName == MotorDataNameTypeExtra.Lqi_I.ToString())
                    {
                        // The Unit and its display list are replaced on every rebuild, so the unit
                        // getter then reflects this parameter's unit type.
                        this.currentUnit = UnitHelper.GetUnitFromUnitType(ipt.ParaDef.unit);
                        this.CurrentDisplayUnits = this.currentUnit.GetUnitDisplayList();
                        for (int idx = 0; idx < ipt.ArraySize; idx++)
                        {
                            var md = new MDEditorViewModel(ipt.ParaDef.propertyName, idx, String.Format("I[{0}]", idx), this.ManualDataSheetParaCol, ipt.ConfigMode);
                            md.PropertyChanged += this.mdEditor_PropertyChanged;
                            md.ColDescriptionWidth = 0; md.ColCalculatorWidth = 0; md.ColUnitWidth = 0;  // hide the MotorDataEditor's trailing 3 columns
                            this.CurrentMDEditors.Add(md);
                        }
                    }

                    if (ipt.ParaDef.propertyName == MotorDataNameTypeExtra.Lqi_Lq.ToString())
                    {
                        this.inductanceUnit = UnitHelper.GetUnitFromUnitType(ipt.ParaDef.unit);
                        this.InductanceDisplayUnits = this.inductanceUnit.GetUnitDisplayList();
                        for (int idx = 0; idx < ipt.ArraySize; idx++)
                        {
                            var md = new MDEditorViewModel(ipt.ParaDef.propertyName, idx, String.Format("Lq[{0}]", idx), this.ManualDataSheetParaCol, ipt.ConfigMode);
                            md.PropertyChanged += this.mdEditor_PropertyChanged;
                            md.ColDescriptionWidth = 0; md.ColCalculatorWidth = 0; md.ColUnitWidth = 0; // hide the MotorDataEditor's trailing 3 columns
                            this.InductanceMDEditors.Add(md);
                        }
                        // Takes the display unit of the first Lq editor as the row's unit and
                        // notifies the binding. This expects an ArraySize of at least one, since
                        // First() throws on an empty collection.
                        this.curInductanceDisplayUnit = this.InductanceMDEditors.First().CurrentDisplayUnit;
                        this.inductanceUnit.Text = this.curInductanceDisplayUnit;
                        RaisePropertyChanged("CurrentInductanceDisplayUnit");
                    }
                }
            }

            // Redraws once after both rows exist, not once per editor.
            this.RefreshPlot();
        }

        void mdEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ValueInUnit changes coming from an editor trigger a redraw; other editor
            // property changes are ignored.
            if (sender is MDEditorViewModel && e.PropertyName == "ValueInUnit")
            {
                // MotorDataEditor(s): changed -> Refresh Plot.
                this.RefreshPlot();
            }
        }


        internal override bool Validate(bool bSilentValidation = false)
        {
            // Info is cleared first so a stale message does not outlive a passing validation. With
            // bSilentValidation it also stays empty on failure.
            Info = null;

            var iValue = this.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_I.ToString());
            var lqValue = this.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_Lq.ToString());
            var validationResult = DMUtil.ValidateLqiCurve(iValue.ToArray(), lqValue.ToArray());
            if (validationResult != null)
            {
                if (!bSilentValidation)
                {
                    Info = validationResult.ErrMessage;
                }
                return validationResult.IsValid;
            }
            // A null result from DMUtil is treated as invalid.
            return false;
        }
    }
}
