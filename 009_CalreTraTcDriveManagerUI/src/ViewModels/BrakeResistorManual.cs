/*
 * Builds tree nodes that list brake resistor types, and a view model for typing an external brake
 * resistor's datasheet in by hand. A group node creates one child per resistor in its list when it
 * is constructed, and each child composes its label from the order code plus the resistance and
 * continuous power. For the manual input, InitResetManualInputs fills a parameter collection with
 * text and double entries, taken from a given resistor or set to empty and zero. It then builds a
 * separate two-column overload factor table and calls RefreshView, which rebuilds the editors.
 * Validate checks the typed values, and TryGetInputDMBrakeResistorType packs both collections into
 * a new manual-input resistor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerUI.ViewModels;
using CalreTra.TcDriveManagerUI.Views;
using System.Collections.ObjectModel;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Group node whose children are built eagerly. The list passed in must not be null, because
    /// the constructor enumerates it straight away.
    /// </summary>
    public class BrakeResistorGroupViewModel : TreeViewItemViewModel
    {
        private List<BrakeResistanceType> brakeResistors;

        public BrakeResistorGroupViewModel(TreeViewItemViewModel parent, string name, List<BrakeResistanceType> brakeResistors) : base(parent)
        {
            Text = name;
            this.brakeResistors = brakeResistors;
            // Runs after the list field is assigned, because LoadChildren reads that field.
            LoadChildren();
        }

        /// <summary>
        /// Adds one child per entry without clearing Children first, so each further call appends
        /// the full set again.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var brakResistor in brakeResistors)
            {
                Children.Add(new BrakeResistorTreeViewModel(this, brakResistor));
            }
        }
    }

    public class BrakeResistorTreeViewModel : TreeViewItemViewModel
    {
        private BrakeResistanceType brakeResistor;

        public BrakeResistanceType BrakeResistor
        {
            get { return brakeResistor; }
        }

        /// <summary>
        /// Numbers in the label are formatted with the invariant culture, not the current UI
        /// culture.
        /// </summary>
        private System.Globalization.CultureInfo curCulture = System.Globalization.CultureInfo.InvariantCulture;
        public BrakeResistorTreeViewModel(TreeViewItemViewModel parent, BrakeResistanceType brakeResistor) : base(parent)
        {
            this.brakeResistor = brakeResistor;
            SetName();
        }

        /// <summary>
        /// Produces "&lt;order code&gt; (&lt;Resistance&gt;: r; &lt;Continous power&gt;: p )". If
        /// no model can be created, only the order code is shown. If both values are zero or
        /// missing, the label becomes "&lt;order code&gt; ( )". A null resistor leaves Text
        /// untouched.
        /// </summary>
        private void SetName()
        {
            if (brakeResistor != null)
            {
                StringBuilder sb = new StringBuilder();                
                sb.Append(brakeResistor.OrderCode);
                var brModel = BrakeResistanceModel.createBrakeResistanceModel(brakeResistor, true);
                if (brModel != null)
                {
                    sb.Append(" (");
                    // Values whose SI value is zero or negative are left out. If only resistance
                    // is shown, its trailing "; " still stays before " )".
                    if (brModel.Resistance != null && brModel.Resistance.ValueInSI > 0)
                    {
                        sb.Append(Strings.Resistance + string.Format(": {0}; ", brModel.Resistance.ToString(this.curCulture)));
                    }
                    if (brModel.NominalPower != null && brModel.NominalPower.ValueInSI > 0)
                    {
                        sb.Append(Strings.Continous_power + string.Format(": {0}", brModel.NominalPower.ToString(this.curCulture)));
                    }
                    sb.Append(" )");
                }
                Text = sb.ToString();
            }
        }
    }

    public class BrakeResistorManualInputViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        /// <summary>
        /// Item1 is the lower and Item2 the upper bound, both inclusive, and both are compared with
        /// the SI values stored in the collection. A null tuple turns the range check off.
        /// </summary>
        private Tuple<double, double> allowedResistanceRange;
        private Tuple<double, double> allowedPowerRange;
        /// <summary>
        /// Passed to every editor that RefreshView creates.
        /// </summary>
        private MDEditorViewModel.DriveUnitGroup driveUnitGroup;
        /// <summary>
        /// Filled by InitResetManualInputs and read by RefreshView, Validate and
        /// TryGetInputDMBrakeResistorType.
        /// </summary>
        private CalreTra.TcDriveManagerLib.ManualDataSheetParameterCollection manualDataSheetParaCol = new CalreTra.TcDriveManagerLib.ManualDataSheetParameterCollection();
        /// <summary>
        /// Remembered so that the overload factor table and its visibility can be looked up later
        /// from this resistor's database parameters.
        /// </summary>
        private CalreTra.TcDriveManagerLib.ExternalBrakeResistorType initextBR;        

        public BrakeResistorManualInputViewModel(Tuple<double, double> allowedResistanceRange, Tuple<double, double> allowedPowerRange, MDEditorViewModel.DriveUnitGroup driveUnitGroup = MDEditorViewModel.DriveUnitGroup.Normal)
        {
            this.allowedResistanceRange = allowedResistanceRange;
            this.allowedPowerRange = allowedPowerRange;
            this.driveUnitGroup = driveUnitGroup;
        }

        public CalreTra.TcDriveManagerLib.ManualDataSheetParameterCollection ManualDataSheetParaCol { get { return manualDataSheetParaCol; } }
        /// <summary>
        /// Call this before Validate or TryGetInputDMBrakeResistorType: it fills both collections
        /// and creates the editors through RefreshView.
        /// </summary>
        public void InitResetManualInputs(CalreTra.TcDriveManagerLib.ExternalBrakeResistorType initextBR)
        {
            this.initextBR = initextBR;
            // In this branch DatabaseType, Resistance and NominalPower are dereferenced without
            // checks, so they must be non-null.
            if (initextBR != null && initextBR.BrakeResistanceModel != null)
            {
                this.manualDataSheetParaCol.EnsureTextItemWrapper("Vendor", "Vendor", initextBR.VendorName);
                // nameof is evaluated at compile time to "OrderCode", so nothing is dereferenced
                // here. This is the same key that TryGetInputDMBrakeResistorType reads back.
                this.manualDataSheetParaCol.EnsureTextItemWrapper(nameof(initextBR.DatabaseType.OrderCode), "Order code", initextBR.DatabaseType.OrderCode);
                // A missing maximum DC link voltage becomes 0, which Validate later reports as not
                // greater than 0.
                var maxDCLinkVoltage = initextBR.BrakeResistanceModel.MaxDCLinkVoltage != null ? initextBR.BrakeResistanceModel.MaxDCLinkVoltage.ValueInSI : 0;
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.MaxDCLinkVoltage.ToString(), "Max DC link voltage", Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, maxDCLinkVoltage);
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.Resistance.ToString(), "Resistance", Privalix.TcDriveCommon.Systems.UnitType.RESISTANCE, initextBR.BrakeResistanceModel.Resistance.ValueInSI);
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.NominalPower.ToString(), "Continous power", Privalix.TcDriveCommon.Systems.UnitType.POWER, initextBR.BrakeResistanceModel.NominalPower.ValueInSI);
                // A missing cycle time defaults to 120 here, but the empty branch below uses 0.
                // The Comment set on the returned wrapper is copied to its editor in RefreshView.
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.OverloadBaseTime.ToString(), "Cycle time of brake resistor", Privalix.TcDriveCommon.Systems.UnitType.TIME, initextBR.BrakeResistanceModel.OverloadBaseTime != null ? initextBR.BrakeResistanceModel.OverloadBaseTime.ValueInSI : 120).Comment = Strings.A_typical_cycle_time_for_a_res;
            }
            else
            {
                this.manualDataSheetParaCol.EnsureTextItemWrapper("Vendor", "Vendor", null);
                this.manualDataSheetParaCol.EnsureTextItemWrapper(nameof(initextBR.DatabaseType.OrderCode), "Order code", null);
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.MaxDCLinkVoltage.ToString(), "Max DC link voltage", Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, 0);
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.Resistance.ToString(), "Resistance", Privalix.TcDriveCommon.Systems.UnitType.RESISTANCE, 0);
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.NominalPower.ToString(), "Continous power", Privalix.TcDriveCommon.Systems.UnitType.POWER, 0);
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(BrakeResistanceDataNameType.OverloadBaseTime.ToString(), "Cycle time of brake resistor", Privalix.TcDriveCommon.Systems.UnitType.TIME, 0).Comment = Strings.A_typical_cycle_time_for_a_res;
            }

            // init dataTable
            {
                // Must run before RefreshView, because RefreshView hands this table's collection
                // to the overload view model.
                InitOverloadFactorDataSheetParaCol();
            }            
            this.RefreshView();
        }

        public ObservableCollection<MDEditorViewModel> MDEditors { get; private set; }

        /// <summary>
        /// Holds the duty cycle and factor vectors apart from the main sheet. It is created once
        /// and reused whenever the inputs are initialised again.
        /// </summary>
        protected CalreTra.TcDriveManagerLib.ManualDataSheetParameterCollection overloadFactorDataSheetParaCol;

        /// <summary>
        /// Looks up the resistor's stored OverloadFactor table. If the resistor, its parameters or
        /// that table's DataTable is missing, it builds a default two-column, two-row table from
        /// fixed strings. It then ensures both vector entries with the row count and copies the
        /// column values in.
        /// </summary>
        private void InitOverloadFactorDataSheetParaCol()
        {
            if (this.overloadFactorDataSheetParaCol == null)
            {
                this.overloadFactorDataSheetParaCol = new CalreTra.TcDriveManagerLib.ManualDataSheetParameterCollection() { Name = "Overload factor", Fixed = false };                
            }
            var brTypeDS = this.initextBR?.DatabaseParameters?.FirstOrDefault(d => d.Name == BrakeResistanceDataNameType.OverloadFactor);
            var rows = 2;
            if (brTypeDS != null && brTypeDS.DataTable != null)
            {
                // The row count comes from the first column only, so the second column is expected
                // to have the same length.
                rows = brTypeDS.DataTable.FirstOrDefault().itemAsDouble.Length;
            }
            else
            {
                brTypeDS = new BrakeResistanceParameterType()
                {
                    Name = BrakeResistanceDataNameType.OverloadFactor,
                    DataTable = new DataTableType[]
                     {
                     new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                     new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                     }
                };
                brTypeDS.DataTable[0].item = new string[] { "1", "0.01" };
                brTypeDS.DataTable[1].item = new string[] { "1", "18" };
            }
            
            overloadFactorDataSheetParaCol.EnsureDoubleArrayItemWrapper(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString(), "Duty cycle", rows, Privalix.TcDriveCommon.Systems.UnitType.SCALAR);
            overloadFactorDataSheetParaCol.EnsureDoubleArrayItemWrapper(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString(), "Power overload factor", rows, Privalix.TcDriveCommon.Systems.UnitType.SCALAR);
            // The default table always has two columns, so its values are copied too. A stored
            // table with a different column count leaves the vectors at whatever the Ensure calls
            // produced.
            if (brTypeDS != null && brTypeDS.DataTable != null && brTypeDS.DataTable.Length == 2)
            {
                this.overloadFactorDataSheetParaCol.SetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString(), brTypeDS.DataTable[0].itemAsDouble);
                this.overloadFactorDataSheetParaCol.SetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString(), brTypeDS.DataTable[1].itemAsDouble);
            }            
        }

        public BrakeOverloadFactorInputViewModel OverloadFactorVM { get; private set; }
               
        /// <summary>
        /// Rebuilds one editor for each non-vector entry of the main sheet. It creates the overload
        /// view model only on the first call. Both collections must already exist, so
        /// InitResetManualInputs has to run first.
        /// </summary>
        internal virtual void RefreshView()
        {
            if (MDEditors == null)
            {
                MDEditors = new ObservableCollection<MDEditorViewModel>();
            }
            // The same collection instance is reused and cleared, so anything holding it sees the
            // reset through its change notifications.
            MDEditors.Clear();
            foreach (var mdSPwrapper in this.manualDataSheetParaCol.ItemWrappers)
            {
                if (mdSPwrapper.ParaDef.paramType != Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
                {
                    var mdEditor = MDEditorViewModel.createEditor(mdSPwrapper.ParaDef, this.manualDataSheetParaCol, mdSPwrapper.ConfigMode, mdSPwrapper.ParaDef.unit, driveUnitGroup);
                    mdEditor.Comment = mdSPwrapper.Comment;
                    MDEditors.Add(mdEditor);
                    if (mdSPwrapper.ParaDef.paramType == Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.TEXT)
                    {
                        // Text editors, which are vendor and order code here, get a wider value
                        // column.
                        mdEditor.ColValueInUnitWidth = 160;
                    }
                }
            }

            if (OverloadFactorVM == null)
            {
                // Created once over the overload collection. Because that collection is never
                // replaced, later refreshes still share it.
                OverloadFactorVM = new BrakeOverloadFactorInputViewModel(overloadFactorDataSheetParaCol);
            }
            var brTypeDS = this.initextBR?.DatabaseParameters?.FirstOrDefault(d => d.Name == BrakeResistanceDataNameType.OverloadFactor);
            // The table is shown only when the resistor has a stored two-column table whose first
            // column has more than two entries. The built-in default table and any stored two-row
            // table stay hidden.
            OverloadFactorVM.ShowOverloadFactorDataTable = brTypeDS != null && brTypeDS.DataTable != null && brTypeDS.DataTable.Count() == 2 && brTypeDS.DataTable[0].item?.Count() > 2;
            OverloadFactorVM.RefreshView();
        }

        /// <summary>
        /// Returns true only when nothing is invalid. Text entries must be non-empty and integers
        /// must be above 0. Doubles must exceed double.Epsilon, which in practice means above 0.
        /// Resistance and power must also lie within their ranges. Each error message is written to
        /// the editor whose Name matches the property name.
        /// </summary>
        internal virtual bool Validate()
        {
            int noOfInvalidInputs = 0;
            int noOfInformation = 0;
            try
            {                
                foreach (var mdPWrapper in this.manualDataSheetParaCol.ItemWrappers)
                {                   
                    // Only wrappers in config mode 0 are checked, and vectors are skipped because
                    // the overload view model validates them.
                    if (mdPWrapper.ConfigMode == 0 /* every wrapper of this sheet is made in mode 0: all data typed in */)
                    {
                        bool haveError = false;
                        string errorinfo = string.Empty;
                        Privalix.TcDriveCommon.Systems.ParameterDefinition paraDef = mdPWrapper.ParaDef;
                        if (paraDef.paramType != Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
                        {
                            if (paraDef.paramType == Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.TEXT)                            
                            {
                                haveError = string.IsNullOrEmpty(manualDataSheetParaCol.GetTextParameter(paraDef.propertyName));
                                if (haveError)
                                {
                                    errorinfo = Strings.Value_should_not_be_empty;
                                }
                            }
                            if (paraDef.paramType == Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.FLOATING_POINT)
                            {
                                var val = this.manualDataSheetParaCol.GetParameter(paraDef.propertyName);
                                // double.Epsilon is the smallest positive double, so 0 and any
                                // negative value fail this check.
                                haveError = val <= double.Epsilon;
                                if (haveError)
                                {
                                    errorinfo = Strings.Value_should_be_greater_than_0;
                                }
                                else if (paraDef.propertyName == BrakeResistanceDataNameType.Resistance.ToString())
                                {
                                    if (this.allowedResistanceRange != null)
                                    {
                                        // Example: with range (1, 100), 0.5 fails and 1 or 100
                                        // pass. The message gets the two bounds and "Ω" appended.
                                        haveError = val < this.allowedResistanceRange.Item1 || val > this.allowedResistanceRange.Item2;
                                        if (haveError)
                                        {
                                            errorinfo = string.Format(Strings.Value_has_to_be_in_the_range_o + "Ω", this.allowedResistanceRange.Item1, this.allowedResistanceRange.Item2);
                                        }
                                    }
                                }
                                else if (paraDef.propertyName == BrakeResistanceDataNameType.NominalPower.ToString())
                                {
                                    if (this.allowedPowerRange != null)
                                    {
                                        haveError = val < this.allowedPowerRange.Item1 || val > this.allowedPowerRange.Item2;
                                        if (haveError)
                                        {
                                            errorinfo = string.Format(Strings.Value_has_to_be_in_the_range_o + "W", this.allowedPowerRange.Item1, this.allowedPowerRange.Item2);
                                        }
                                    }                                    
                                }
                            }
                            if (paraDef.paramType == Privalix.TcDriveCommon.Systems.ParameterDefinition.ParameterType.INTERGER)
                            {
                                haveError = this.manualDataSheetParaCol.GetIntParameter(paraDef.propertyName) <= 0;
                                if (haveError)
                                {
                                    errorinfo = Strings.Value_should_be_greater_than_0;
                                }
                            }
                            // The error is counted even if no matching editor is found.
                            if (haveError)
                            {
                                noOfInvalidInputs++;
                                MDEditorViewModel mdEditor = null;
                                // MDEditors is null until RefreshView has run. An exception here
                                // is swallowed below, and the count already raised still makes the
                                // result false.
                                mdEditor = this.MDEditors.FirstOrDefault(e => e.Name == paraDef.propertyName);
                                if (mdEditor != null)
                                {
                                    mdEditor.ErrorInfo = errorinfo;
                                }
                            }
                        }
                    }
                }
                if (this.OverloadFactorVM != null)
                {
                    // The whole overload table counts as at most one invalid input.
                    if (!this.OverloadFactorVM.Validate(false))
                    {                        
                        noOfInvalidInputs++;
                    }
                }
            }
            catch(Exception)
            {
            }
            return noOfInvalidInputs == 0 && noOfInformation == 0;
        }

        /// <summary>
        /// Collects the main sheet's parameters, appends the overload table's parameter if there is
        /// one, and reads vendor and order code by the same keys used during initialisation. It
        /// returns false with a null result when the list is null or empty. On an exception it also
        /// returns false, after showing the exception text in a message box over the main window.
        /// </summary>
        internal bool TryGetInputDMBrakeResistorType(out CalreTra.TcDriveManagerLib.ExternalBrakeResistorType selExternalBrakeResistor)
        {
            try
            {
                var brDSList = this.manualDataSheetParaCol.GetBrakeResistanceParameterTypeList();
                if (brDSList != null && brDSList.Count > 0)
                {
                    if (OverloadFactorVM != null)
                    {
                        var brOverloadDSdata = OverloadFactorVM.GetDSParameter();
                        if (brOverloadDSdata != null)
                        {
                            brDSList.Add(brOverloadDSdata);
                        }
                    }

                    var vendorName = manualDataSheetParaCol.GetTextParameter("Vendor");
                    var orderCode = manualDataSheetParaCol.GetTextParameter("OrderCode");
                    // The result is always flagged as manual input, and the database type carries
                    // only the order code.
                    selExternalBrakeResistor = new CalreTra.TcDriveManagerLib.ExternalBrakeResistorType() { IsManualInput = true, VendorName = vendorName, DatabaseType = new BrakeResistanceType() { OrderCode = orderCode }, DatabaseParameters = brDSList };
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.ToString());
            }
            selExternalBrakeResistor = null;
            return false;
        }
    }
         
    /// <summary>
    /// One row of the overload factor grid, pairing a duty cycle editor with its factor editor
    /// under an ID.
    /// </summary>
    public class BrakeOverloadFactorItemViewModel
    {
        public int ID { get; set; }
        public MDEditorViewModel DutyCyleMDEditor { get; set; }
        public MDEditorViewModel OverloadFactorMDEditor { get; set; }
    }
}
