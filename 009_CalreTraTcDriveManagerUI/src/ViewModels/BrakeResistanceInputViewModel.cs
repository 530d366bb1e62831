/*
 * Edits a brake resistor's overload factor versus duty cycle curve, which is held as two parallel
 * vectors in the base class's manual data sheet parameter collection. RefreshView rebuilds one row
 * per vector index, pairing a duty-cycle editor and a factor editor that share that index. It also
 * keeps a separate editor for the factor at 1 % duty cycle in step with the table entry for 0.01.
 * The add, insert and remove commands rewrite both vectors at the same position and then rebuild
 * the view; edits in any editor replot the curve. Validate checks the ordering of both vectors,
 * and GetDSParameter exports them as two data tables. A second class wraps an external brake
 * resistor with its file location and compares wrappers by path, order code and resistor data.
 */
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using static CalreTra.TcDriveManagerUI.ViewModels.MDEditorViewModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BrakeOverloadFactorInputViewModel : GroupedManualInputDataViewModel
    {
        /// <summary>
        /// Backs the selected row. InsertRemoveItem reads its ID directly as the vector index to
        /// insert before or remove.
        /// </summary>
        BrakeOverloadFactorItemViewModel selOverloadFactorItem;
        bool showOverloadFactorDataTable;
        public BrakeOverloadFactorInputViewModel(ManualDataSheetParameterCollection overloadFactorDataSheetParaCol) :
            base(ManualDataSheetItemGroup.BrakeOverloadFactor, overloadFactorDataSheetParaCol, DriveUnitGroup.Normal)
        {
            // Add appends a zero at the end of both vectors, Insert puts a zero before the
            // selected row, and Remove deletes the selected row; all three share InsertRemoveItem.
            AddItemCommand = new RelayCommand(p => this.InsertRemoveItem(true, true));
            InsertItemCommand = new RelayCommand(p => this.InsertRemoveItem(true, false));
            RemoveItemCommand = new RelayCommand(p => this.InsertRemoveItem(false, false));
            // Starts empty; RefreshPlot fills it from the two vectors whenever the view is rebuilt
            // or a table cell changes.
            BrakeResistanceCurve = new BaseCharacteristicDiagram();
        }
        public ObservableCollection<BrakeOverloadFactorItemViewModel> OverloadFactorItems { get; private set; }
        public BrakeOverloadFactorItemViewModel SeletedOverloadFactorItem
        {
            get { return selOverloadFactorItem; }
            set
            {
                // The command-availability properties are re-raised only when the selection
                // actually changes, since both depend on it.
                if (SetProperty(ref selOverloadFactorItem, value))
                {
                    RaisePropertyChanged(nameof(CanRemove));
                    RaisePropertyChanged(nameof(CanInsert));
                }
            }
        }

        /// <summary>
        /// if true, overload factor vs duty cycle tables will be visible
        /// </summary>
        public bool ShowOverloadFactorDataTable
        {
            get => showOverloadFactorDataTable;
            set
            {
                if (SetProperty(ref showOverloadFactorDataTable, value))
                {
                    // The table is rebuilt only when it is being shown, so hiding it leaves the
                    // rows untouched and showing it reloads them from the collection.
                    if (showOverloadFactorDataTable)
                    {
                        this.RefreshView();
                    }
                }
            }
        }

        public MDEditorViewModel OverloadFactorAtOnePercent { get; private set; }

        /// <summary>
        /// Returns the factor stored at the index whose duty cycle is 0.01, falling back to 18.
        /// Because the tolerance is Double.Epsilon, the entry has to hold 0.01 exactly. Any
        /// exception while reading the vectors, such as a missing vector or a factor vector shorter
        /// than the duty-cycle vector, is swallowed and yields the fallback.
        /// </summary>
        private double GetOverloadFactorAtOnePercent()
        {
            double factor = 18; // a typical overload factor for a brake resistor is 18

            try
            {
                Vector dcData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString());
                Vector factorData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString());

                for (int i = 0; i < dcData.Count(); i++)
                {
                    if (Math.Abs(dcData[i] - 0.01) < Double.Epsilon)
                    {
                        factor = factorData[i];
                        break;
                    }
                }
            }
            catch
            {
            }

            return factor;
        }

        /// <summary>
        /// Reverse of GetOverloadFactorAtOnePercent: it writes the 1 % editor's SI value into the
        /// factor vector at the index whose duty cycle is exactly 0.01. If no such entry exists,
        /// nothing is written, and any exception is swallowed.
        /// </summary>
        private void SetOverloadFactorAtOnePercent()
        {
            try
            {
                if (this.OverloadFactorAtOnePercent != null)
                {
                    double factorAt1Perc = this.OverloadFactorAtOnePercent.ValueInSI;

                    Vector dcData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString());
                    Vector factorData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString());

                    for (int i = 0; i < dcData.Count(); i++)
                    {
                        if (Math.Abs(dcData[i] - 0.01) < Double.Epsilon)
                        {
                            factorData[i] = factorAt1Perc;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        internal override void RefreshView()
        {
            // The 1 % editor is created once and subscribed once; later refreshes only reload its
            // value from the table.
            if (this.OverloadFactorAtOnePercent == null)
            {
                // Starts at 18 as a unitless scalar; the value is overwritten straight after from
                // the table, so 18 only remains when no 0.01 entry is found.
                this.OverloadFactorAtOnePercent = new MDEditorViewModel(BrakeResistanceDataNameTypeExtra.OverloadFactorAtDutyCycleOnePercent.ToString(), "Overload factor at 1% duty cycle", 18, UnitType.SCALAR, 0, DriveUnitGroup.Normal);

                this.OverloadFactorAtOnePercent.Comment = "A typical overload factor for a brake resistor is 18. Please lookup in product specification.";
                this.OverloadFactorAtOnePercent.ColUnitWidth = 0;
                this.OverloadFactorAtOnePercent.PropertyChanged += mdEditor_PropertyChanged;
            }
            this.OverloadFactorAtOnePercent.ValueInSI = this.GetOverloadFactorAtOnePercent();
            this.OverloadFactorAtOnePercent.ResetDisplayValue();

            if (this.OverloadFactorItems == null)
            {
                this.OverloadFactorItems = new ObservableCollection<BrakeOverloadFactorItemViewModel>();
            }

            // Detaches the handler from the editors being discarded so that old editors no longer
            // trigger replots or writes after the rows are cleared.
            foreach (var brakeOverloadFactorItem in this.OverloadFactorItems)
            {
                brakeOverloadFactorItem.DutyCyleMDEditor.PropertyChanged -= mdEditor_PropertyChanged;
                brakeOverloadFactorItem.OverloadFactorMDEditor.PropertyChanged -= mdEditor_PropertyChanged;
            }

            this.OverloadFactorItems.Clear();

            // Clearing the selection matters because the old row IDs may no longer match the
            // rebuilt vectors after an insert or remove.
            this.SeletedOverloadFactorItem = null;

            this.RaisePropertyChanged(nameof(CanRemove));
            this.RaisePropertyChanged(nameof(CanInsert));

            // Rows are keyed by vector index: the duty-cycle pass and the factor pass each find or
            // create the row with ID i, so both editors of a row address the same position in
            // their vectors. If the two array sizes differ, the extra rows get only one editor.
            foreach (ManualDataSheetItemWrapper msiw in this.ManualDataSheetParaCol.ItemWrappers)
            {
                if ((msiw.ParaDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR))
                {
                    if (msiw.ParaDef.propertyName == BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString())
                    {
                        for (int i = 0; i < msiw.ArraySize; ++i)
                        {
                            var mdeSeriesItem = OverloadFactorItems.FirstOrDefault(f => f.ID == i);
                            if (mdeSeriesItem == null)
                            {
                                mdeSeriesItem = new BrakeOverloadFactorItemViewModel() { ID = i };
                                this.OverloadFactorItems.Add(mdeSeriesItem);
                            }

                            // Each cell editor is bound to the collection by property name and
                            // index i, so editing it changes that vector element.
                            string prefix = string.Format("Duty cycle [{0}]", i);
                            MDEditorViewModel mdeBrakeResistorCurveDutyCyleData = new MDEditorViewModel(msiw.ParaDef.propertyName, i, prefix,
                                            this.ManualDataSheetParaCol, msiw.ConfigMode, string.Empty, string.Empty, null, DriveUnitGroup.Normal);
                            // Duty cycles are shown in percent, while the factor editors below
                            // hide their unit column because the factor is unitless.
                            mdeBrakeResistorCurveDutyCyleData.CurrentDisplayUnit = "%";
                            mdeBrakeResistorCurveDutyCyleData.PropertyChanged += mdEditor_PropertyChanged;
                            mdeBrakeResistorCurveDutyCyleData.ColDescriptionWidth = 0;
                            mdeBrakeResistorCurveDutyCyleData.ColCalculatorWidth = 0;
                            mdeSeriesItem.DutyCyleMDEditor = mdeBrakeResistorCurveDutyCyleData;
                        }
                    }

                    if (msiw.ParaDef.propertyName == BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString())
                    {
                        for (int i = 0; i < msiw.ArraySize; ++i)
                        {
                            var mdeSeriesItem = OverloadFactorItems.FirstOrDefault(f => f.ID == i);
                            if (mdeSeriesItem == null)
                            {
                                mdeSeriesItem = new BrakeOverloadFactorItemViewModel() { ID = i };
                                this.OverloadFactorItems.Add(mdeSeriesItem);
                            }

                            string prefix = string.Format("Overload factor[{0}]", i);
                            MDEditorViewModel mdeBrakeResistorCurveDutyCyleData = new MDEditorViewModel(msiw.ParaDef.propertyName, i, prefix,
                                            this.ManualDataSheetParaCol, msiw.ConfigMode, string.Empty, string.Empty, null, DriveUnitGroup.Normal);
                            mdeBrakeResistorCurveDutyCyleData.PropertyChanged += mdEditor_PropertyChanged;
                            mdeBrakeResistorCurveDutyCyleData.ColDescriptionWidth = 0;
                            mdeBrakeResistorCurveDutyCyleData.ColCalculatorWidth = 0;
                            mdeBrakeResistorCurveDutyCyleData.ColUnitWidth = 0;
                            mdeSeriesItem.OverloadFactorMDEditor = mdeBrakeResistorCurveDutyCyleData;
                        }
                    }
                }
            }

            this.RaisePropertyChanged(nameof(OverloadFactorItems));
            this.RefreshPlot();
        }

        /// <summary>
        /// Duty cycles must not rise from one entry to the next, and factors must strictly rise.
        /// For example, duty cycles 1, 0.5, 0.5 pass because equal neighbours are allowed, but
        /// factors 2, 2 fail because a step must exceed Double.Epsilon. Vectors with zero or one
        /// entry always pass. On failure, Info receives one line per broken rule and false is
        /// returned.
        /// </summary>
        internal override bool Validate(bool raisedFromTakeOver = false)
        {
            ManualDataSheetParameterCollection pc = this.ManualDataSheetParaCol;
            Vector dcData = pc.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString());
            Vector factorData = pc.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString());

            string message1 = string.Empty; // duty cycle shall be decreasing
            for (int i = 0; i + 1 < dcData.Size; i++)
            {
                if ((dcData[i + 1] - dcData[i]) > Double.Epsilon)
                {
                    message1 = "Duty cycle has to be decreasing.";
                    break;
                }
            }

            string message2 = string.Empty; // factor shall be increasing
            for (int i = 0; i + 1 < factorData.Size; i++)
            {
                if ((factorData[i + 1] - factorData[i]) < Double.Epsilon)
                {
                    message2 = "Overload factor has to be increasing.";
                    break;
                }
            }

            if (string.IsNullOrEmpty(message1) && string.IsNullOrEmpty(message2))
            {
                return true;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrEmpty(message1))
                {
                    sb.AppendLine(message1);
                }

                if (!string.IsNullOrEmpty(message2))
                {
                    sb.AppendLine(message2);
                }

                this.Info = sb.ToString();
                return false;
            }
        }

        #region add remove items
        public ICommand AddItemCommand { get; private set; }
        public ICommand InsertItemCommand { get; private set; }
        public ICommand RemoveItemCommand { get; private set; }
        /// <summary>
        /// Runs the same edit on both vectors so that they stay the same length and aligned by
        /// index. For example, with duty cycles a, b, c and row 1 selected, Insert gives a, 0, b,
        /// c; Add gives a, b, c, 0; Remove gives a, c.
        /// </summary>
        private void InsertRemoveItem(bool bInsert, bool bIsAdd)
        {
            // Counts the edits done so far across both passes; it is not reset between them, so
            // once the first vector is edited the second is also written back.
            int iExecute = 0;
            for (int i = 0; i < 2; i++)
            {
                string propName = BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString();
                if (i == 1)
                {
                    propName = BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString();
                }

                Vector data = this.ManualDataSheetParaCol.GetVectorParameter(propName);
                ManualDataSheetItemWrapper mdiw = this.ManualDataSheetParaCol.ItemWrappers.FirstOrDefault(p => p.ParaDef?.propertyName == propName);
                if ((data != null) && (mdiw != null))
                {
                    List<double> dataList = new List<double>(data.Values);
                    if (bInsert)
                    {
                        int? iInsertPos = null;
                        if (bIsAdd)
                        {
                            // Add uses each vector's own length as the insert position, so it
                            // appends without needing a selection.
                            iInsertPos = data.Count();
                        }
                        else
                        {
                            // Insert and Remove do nothing when no row is selected, which leaves
                            // the counter at zero and skips the rebuild.
                            if (this.selOverloadFactorItem != null)
                            {
                                iInsertPos = this.selOverloadFactorItem.ID;
                            }
                        }

                        if (iInsertPos != null)
                        {
                            dataList.Insert(iInsertPos.Value, 0);
                            ++iExecute;
                        }
                    }
                    else
                    {
                        if (this.selOverloadFactorItem != null)
                        {
                            dataList.RemoveAt(this.selOverloadFactorItem.ID);
                            ++iExecute;
                        }
                    }

                    if (iExecute > 0)
                    {
                        // The edited list is written back, and the wrapper's ArraySize is updated
                        // with it because RefreshView builds one editor per ArraySize entry.
                        this.ManualDataSheetParaCol.SetVectorParameter(propName, (Vector)dataList.ToArray());
                        mdiw.ArraySize = dataList.Count;
                    }
                }
            }

            if (iExecute > 0)
            {
                // The view is rebuilt so that row IDs, editors, the plot and the 1 % value all
                // match the new vector layout.
                this.RefreshView();
            }
        }

        public bool CanRemove
        {
            get
            {
                // Removal is allowed only while more than two rows exist, so the curve always
                // keeps at least two points through this command.
                return this.SeletedOverloadFactorItem != null && this.OverloadFactorItems.Count > 2;
            }
        }

        public bool CanInsert
        {
            get
            {
                return this.SeletedOverloadFactorItem != null;
            }
        }
        #endregion

        #region plot
        /// <summary>
        /// Only ValueInUnit changes are handled. A change in the 1 % editor is pushed into the
        /// factor vector. A change in any table cell replots the curve and reloads the 1 % editor
        /// from the table, resetting its display value and formula so that it reflects the table
        /// rather than an earlier entry.
        /// </summary>
        private void mdEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MDEditorViewModel mdeValue = sender as MDEditorViewModel;
            if (e.PropertyName == "ValueInUnit")
            {
                // The 1 % editor is told apart from the table cells by name: cell editors carry
                // the vector property names, while the 1 % editor carries
                // OverloadFactorAtDutyCycleOnePercent.
                if (mdeValue.Name == BrakeResistanceDataNameTypeExtra.OverloadFactorAtDutyCycleOnePercent.ToString())
                {
                    this.SetOverloadFactorAtOnePercent();
                }
                else
                {
                    this.RefreshPlot();
                    this.OverloadFactorAtOnePercent.ValueInSI = this.GetOverloadFactorAtOnePercent();
                    this.OverloadFactorAtOnePercent.ResetDisplayValue();
                    this.OverloadFactorAtOnePercent.ResetFormula();
                }
            }
        }

        public BaseCharacteristicDiagram BrakeResistanceCurve { get; private set; }
        /// <summary>
        /// Reads the current vectors fresh on each call, so the plot always shows the collection's
        /// state rather than the editors' state.
        /// </summary>
        private void RefreshPlot()
        {
            Vector dcData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString());
            Vector factorData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString());
            this.BrakeResistanceCurve.setData(dcData, factorData);
            BrakeResistanceCurve.RefreshPlot();
        }

        /// <summary>
        /// Returns null when either vector is missing. Otherwise it builds an overload factor
        /// parameter with duty cycles in table 0 and factors in table 1, one string per element.
        /// </summary>
        internal BrakeResistanceParameterType GetDSParameter()
        {
            Vector dcData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_DutyCycleInPercent.ToString());
            Vector factorData = this.ManualDataSheetParaCol.GetVectorParameter(BrakeResistanceDataNameTypeExtra.OverloadFactor_Factor.ToString());

            if ((dcData != null) && (factorData != null))
            {
                BrakeResistanceParameterType resistorCurveOverloadFactorParaDs = new BrakeResistanceParameterType()
                {
                    Name = BrakeResistanceDataNameType.OverloadFactor
                };

                resistorCurveOverloadFactorParaDs.Comment = new NameType("Over load factor vs duty cycle");
                resistorCurveOverloadFactorParaDs.DataTable = new DataTableType[2];
                resistorCurveOverloadFactorParaDs.DataTable[0] = new DataTableType(DataTypeType.real641, false, 0,
                                                                            false, default(DataSheetDataUnitType),
                                                                            false, default(DataSheetDataUnitType));
                resistorCurveOverloadFactorParaDs.DataTable[0].item = new string[dcData.Count()];
                for (int i = 0; i < dcData.Count(); i++)
                {
                    // The invariant culture keeps the decimal separator a dot whatever the user's
                    // locale is, so the exported values do not depend on system settings.
                    resistorCurveOverloadFactorParaDs.DataTable[0].item[i] = dcData[i].ToString(CultureInfo.InvariantCulture);
                }

                resistorCurveOverloadFactorParaDs.DataTable[1] = new DataTableType(DataTypeType.real641, false, 0,
                                                                            false, default(DataSheetDataUnitType),
                                                                            false, default(DataSheetDataUnitType));
                resistorCurveOverloadFactorParaDs.DataTable[1].item = new string[factorData.Count()];
                for (int i = 0; i < factorData.Count(); i++)
                {
                    resistorCurveOverloadFactorParaDs.DataTable[1].item[i] = factorData[i].ToString(CultureInfo.InvariantCulture);
                }

                return resistorCurveOverloadFactorParaDs;
            }
            return null;
        }
        #endregion
    }

    public class ManualInputBrakeResistorUIWrapper
    {
        /// <summary>
        /// Vendor and order code are filled only when both the resistor and its database type are
        /// present; otherwise they stay null.
        /// </summary>
        public ManualInputBrakeResistorUIWrapper(ExternalBrakeResistorType dmExtBrakeResistor, string location)
        {
            this.DMExtBrakeResistor = dmExtBrakeResistor;
            this.Fullpath = location;
            if ((dmExtBrakeResistor != null) && (dmExtBrakeResistor.DatabaseType != null))
            {
                this.Vendor = dmExtBrakeResistor.VendorName;
                this.OrderCode = dmExtBrakeResistor.DatabaseType.OrderCode;
            }
        }

        public string Vendor { get; set; }
        public string OrderCode { get; set; }
        public ExternalBrakeResistorType DMExtBrakeResistor { get; set; }
        public string Fullpath { get; set; }

        /// <summary>
        /// Two wrappers are equal when their paths and order codes match ignoring case, both
        /// resistors are either null or present, and DMUtil judges the resistors the same. Vendor
        /// is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (!(obj is ManualInputBrakeResistorUIWrapper))
            {
                return false;
            }

            ManualInputBrakeResistorUIWrapper castedObj = (ManualInputBrakeResistorUIWrapper)obj;
            // String.Compare with ignoreCase true treats two null strings as equal, so wrappers
            // without a path or order code can still match.
            if (String.Compare(this.Fullpath, castedObj.Fullpath, true) != 0)
            {
                return false;
            }

            if (String.Compare(this.OrderCode, castedObj.OrderCode, true) != 0)
            {
                return false;
            }

            if ((this.DMExtBrakeResistor == null) && (castedObj.DMExtBrakeResistor != null))
            {
                return false;
            }

            if ((this.DMExtBrakeResistor != null) && (castedObj.DMExtBrakeResistor == null))
            {
                return false;
            }

            if (!DMUtil.IsSameInfeedTypeExternalBrakeResistor(this.DMExtBrakeResistor, castedObj.DMExtBrakeResistor))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Combines the two members that Equals compares ignoring case; the resistor is compared
            // by its values, which its own hash code does not follow, so it is left out.
            int hash1 = this.OrderCode == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.OrderCode);
            int hash3 = this.Fullpath == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Fullpath);
            // XOR of the two hashes gives the same result regardless of which field is hashed
            // first, and the null fields contribute zero.
            return hash1 ^ hash3;
        }
    }
}
