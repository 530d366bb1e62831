/*
 * Shows graphic settings statistics in a one-column, read-only grid with a fixed set of eight
 * labelled rows. The constructor builds the rows once through Init and stores each row's position
 * in a field. UpdateData later writes only cell values and tooltips through those positions.
 * Assigning GraphicValue calls OnGraphicValueChanged, which refreshes the cells and then raises
 * GraphicValueChanged. A null value blanks the cells but keeps the row labels, and selection is
 * cleared after each refresh and whenever it changes.
 */
using System;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Represents the graphic settings of the ADS Scope 2.
    /// </summary>
    public partial class Graphic : UserControl
    {
        #region Fields

        /// <summary>
        /// Source of the displayed settings; it may be null, in which case the rows stay but their
        /// cells are emptied.
        /// </summary>
        private IScopeStatisticsGraphicSettings graphicValue;
        /// <summary>
        /// Row positions assigned by Init in the order rows are added, which differs from this
        /// declaration order: lib 0, core 1, overwrite 2, antialias 3, line width 4, marks 5, mark
        /// size 6, visibility 7.
        /// </summary>
        private int libRowIdx, lineWidthRowIdx, marksRowIdx, markSizeRowIdx, antialiasRowIdx, overwriteRowIdx, coreRowIdx, visibilityRowIdx;

        #endregion //Fields       

        /// <summary>
        /// Initializes a new instance of the <see cref="Graphic"/> class.
        /// </summary>
        public Graphic()
        {
            InitializeComponent();
            // Rows are built here once, before any value can be assigned, so UpdateData never has
            // to create rows; their labels are fixed text that does not depend on the value.
            this.Init();

            this.dGV_Graphics.ClearSelection();
        }

        #region Propertie            
        
        /// <summary>
        /// Gets or sets the graphics value of the ADS Scope 2 log data.
        /// </summary>
        /// <value>
        /// The graphics value of the ADS Scope 2 log data.
        /// </value>
        public IScopeStatisticsGraphicSettings GraphicValue
        {
            get { return this.graphicValue; }
            set
            {
                // The comparison is by reference, so the same object with changed contents does
                // not refresh. A null value that differs from the current one reaches
                // UpdateData, which then clears the cell values.
                if (this.graphicValue != value)
                {
                    this.graphicValue = value;
                    this.OnGraphicValueChanged();
                }
            }
        }

        #endregion //Properties     

        #region Events

        /// <summary>
        /// Occurs when <see cref="GraphicValue"/> property changes.
        /// </summary>
        public event EventHandler GraphicValueChanged;

        #endregion // Events

        #region EventHandling

        /// <summary>
        /// Handles the <see cref="GraphicValue"/> property.
        /// </summary>
        protected internal virtual void OnGraphicValueChanged()
        {
            // The grid is refreshed before the event fires, so handlers see the new contents.
            this.UpdateData();

            this.GraphicValueChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion //EventHandling

        #region Methods

        private void Init()
        {
            // Init does not clear Rows, so calling it again would append a second set of eight
            // rows and point the index fields at them.
            this.dGV_Graphics.TopLeftHeaderCell.Value = $"Graphic:";

            dGV_Graphics.Rows.Add();
            this.libRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.libRowIdx].HeaderCell.Value = "Graphic-Lib:";

            dGV_Graphics.Rows.Add();
            this.coreRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.coreRowIdx].HeaderCell.Value = "Core Seperation:";

            dGV_Graphics.Rows.Add();
            this.overwriteRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.overwriteRowIdx].HeaderCell.Value = "Overwrite-Mode:";

            dGV_Graphics.Rows.Add();
            this.antialiasRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.antialiasRowIdx].HeaderCell.Value = "Antialias:";

            dGV_Graphics.Rows.Add();
            this.lineWidthRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.lineWidthRowIdx].HeaderCell.Value = "Line-Width (min:max):";

            dGV_Graphics.Rows.Add();
            this.marksRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.marksRowIdx].HeaderCell.Value = "Marks (on/ auto/ off):";

            dGV_Graphics.Rows.Add();
            this.markSizeRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.markSizeRowIdx].HeaderCell.Value = "Mark-Size (min:max):";

            dGV_Graphics.Rows.Add();
            this.visibilityRowIdx = this.dGV_Graphics.Rows.Count - 1;
            this.dGV_Graphics.Rows[this.visibilityRowIdx].HeaderCell.Value = "Channel (visible/ invisible):";
        }

        private void UpdateData()
        {
            // Blanks every row's value and tooltip, leaving the header labels in place for the
            // next non-null value.
            if (this.GraphicValue == null)
            {
                foreach (DataGridViewRow row in this.dGV_Graphics.Rows)
                {
                    row.Cells[0].Value = null;
                    row.Cells[0].ToolTipText = string.Empty;
                }

                this.dGV_Graphics.ClearSelection();
                return;
            }

            // Single settings are stored as objects for the grid to render, while ranges and
            // tallies are composed into strings with a matching tooltip.
            this.dGV_Graphics[0, this.libRowIdx].Value = this.GraphicValue.GraphicLib;
            this.dGV_Graphics[0, this.coreRowIdx].Value = this.GraphicValue.ChartsUsingCoreSeparation;
            this.dGV_Graphics[0, this.overwriteRowIdx].Value = this.GraphicValue.OverwriteMode;
            this.dGV_Graphics[0, this.antialiasRowIdx].Value = this.GraphicValue.Antialias;
            // For widths 1 and 3 the cell shows "1 : 3", and the tooltip lists "min: 1" and "max:
            // 3" on two lines.
            this.dGV_Graphics[0, this.lineWidthRowIdx].Value = $"{this.GraphicValue.MinLineWidth} : {this.GraphicValue.MaxLineWidth}";
            this.dGV_Graphics[0, this.lineWidthRowIdx].ToolTipText = $"min: {this.GraphicValue.MinLineWidth}\nmax: {this.GraphicValue.MaxLineWidth}";
            // For 2 marks on, 1 auto and 4 off the cell reads "2/ 1/ 4", in the same order as the
            // row header.
            this.dGV_Graphics[0, this.marksRowIdx].Value = $"{this.GraphicValue.EnabledMarks}/ {this.GraphicValue.AutoMarks}/ {this.GraphicValue.DisabledMarks}";
            this.dGV_Graphics[0, this.marksRowIdx].ToolTipText = $"on: {this.GraphicValue.EnabledMarks}\nauto: {this.GraphicValue.AutoMarks}\noff: {this.GraphicValue.DisabledMarks}";
            this.dGV_Graphics[0, this.markSizeRowIdx].Value = $"{this.GraphicValue.MinMarkSize} : {this.GraphicValue.MaxMarkSize}";
            this.dGV_Graphics[0, this.markSizeRowIdx].ToolTipText = $"min: {this.GraphicValue.MinMarkSize}\nmax: {this.GraphicValue.MaxMarkSize}";
            this.dGV_Graphics[0, this.visibilityRowIdx].Value = $"{this.GraphicValue.VisibleChannels}/ {this.GraphicValue.InvisibleChannels}";
            this.dGV_Graphics[0, this.visibilityRowIdx].ToolTipText = $"visible: {this.GraphicValue.VisibleChannels}\ninvisible: {this.GraphicValue.InvisibleChannels}";

            // Leaves no cell highlighted after the values change.
            this.dGV_Graphics.ClearSelection();
        }
        #endregion

        #region EventHandler

        private void dGV_Graphics_SelectionChanged(object sender, EventArgs e)
        {
            // Undoes any user selection at once, keeping the grid display-only.
            this.dGV_Graphics.ClearSelection();
        }

        #endregion
    }
}
