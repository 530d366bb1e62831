/*
 * Turns a NAMEPLATE_ITEM into view models for editing, either as a single value through DataValue
 * or as a table shown in a grid. In the grid, each row is one item table column (one data point)
 * and each cell is one item table row (one quantity). ElectronicNameplateItemDefViewModel carries
 * per-quantity metadata such as unit and decimals, and the instances built for table quantities
 * supply the grid's cell labels. Reads go back to the item each time and writes go through
 * TrySetDataWithDisplayValue, so the item holds the values. ElectronicNameplateTableViewModel adds
 * row editing, a scaled curve plot for two-quantity tables and name-specific checks before OK is
 * accepted.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Edits one nameplate entry; for a table entry it also owns the per-quantity column
    /// definitions and the grid rows that are rebuilt from the item.
    /// </summary>
    public class ElectronicNameplateItemViewModel : ElectronicNameplateItemDefViewModel
    {


        /// <summary>
        /// Last display string read or written; the DataValue getter overwrites it on every read,
        /// so the setter compares against the most recently read value.
        /// </summary>
        private string dataValue = null;
        /// <summary>
        /// One definition per item table row (quantity), indexed by that row number;
        /// RefreshGridRows relies on there being at least TableRowCount entries.
        /// </summary>
        private List<ElectronicNameplateItemDefViewModel> gridColDefinations = new List<ElectronicNameplateItemDefViewModel>();

        /// <summary>
        /// Rebuilt wholesale by RefreshGridRows; each entry stands for one item table column, i.e.
        /// one data point.
        /// </summary>
        private ObservableCollection<GridRowViewModel> gridRows = new ObservableCollection<GridRowViewModel>();

        /// <summary>
        /// The parameterless form passes a null item, so no data name, table or value is set up.
        /// </summary>
        public ElectronicNameplateItemViewModel() : base(null)
        {
        }

        /// <summary>
        /// Maps an item name from GetName to a readable description (Item1) and extra hint text
        /// (Item2). Names not listed leave Description and Info unset. Some entries appear both
        /// with and without parentheses so that either spelling finds the same texts.
        /// </summary>
        private static readonly Dictionary<string, Tuple<string, string>> dicts = new Dictionary<string, Tuple<string, string>>
        {
            { "Vendor", new Tuple<string, string>( "Motor vendor", "Privalix")},
            { "ElecType", new Tuple<string, string>( "Electric motor type", "Electric motor type, defined by FEMO")},
            { "CompElecType", new Tuple<string, string>( "Compatible elec motor types", "Parameter can be used multiple times!")},
            { "Serial#", new Tuple<string, string>( "Motor serial number", "Serial number of motor")},
            { "OrderCode", new Tuple<string, string>( "Motor order code", "The full order code of the motor: The customer should be able to order a replacement motor with this code.")},
            { "ConstrType", new Tuple<string, string>( "Motor construction", "0: sync, rot; 1: async, rot; 2: sync, lin; 3: async, lin; 4: stepper, rot; 5: stepper, lin; 6: BLDC, rot; 7: BLDC, lin; 8: sync linearactuator")},
            { "PolePairs", new Tuple<string, string>( "Pole pairs", string.Empty)},
            { "I0rms", new Tuple<string, string>( "Standstill Current", string.Empty)},
            { "Inrms", new Tuple<string, string>( "Rated Current", string.Empty)},
            { "Iprms", new Tuple<string, string>( "Peak Current", string.Empty)},
            { "Unrms", new Tuple<string, string>( "Nominal Voltage", string.Empty)},
            { "Umaxrms", new Tuple<string, string>( "Max DC-link Voltage", string.Empty)},
            { "dudtMax", new Tuple<string, string>( "Max winding  du/dt", string.Empty)},
            { "Mpeak", new Tuple<string, string>( "Max Torque", string.Empty)},
            { "kT", new Tuple<string, string>( "Torque Constant", string.Empty)},
            { "M(i)", new Tuple<string, string>( "M(i) curve", string.Empty)},
            { "kErms", new Tuple<string, string>( "EMK", string.Empty)},
            { "R", new Tuple<string, string>( "Winding resistance Ph-Ph 20°C", string.Empty)},
            { "Ld", new Tuple<string, string>( "Ld Ph-Ph", string.Empty)},
            { "Lq", new Tuple<string, string>( "Lq Ph-Ph", string.Empty)},
            { "Lq(i)", new Tuple<string, string>( "Lq(i) curve", string.Empty)},
            { "Nmax", new Tuple<string, string>( "Max speed", string.Empty)},
            { "J", new Tuple<string, string>( "J motor with encoder and brake", string.Empty)},
            { "TMotorWarn", new Tuple<string, string>( "T motor warn limit", string.Empty)},
            { "TMotorLimit", new Tuple<string, string>( "T motor shut down limit", string.Empty)},
            { "Ti2t", new Tuple<string, string>( "Motor coil time constant i²t", string.Empty)},
            { "Mtc", new Tuple<string, string>( "Motor thermal constant with housing", string.Empty)},
            { "CPA", new Tuple<string, string>( "Control parameter algorithm", "Software hint:algorithm principle for control loop parameter calculation")},
            { "Nn(Unrms)", new Tuple<string, string>( "Rated speeds Nn(Unrms)", "Rated speeds for different voltages")},
            { "Mn(Unrms)", new Tuple<string, string>( "Rated torques Mn(Unrms)", "Rated torques for different voltages")},
            { "NnUnrms", new Tuple<string, string>( "Rated speeds Nn(Unrms)", "Rated speeds for different voltages")},
            { "MnUnrms", new Tuple<string, string>( "Rated torques Mn(Unrms)", "Rated torques for different voltages")},
            { "Version", new Tuple<string, string>( "Datasheet version", "Version of Spezification")},
            { "BrakeType", new Tuple<string, string>( "Motor brake type", "Only if a brake is present.(0x00: no brake);0x01: holding brake; 0x02: operating brake; 0x03: Safety brake; 0xff: inverted holding brake.")},
            { "UBrakeMin", new Tuple<string, string>( "Min motor brake voltage", "Only if a brake is present.")},
            { "UBrakeMax", new Tuple<string, string>( "Max motor brake voltage", "Only if a brake is present.")},
            { "IBrakeMin", new Tuple<string, string>( "Min motor brake current for brake monitoring", "Only if a brake is present.")},
            { "MBrake", new Tuple<string, string>( "Brake holding torque", "Only if a brake is present.")},
            { "TBrakeOn", new Tuple<string, string>( "Motor brake: Time on", "Only if a brake is present.")},
            { "TBrakeOff", new Tuple<string, string>( "Motor brake: Time off", "Only if a brake is present.")},
            { "IBrakeRed", new Tuple<string, string>( "Motor brake: reduced holding current", "Only if a brake is present.")},
            { "TBrakeRed", new Tuple<string, string>( "Motor brake: Time to reduce holding current", "Only if a brake is present.")},
            { "TempSensorCon", new Tuple<string, string>( "Motor temperature sensor connection", "Only if a temp sensor is present- (0: no); 1: Connected to Encoder (inside the motor – eg. OCT); 2: Motor wire; 3: Feedback wire; 12: Motor/Feedback wire.")},
            { "TempSensorR(T)", new Tuple<string, string>( "Motor temperature sensor R(T)", "Only if a temp sensor is present.")},
            { "ThreadLead", new Tuple<string, string>( "Thread lead", "spindle pitch")},
            { "Fpeak", new Tuple<string, string>( "Max output force", string.Empty)},
            { "Vmax", new Tuple<string, string>( "Max output speed", string.Empty)},
            { "MinPosLin", new Tuple<string, string>( "Minimal position for software limit", string.Empty)},
            { "MaxPosLin", new Tuple<string, string>( "Maximal  position for software limit", string.Empty)},
            { "EncPosOff", new Tuple<string, string>( "Encoder position offset", string.Empty)},
            { "MechEff", new Tuple<string, string>( "Mechanical efficiency", string.Empty)},
        };
        public ElectronicNameplateItemViewModel(NAMEPLATE_ITEM item) : base(item)
        {
            this.item = item;
            if (item != null)
            {
                this.DataName = item.GetName();
                // The lookup is by exact name, so a name with different spelling or casing gets no
                // description or info.
                if (ElectronicNameplateItemViewModel.dicts.TryGetValue(this.DataName, out var tuple))
                {
                    Description = tuple.Item1;
                    Info = tuple.Item2;
                }

                // Each item table row becomes one grid column definition; for the known curve
                // names below, row 0 is the input quantity and any other row the output quantity.
                if (item.IsTable)
                {
                    // Tables start with a fixed number of data points; only the rated speed and
                    // rated torque tables below clear this, which enables add, insert and remove
                    // in ElectronicNameplateTableViewModel.
                    this.IsGridRowCountFixed = true;
                    for (int j = 0; j < item.TableRowCount; ++j)
                    {
                        // Default label: for a name X and row 1 it becomes "X (1)", and it also
                        // serves as the abbreviation unless a known curve name below replaces
                        // both.
                        string dataName = string.Format("{0} ({1})", this.DataName, j);

                        string abbreviation = dataName;
                        // Known curve tables get fixed labels, with row 0 as the input and every
                        // other row index labelled as the output. Example: M(i) with two rows
                        // gives Current/I and Torque/M.
                        if (this.DataName == "M(i)")
                        {
                            dataName = j == 0 ? "Current" : "Torque";
                            abbreviation = j == 0 ? "I" : "M";
                        }
                        else if (this.DataName == "F(i)")
                        {
                            dataName = j == 0 ? "Current" : "Force";
                            abbreviation = j == 0 ? "I" : "F";
                        }
                        else if (this.DataName == "Lq(i)")
                        {
                            dataName = j == 0 ? "Current" : "Inductance Lq";
                            abbreviation = j == 0 ? "I" : "Lq";
                        }
                        else if (this.DataName == "Nn(Unrms)" || this.DataName == "NnUnrms")
                        {
                            dataName = j == 0 ? "Rated voltage" : "Reted speed";
                            abbreviation = j == 0 ? "Unrms" : "Nn";
                            // Rated speed and rated torque tables may grow or shrink by data
                            // points.
                            this.IsGridRowCountFixed = false;
                        }
                        else if (this.DataName == "Mn(Unrms)" || this.DataName == "MnUnrms")
                        {
                            dataName = j == 0 ? "Rated voltage" : "Reted torque";
                            abbreviation = j == 0 ? "Unrms" : "Mn";
                            this.IsGridRowCountFixed = false;
                        }
                        else if (this.DataName == "TempSensorR(T)")
                        {
                            dataName = j == 0 ? "Temperature" : "Resistance";
                            abbreviation = j == 0 ? "T" : "R";
                        }

                        // Id selects the item table row, so unit, data type and decimals of this
                        // definition refer to that quantity.
                        ElectronicNameplateItemDefViewModel gridColItem = new ElectronicNameplateItemDefViewModel(this.item) { Id = j, Abbreviation = abbreviation, DataName = dataName };
                        // A change on any definition, such as its decimals, rebuilds the grid so
                        // every cell re-reads its formatted value.
                        gridColItem.PropertyChanged += ItemDefVM_PropertyChanged;
                        this.GridColDefinations.Add(gridColItem);
                    }

                    // Builds the initial grid only after all definitions exist, because
                    // RefreshGridRows indexes them by row number.
                    RefreshGridRows();
                }
                else
                {
                    // Non-table items hold their one value at row 0, column 0.
                    dataValue = item.GetDisplayValue(0, 0, null);

                }

                // Only items marked Optional are flagged; every other requirement level counts as
                // not optional.
                this.IsOption = item.DefinedRequirement == NAMEPLATE_ITEM_REQUIRED.Optional;

                // for compact editor defination it is alway true
                this.IsIncluded = true;
            }

        }

        /// <summary>
        /// Subscribed only on the column definitions created for tables, so it fires for table
        /// items only.
        /// </summary>
        private void ItemDefVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is ElectronicNameplateItemDefViewModel)
            {
                RefreshGridRows();
            }
        }

        /// <summary>
        /// Discards and recreates every row and cell from the item's current dimensions. Example:
        /// an M(i) table with 2 item rows and 5 item columns yields 5 GridRowViewModel entries,
        /// each holding cells I[j] and M[j] for its column j. It must run after any change to
        /// TableColCount, otherwise the grid shows stale data points.
        /// </summary>
        internal void RefreshGridRows()
        {
            this.gridRows.Clear();

            for (int j = 0; j < item.TableColCount; j++)
            {
                GridRowViewModel gridRow = new GridRowViewModel(j);
                for (int i = 0; i < item.TableRowCount; i++)
                {
                    // Cell labels come from the definition of item row i, so the definitions list
                    // must be filled first.
                    GridColViewModel gridCol = new GridColViewModel(this, this.GridColDefinations[i].Abbreviation, j, i);
                    gridRow.GridCols.Add(gridCol);

                }

                this.gridRows.Add(gridRow);
            }

            // Announces GridRows itself in addition to the change events the collection raises for
            // Clear and Add.
            RaisePropertyChanged(nameof(this.GridRows));
        }

        /// <summary>
        /// Display string of the single value at row 0, column 0; table items use GridColViewModel
        /// cells instead.
        /// </summary>
        public string DataValue
        {
            get
            {
                // Read fresh on each call so decimal or unit changes in the item show up
                // immediately; null when there is no item.
                dataValue = item == null ? null : item.GetDisplayValue(0, 0, null);
                return dataValue;
            }
            set
            {
                if (dataValue != value)
                {
                    // The item parses and stores the text; if it rejects the text, the cached
                    // value stays unchanged.
                    if (item.TrySetDataWithDisplayValue(value, 0, 0, null))
                    {
                        dataValue = value;
                    }

                    // Raised whether or not the item accepted the text, so a bound view re-reads
                    // the getter and a rejected entry is replaced by the item's current value.
                    this.OnPropertyChanged(nameof(this.DataValue));
                }
            }
        }

        /// <summary>
        /// The base UnitDecimal setter reports through this method; because decimals change how the
        /// value is formatted, DataValue is announced as well.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(this.UnitDecimal))
            {
                RaisePropertyChanged(nameof(this.DataValue));
            }

            base.OnPropertyChanged(propertyName);
        }


        /// <summary>
        /// False when there is no item, so the parameterless form behaves like a plain value.
        /// </summary>
        public bool IsTable
        {
            get
            {
                if (item == null)
                {
                    return false;
                }

                return item.IsTable;
            }

        }

        /// <summary>
        /// Set by the constructor; false only for the rated speed and rated torque tables.
        /// </summary>
        public bool IsGridRowCountFixed { get; set; }

        public List<ElectronicNameplateItemDefViewModel> GridColDefinations
        {
            get
            {
                return gridColDefinations;
            }
        }

        public ObservableCollection<GridRowViewModel> GridRows
        {
            get
            {
                return gridRows;
            }
        }

        public bool IsReadOnly { get; set; }
        public bool IsOption { get; set; }
        public bool IsIncluded { get; set; }
         
        /// <summary>
        /// Hint text from the name table; null when the name is not listed.
        /// </summary>
        public string Info
        {
            get; private set;
        }
    }


    /// <summary>
    /// Present the grid cell values in a column.
    /// </summary>
    public class GridRowViewModel
    {
        /// <summary>
        /// Index of the item table column (data point) this grid row shows; it is the position used
        /// for insert and remove.
        /// </summary>
        int nItemTableColId;
        List<GridColViewModel> gridCols = new List<GridColViewModel>();

        public GridRowViewModel(int m)
        {
            nItemTableColId = m;
        }

        public int ItemTableColId => nItemTableColId;

        public List<GridColViewModel> GridCols
        {
            get
            {
                return gridCols;
            }
        }
    }

    /// <summary>
    /// Present the data in a grid cell.
    /// Since all cells in the grid are present in ObservableCollection of GridRowViewModel (list of GridRowViewModel, one row may have many columns.),
    /// Therefore the actual row means the cell here.
    /// </summary>
    public class GridColViewModel : ObservableObject
    {
        /// <summary>
        /// Owning item view model; when it is an ElectronicNameplateTableViewModel, successful
        /// edits redraw its plot.
        /// </summary>
        private ElectronicNameplateItemViewModel parent;
        /// <summary>
        /// Taken from the parent; null when no parent is given.
        /// </summary>
        private NAMEPLATE_ITEM item;
        /// <summary>
        /// Item table column, i.e. the data point of the grid row this cell belongs to.
        /// </summary>
        int nItemTableColId;
        /// <summary>
        /// Item table row, i.e. the quantity shown in this cell's grid column.
        /// </summary>
        int nItemTableRowId;
        private string abbreviation;

        public GridColViewModel(ElectronicNameplateItemViewModel itemVM, string abbreviation, int m, int n)
        {
            this.parent = itemVM;
            this.item = parent?.item;
            this.abbreviation = abbreviation;
            this.nItemTableColId = m;
            this.nItemTableRowId = n;
        }

        /// <summary>
        /// Builds a label such as "I[3]": the quantity abbreviation followed by the data point
        /// index.
        /// </summary>
        public string GridColName => this.abbreviation + string.Format("[{0}]", this.nItemTableColId);

        private string gridColValue = null;

        public string GridColValue
        {
            get
            {
                // Read fresh each time so formatting changes in the item are visible; the item
                // takes the row index first, then the column index.
                gridColValue = item == null ? null : item.GetDisplayValue(nItemTableRowId, nItemTableColId, null);
                return gridColValue;
            }
            set
            {
                if (this.gridColValue != value)
                {
                    // Writes into the item at (row, column); the plot is refreshed only after a
                    // successful write.
                    if (this.item.TrySetDataWithDisplayValue(value, nItemTableRowId, nItemTableColId, null))
                    {
                        this.gridColValue = value;
                        if (this.parent is ElectronicNameplateTableViewModel)
                        {
                            (this.parent as ElectronicNameplateTableViewModel).RefreshPlot();
                        }
                    }

                    // Raised even when the write is rejected, so the view re-reads and shows the
                    // value the item actually holds.
                    this.RaisePropertyChanged(nameof(this.GridColValue));


                }
            }
        }

        #region command

        private ICommand setDataValueCommand = null;
        public ICommand SetDataValueCommand
        {
            get
            {
                if (setDataValueCommand == null)
                {
                    setDataValueCommand = new RelayCommand(p =>
                    {
                    }
                    );
                }

                return setDataValueCommand;
            }
        }


        #endregion
    }

    /// <summary>
    /// Metadata for one quantity of an item; Id picks the item table row and stays 0 for single
    /// values.
    /// </summary>
    public class ElectronicNameplateItemDefViewModel : DMDialogVMBase
    {
        /// <summary>
        /// Shared with derived view models and GridColViewModel, which read and write values
        /// through it.
        /// </summary>
        internal NAMEPLATE_ITEM item;

        public ElectronicNameplateItemDefViewModel(NAMEPLATE_ITEM item)
        {
            this.item = item;
        }

        /// <summary>
        /// Row index passed to every item query below; table definitions set it to their row
        /// number.
        /// </summary>
        public int Id { get; set; }
        public string Abbreviation { get; internal set; }
        public string Description { get; internal set; }
        public string DataName { get; internal set; }

        public string DataType
        {
            get
            {
                if (item == null)
                {
                    return null;
                }

                // Converts the item's data type enum value to its XML name.
                return DMUtil.GetXmlEnumName(item.GetDataType(this.Id));
            }
        }

        public string UnitNumerator
        {
            get
            {
                if (item == null)
                {
                    return null;
                }

                return item.GetDisplayUnitNumerator(this.Id);
            }
        }

        public string UnitDenominator
        {
            get
            {
                if (item == null)
                {
                    return null;
                }

                return item.GetDisplayUnitDenominator(this.Id);
            }
        }


        /// <summary>
        /// Joins the unit parts: "Nm" and "A" give "Nm/A", an empty numerator with "s" gives "1/s",
        /// and an empty or null denominator returns the numerator as it is, which may itself be
        /// null.
        /// </summary>
        public string DisplayUnit
        {
            get
            {
                if (string.IsNullOrEmpty(UnitDenominator))
                {
                    return this.UnitNumerator;
                }
                else if (!string.IsNullOrEmpty(UnitNumerator))
                {
                    return (this.UnitNumerator) + @"/" + this.UnitDenominator;
                }
                else
                {
                    return "1/" + UnitDenominator;
                }
            }
        }

        /// <summary>
        /// Holds the last decimals text; stays null for data types that have no decimals.
        /// </summary>
        protected string unitDecimal = null;


        public string UnitDecimal
        {
            get
            {
                // Refreshed from the item on every read, except for boolean and PASSWORD16 types,
                // which keep the cached text.
                if (item != null)
                {
                    DataTypeType dt = item.GetDataType(this.Id);
                    if (dt != DataTypeType.boolean && dt != DataTypeType.PASSWORD16)
                        unitDecimal = this.item.GetDecimals(this.Id).ToString();

                }

                return unitDecimal;
            }
            set
            {
                if (this.unitDecimal != value)
                {
                    if (item != null)
                    {
                        // not decimal for this datatype
                        DataTypeType dt = item.GetDataType(this.Id);
                        // These types accept no decimals, so the setter returns without raising
                        // any change.
                        if (dt == DataTypeType.boolean || dt == DataTypeType.PASSWORD16)
                        {
                            return;
                        }

                        int uintdec = 0;
                        // Only whole numbers that the item accepts are stored: "3" is kept if
                        // SetDecimals agrees, while "x" fails to parse and is dropped.
                        if (int.TryParse(value, out uintdec) && item.SetDecimals(uintdec, this.Id))
                        {
                            this.unitDecimal = value;
                        }

                        // Raised even when parsing or SetDecimals failed, so the view re-reads the
                        // item's real decimals; in ElectronicNameplateItemViewModel this also
                        // announces DataValue.
                        this.OnPropertyChanged(nameof(this.UnitDecimal));
                    }

                }
            }
        }

        #region command

        private ICommand setEnterKeyCommand = null;
        public ICommand SetEnterKeyCommand
        {
            get
            {
                if (setEnterKeyCommand == null)
                {
                    setEnterKeyCommand = new RelayCommand(p =>
                    {
                    }
                    );
                }

                return setEnterKeyCommand;
            }
        }

        #endregion
    }


    /// <summary>
    /// Dialog for editing a table item, with selection-driven row editing, a plot for two-quantity
    /// tables and validation before OK.
    /// </summary>
    public class ElectronicNameplateTableViewModel : ElectronicNameplateItemViewModel
    {
        private GridRowViewModel selGridRow;

        /// <summary>
        /// RefreshPlot needs an item, so only the other constructor runs it.
        /// </summary>
        public ElectronicNameplateTableViewModel() : base(null)
        {

        }

        public ElectronicNameplateTableViewModel(NAMEPLATE_ITEM item) : base(item)
        {
            // OK starts enabled; the table is checked only when OK is pressed, in OnOkButton.
            this.IsOkButtonEnabled = true;
            // Computes the initial plot; it does nothing unless the table has exactly two item
            // rows.
            this.RefreshPlot();
        }


        #region selected grid row

        /// <summary>
        /// Grid row the user selected; each change recomputes CanInsert and CanRemove.
        /// </summary>
        public GridRowViewModel SeletedGridRow
        {
            get
            {
                return this.selGridRow;
            }
            set
            {
                if (SetProperty(ref this.selGridRow, value))
                {
                    this.RefreshEditRowOptions();
                }
            }
        }
        #endregion

        #region commands: add, insert, remove row.

        private ICommand addGridRowCommand = null;
        public ICommand AddRowCommand
        {
            get
            {
                if (addGridRowCommand == null)

                    addGridRowCommand = new RelayCommand(p =>
                        {
                            // Appends a data point at the end of the item table.
                            this.AddInsertRemoveGridRow(false, false);
                        }

                    );


                return addGridRowCommand;
            }
        }

        /// <summary>
        /// True while a row is selected; recomputed only when the selection changes.
        /// </summary>
        private bool canInsert;

        public bool CanInsert
        {
            get
            {
                return this.canInsert;

            }

            set
            {
                this.SetProperty(ref this.canInsert, value);
            }
        }

        private ICommand insetGridRowCommand = null;
        public ICommand InsertRowCommand
        {
            get
            {
                if (insetGridRowCommand == null)
                {
                    insetGridRowCommand = new RelayCommand(p =>
                    {
                        // Inserts a data point at the selected row's column index; does nothing
                        // when no row is selected.
                        this.AddInsertRemoveGridRow(false, true);
                    }
                    );
                }

                return insetGridRowCommand;
            }
        }

        /// <summary>
        /// True when a row is selected and the grid has more than one row.
        /// </summary>
        private bool canRemove;

        public bool CanRemove
        {
            get
            {
                return this.canRemove;

            }

            set
            {
                this.SetProperty(ref this.canRemove, value);
            }
        }

        private ICommand removeGridCommand = null;

        public ICommand RemoveRowCommand
        {
            get
            {
                if (removeGridCommand == null)
                {
                    removeGridCommand = new RelayCommand(p =>
                    {
                        // isInsert is passed as true as well; without a selection the remove
                        // branch is skipped and the insert branch finds no selection either, so
                        // nothing happens.
                        this.AddInsertRemoveGridRow(true, true);
                    }
                    );
                }

                return removeGridCommand;
            }
        }

        private void RefreshEditRowOptions()
        {
            this.CanRemove = this.SeletedGridRow != null && this.GridRows.Count > 1;
            this.CanInsert = this.SeletedGridRow != null;
        }

        /// <summary>
        /// Edits data points only for tables whose row count is not fixed, i.e. the rated speed and
        /// rated torque tables; for every other table each call is ignored. After each change the
        /// grid is rebuilt from the item's new column count.
        /// </summary>
        private void AddInsertRemoveGridRow(bool isRemove, bool isInsert)
        {
            if (!this.IsGridRowCountFixed)
            {
                if (isRemove && selGridRow != null)
                {
                    // Keeps at least one data point: with only one column left, the user is told
                    // and nothing is removed.
                    if (item.TableColCount < 2)
                    {
                        MessageBox.Show(Application.Current.MainWindow, "The table should have at least one set data.");
                        return;
                    }

                    item.RemoveTableColData(selGridRow.ItemTableColId);
                    this.RefreshGridRows();
                }
                else if (isInsert)
                {
                    if (selGridRow != null)
                    {
                        item.InsertTabelColData(selGridRow.ItemTableColId);
                        this.RefreshGridRows();
                    }
                }
                else
                {
                    item.AddTabelColData();
                    this.RefreshGridRows();
                }
            }
        }
        #endregion


        #region plot

        /// <summary>
        /// Default size; RefreshPlot overwrites width and height with 300 and 150 for any two-row
        /// table.
        /// </summary>
        double diagramWidth = 200;
        public double DiagramWidth
        {
            get
            {
                return this.diagramWidth;
            }
            set
            {
                // Only a real change redraws, and the redraw sets the size fields again.
                if (SetProperty(ref this.diagramWidth, value))
                {
                    this.RefreshPlot();
                }
            }
        }

        double diagramHeight = 100;
        public double DiagramHeight
        {
            get
            {
                return this.diagramHeight;
            }
            set
            {
                if (this.SetProperty(ref this.diagramHeight, value))
                {
                    this.RefreshPlot();
                }
            }
        }



        /// <summary>
        /// Curve polyline in diagram coordinates; stays null, or keeps the previous curve, when no
        /// plot can be computed.
        /// </summary>
        public System.Windows.Media.PointCollection Points { get; private set; }
        public System.Windows.Media.PointCollection XAxisPoints { get; private set; }
        public System.Windows.Media.PointCollection YAxisPoints { get; private set; }


        /// <summary>
        /// Scales the two item rows into a 300 by 150 diagram, with x from row 0 and y from row 1.
        /// Minima above zero are clamped to 0, so the origin always lies inside the plot. Example:
        /// x [0,2,4] and y [0,5,10] give ranges 0..4 and 0..10, and the point (2,5) maps to (150,
        /// 75) because screen y grows downward.
        /// </summary>
        internal void RefreshPlot()
        {
            if (this.item.IsTable && item.TableRowCount == 2)
            {

                double[] xData = item.GetTableRowDoubleValues(0);
                double[] yData = item.GetTableRowDoubleValues(1);
                // outputforce curve: maximal force is 600n which requires higher width
                this.diagramWidth = 300;
                this.diagramHeight = 150;

                // Null row data means no plot; the size checks guard the divisions below.
                if (xData != null && yData != null && this.diagramWidth > double.Epsilon && this.diagramHeight > double.Epsilon)
                {
                    double xMin = xData.Min();
                    // Only positive minima are clamped; a negative minimum stays, so negative
                    // values remain visible.
                    if (xMin > double.Epsilon)
                    {
                        xMin = 0.0;
                    }

                    double xMax = xData.Max();
                    double yMin = yData.Min();

                    if (yMin > double.Epsilon)
                    {
                        yMin = 0.0;
                    }

                    double yMax = yData.Max();

                    //w/h ignored in curve and y value ignored in x axis, so here must check from the minimal value
                    if ((xMax - xMin) > double.Epsilon && (yMax - yMin) > double.Epsilon)
                    {
                        var polynomial3Power = DMUtil.GetPolynome3OrderVerifyResult(xData, yData)?.Polynome3Degree;

                        this.Points = new System.Windows.Media.PointCollection();
                        double x = 0.0;
                        double y = 0.0;
                        // Runs over the x row's length and reads the y row at the same index,
                        // pairing values by data point.
                        for (int i = 0; i < xData.Length; i++)
                        {
                            double xv = xData[i];
                            double yv = yData[i];
                            x = ((xv - xMin) / (xMax - xMin) * this.diagramWidth);
                            y = this.diagramHeight - ((yv - yMin) / (yMax - yMin) * this.diagramHeight);
                            this.Points.Add(new Point(x, y));

                        }

                        this.XAxisPoints = new System.Windows.Media.PointCollection();
                        x = 0.0;
                        // Horizontal axis at the screen height of y = 0, spanning the full width;
                        // with a y range of -5..5 and height 150 it sits at 75.
                        y = this.diagramHeight - ((0.0 - yMin) / (yMax - yMin) * this.diagramHeight);
                        this.XAxisPoints.Add(new Point(x, y));
                        x = this.diagramWidth;
                        this.XAxisPoints.Add(new Point(x, y));

                        this.YAxisPoints = new System.Windows.Media.PointCollection();
                        // Vertical axis at the screen x of x = 0, running from the y = 0 level up
                        // to the top edge.
                        x = ((0.0 - xMin) / (xMax - xMin) * this.diagramWidth);
                        y = this.diagramHeight - ((0.0 - yMin) / (yMax - yMin) * this.diagramHeight);
                        this.YAxisPoints.Add(new Point(x, y));
                        y = 0.0;
                        this.YAxisPoints.Add(new Point(x, y));

                        // The collections are replaced rather than edited, so each one is
                        // announced explicitly.
                        RaisePropertyChanged(nameof(Points));
                        RaisePropertyChanged(nameof(XAxisPoints));
                        RaisePropertyChanged(nameof(YAxisPoints));
                    }
                }
            }

        }
        #endregion

        #region validate

        /// <summary>
        /// Runs name-specific checks on the item table, shows a message box when one fails and
        /// returns true only when the table may be accepted.
        /// </summary>
        private bool Validate()
        {
            string name = item.GetName();
            if (name == "M(i)" || name == "F(i)")
            {
                // The flag tells the helper whether it checks a torque curve (M(i)) or a force
                // curve (F(i)); a null result counts as invalid.
                VerifyResult verifyResult = DMUtil.ValidateMiOrFiCurve(name == "M(i)", item.GetTableRowDoubleValues(0), item.GetTableRowDoubleValues(1));
                if (verifyResult != null)
                {
                    if (!verifyResult.IsValid)
                    {
                        MessageBox.Show(Application.Current.MainWindow, verifyResult.ErrMessage);
                    }

                    return verifyResult.IsValid;
                }

                MessageBox.Show(Application.Current.MainWindow, "The table is not valid.");
                return false;

            }

            // Lq(i) needs non-negative values, strictly increasing current and non-increasing
            // inductance. Example: I [0,1,1] fails at I[2], while Lq [5,5,4] passes because equal
            // neighbours are allowed.
            if (name == "Lq(i)")
            {
                double[] xData = item.GetTableRowDoubleValues(0);
                double[] yData = item.GetTableRowDoubleValues(1);

                if (xData != null && yData != null)
                {
                    bool hasNegative = xData.Any(p => p < 0) || yData.Any(p => p < 0);
                    if (hasNegative)
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Negative value is not allowed.");
                        return false;
                    }

                    string strCurrentErr = string.Empty;
                    for (int i = 0; i + 1 < xData.Length; i++)
                    {
                        // Differences below double.Epsilon, including equal values, count as not
                        // increasing.
                        if (xData[i + 1] - xData[i] < double.Epsilon)
                        {
                            strCurrentErr = string.Format("Current I[{0}] has to be increasing.", i + 1);
                            break;
                        }
                    }

                    string strInducatanceErr = string.Empty;
                    for (int i = 0; i + 1 < yData.Length; i++)
                    {
                        // Only a rise above double.Epsilon fails, so flat steps are accepted.
                        if (yData[i + 1] - yData[i] > double.Epsilon)
                        {
                            strInducatanceErr = string.Format("Lq[{0}] has to be decreasing.", i + 1);
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(strCurrentErr) && string.IsNullOrEmpty(strInducatanceErr))
                        return true;

                    // When both checks fail, both failures are reported together in one message.
                    StringBuilder sb = new StringBuilder();
                    if (!string.IsNullOrEmpty(strCurrentErr))
                    {
                        sb.AppendLine(strCurrentErr);
                    }
                    if (!string.IsNullOrEmpty(strInducatanceErr))
                    {
                        sb.AppendLine(strInducatanceErr);
                    }

                    MessageBox.Show(Application.Current.MainWindow, sb.ToString());
                    return false;


                }
            }

            // Reached for all other names and for Lq(i) with missing data; the M(i), F(i) and
            // Lq(i) paths that return earlier skip this count check.
            if (item.TableColCount < 1)
            {
                MessageBox.Show(Application.Current.MainWindow, "The table should have at least one set data.");
                return false;
            }

            return true;
        }

        #endregion


        /// <summary>
        /// Base OK handling runs only after validation passes; otherwise the OK action stops after
        /// the message.
        /// </summary>
        internal override async System.Threading.Tasks.Task OnOkButton()
        {
            if (this.Validate())
            {
                await base.OnOkButton();
            }
        }
    }
}
