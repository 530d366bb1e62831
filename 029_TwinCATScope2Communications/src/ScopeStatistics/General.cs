/*
 * Shows a fixed list of scope statistics counts in a one-column, read-only grid whose row headers
 * name each figure. Assigning a new GeneralValue calls OnGeneralValueChanged. For null it empties
 * the grid; otherwise it rebuilds the ten rows with Init, fills their cells with UpdateData, and
 * then raises GeneralValueChanged. Init records each row's position in a field and UpdateData
 * writes through those positions, so Init must run first for the current value. Selection is
 * cleared after filling and whenever it changes, so the grid never keeps a highlighted cell.
 */
using System;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Represents the general settings of the ADS Scope 2.
    /// </summary>
    public partial class General : UserControl
    {
        #region Fields

        /// <summary>
        /// Source of every displayed figure and of the cursor name used in two row headers; null
        /// means the grid holds no rows.
        /// </summary>
        private IScopeStatisticsGeneral generalValue;
        /// <summary>
        /// Row positions set by Init, one per figure, counted in the order rows are added: charts
        /// 0, axis 1, channel 2, YT 3, XY 4, array 5, single bar 6, X cursor 7, Y cursor 8, trigger
        /// 9.
        /// </summary>
        private int chartRowIdx, axisRowIdx, channelRowIdx, ytRowIdx, xyRowIdx, arrayRowIdx, singleBarRowIdx, xCursorRowIdx, yCursorRowIdx, triggerRowIdx;

        #endregion //Fields        
                        
        /// <summary>
        /// Initializes a new instance of the <see cref="General"/> class.
        /// </summary>
        public General()
        {
            InitializeComponent();
            // No rows exist yet at this point; they are only created once a non-null GeneralValue
            // is assigned.
            this.dGV_General.ClearSelection();
        }

        #region Properties       
        
        /// <summary>
        /// Gets or sets the general value of the ADS Scope 2 log data.
        /// </summary>
        /// <value>
        /// The general value of the ADS Scope 2 log data.
        /// </value>
        public IScopeStatisticsGeneral GeneralValue
        {
            get { return this.generalValue; }
            set
            {
                // The comparison is by reference, so assigning the same object again, even with
                // changed contents, does not rebuild the grid, and assigning null a second time is
                // ignored.
                if (this.generalValue != value)
                {
                    this.generalValue = value;
                    this.OnGeneralValueChanged();
                }
            }
        }

        #endregion //Properties

        #region Events

        /// <summary>
        /// Occurs when <see cref="GeneralValue"/> property changes.
        /// </summary>
        public event EventHandler GeneralValueChanged;

        #endregion //Events

        #region EventHandling

        /// <summary>
        /// Handles the <see cref="GeneralValue"/> property.
        /// </summary>
        protected internal virtual void OnGeneralValueChanged()
        {
            // A null value drops all rows, header labels included, so the row index fields keep
            // their old values until the next Init.
            if (this.GeneralValue == null)
                this.dGV_General.Rows.Clear();
            else
            {
                // Init runs for every non-null value, not once, because the X and Y cursor headers
                // embed CursorName, which can differ between values; it must precede UpdateData,
                // which relies on the indices Init sets.
                this.Init();
                this.UpdateData();
            }

            // Raised after the grid reflects the new value, and also when the value became null.
            this.GeneralValueChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion //EventHandling        

        #region Methods

        private void Init()
        {
            this.dGV_General.TopLeftHeaderCell.Value = $"General:";
            // Clearing first makes Rows.Count - 1 after each Add equal the new row's position, so
            // indices start at 0 on every rebuild.
            this.dGV_General.Rows.Clear();

            dGV_General.Rows.Add();
            this.chartRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.chartRowIdx].HeaderCell.Value = "Charts:";

            dGV_General.Rows.Add();
            this.axisRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.axisRowIdx].HeaderCell.Value = "Axis:";

            dGV_General.Rows.Add();
            this.channelRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.channelRowIdx].HeaderCell.Value = "Channel (on/off):";

            dGV_General.Rows.Add();
            this.ytRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.ytRowIdx].HeaderCell.Value = "YT-Channel (on/off):";

            dGV_General.Rows.Add();
            this.xyRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.xyRowIdx].HeaderCell.Value = "XY-Channel (on/off):";

            dGV_General.Rows.Add();
            this.arrayRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.arrayRowIdx].HeaderCell.Value = "Array-Channel (on/off):";

            dGV_General.Rows.Add();
            this.singleBarRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.singleBarRowIdx].HeaderCell.Value = "Single Bar-Channel (on/off):";

            dGV_General.Rows.Add();
            this.xCursorRowIdx = this.dGV_General.Rows.Count - 1;
            // With a CursorName of "Cursor" the header would read "X-Cursor:"; GeneralValue must
            // not be null here.
            this.dGV_General.Rows[this.xCursorRowIdx].HeaderCell.Value = $"X-{GeneralValue.CursorName}:";

            dGV_General.Rows.Add();
            this.yCursorRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.yCursorRowIdx].HeaderCell.Value = $"Y-{GeneralValue.CursorName}:";

            dGV_General.Rows.Add();
            this.triggerRowIdx = this.dGV_General.Rows.Count - 1;
            this.dGV_General.Rows[this.triggerRowIdx].HeaderCell.Value = "Trigger:";
        }

        private void UpdateData()
        {
            // Plain counts are stored as objects and rendered by the grid, while paired counts are
            // composed into strings.
            this.dGV_General[0, this.chartRowIdx].Value = this.GeneralValue.ChartCount;
            this.dGV_General[0, this.axisRowIdx].Value = this.GeneralValue.AxisCount;
            // For 3 enabled and 2 disabled channels the cell shows "3/ 2", and the tooltip spells
            // the two figures out as "on: 3" and "off: 2" on separate lines.
            this.dGV_General[0, this.channelRowIdx].Value = $"{this.GeneralValue.ChannelCountEnabled}/ {this.GeneralValue.ChannelCountDisabled}";
            this.dGV_General[0, this.channelRowIdx].ToolTipText = $"on: {this.GeneralValue.ChannelCountEnabled}\noff: {this.GeneralValue.ChannelCountDisabled}";
            this.dGV_General[0, this.ytRowIdx].Value = $"{this.GeneralValue.ChannelCountEnabledYT}/ {this.GeneralValue.ChannelCountDisabledYT}";
            this.dGV_General[0, this.ytRowIdx].ToolTipText = $"on: {this.GeneralValue.ChannelCountEnabledYT}\noff: {this.GeneralValue.ChannelCountDisabledYT}";
            this.dGV_General[0, this.xyRowIdx].Value = $"{this.GeneralValue.ChannelCountEnabledXY}/ {this.GeneralValue.ChannelCountDisabledXY}";           
            this.dGV_General[0, this.xyRowIdx].ToolTipText = $"on: {this.GeneralValue.ChannelCountEnabledXY}\noff: {this.GeneralValue.ChannelCountDisabledXY}";
            this.dGV_General[0, this.arrayRowIdx].Value = $"{this.GeneralValue.ChannelCountEnabledArray}/ {this.GeneralValue.ChannelCountDisabledArray}";           
            this.dGV_General[0, this.arrayRowIdx].ToolTipText = $"on: {this.GeneralValue.ChannelCountEnabledArray}\noff: {this.GeneralValue.ChannelCountDisabledArray}";
            this.dGV_General[0, this.singleBarRowIdx].Value = $"{this.generalValue.ChannelCountEnabledSingleBar}/ {this.generalValue.ChannelCountDisabledSingleBar}";
            this.dGV_General[0, this.singleBarRowIdx].ToolTipText = $"on: {this.GeneralValue.ChannelCountEnabledSingleBar}\noff: {this.GeneralValue.ChannelCountDisabledSingleBar}";
            this.dGV_General[0, this.xCursorRowIdx].Value = this.GeneralValue.XCursorCount;
            this.dGV_General[0, this.yCursorRowIdx].Value = this.GeneralValue.YCursorCount;
            this.dGV_General[0, this.triggerRowIdx].Value = this.GeneralValue.TriggerCount;

            // Clears any current cell the grid may have picked while rows were added.
            this.dGV_General.ClearSelection();
        }

        #endregion

        #region EventHandler

        private void dGV_General_SelectionChanged(object sender, EventArgs e)
        {
            // Undoes every selection at once, which together with the read-only grid keeps it
            // display-only.
            this.dGV_General.ClearSelection();
        }

        #endregion      
    }
}
