namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    partial class General
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dGV_General = new System.Windows.Forms.DataGridView();
            this.dGV_General_Total = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dGV_General)).BeginInit();
            this.SuspendLayout();
            // 
            // dGV_General
            // 
            this.dGV_General.AllowUserToAddRows = false;
            this.dGV_General.AllowUserToDeleteRows = false;
            this.dGV_General.AllowUserToResizeColumns = false;
            this.dGV_General.AllowUserToResizeRows = false;
            this.dGV_General.BackgroundColor = System.Drawing.SystemColors.InactiveBorder;
            this.dGV_General.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dGV_General.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dGV_General.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dGV_General.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dGV_General.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dGV_General_Total});
            this.dGV_General.Cursor = System.Windows.Forms.Cursors.Arrow;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dGV_General.DefaultCellStyle = dataGridViewCellStyle2;
            this.dGV_General.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dGV_General.EnableHeadersVisualStyles = false;
            this.dGV_General.GridColor = System.Drawing.SystemColors.Control;
            this.dGV_General.Location = new System.Drawing.Point(0, 0);
            this.dGV_General.MultiSelect = false;
            this.dGV_General.Name = "dGV_General";
            this.dGV_General.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dGV_General.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dGV_General.RowHeadersWidth = 200;
            this.dGV_General.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dGV_General.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dGV_General.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dGV_General.Size = new System.Drawing.Size(255, 237);
            this.dGV_General.TabIndex = 10;
            this.dGV_General.SelectionChanged += new System.EventHandler(this.dGV_General_SelectionChanged);
            // 
            // dGV_General_Total
            // 
            this.dGV_General_Total.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dGV_General_Total.HeaderText = "";
            this.dGV_General_Total.Name = "dGV_General_Total";
            this.dGV_General_Total.ReadOnly = true;
            this.dGV_General_Total.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dGV_General_Total.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // General
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.dGV_General);
            this.Name = "General";
            this.Size = new System.Drawing.Size(255, 237);
            ((System.ComponentModel.ISupportInitialize)(this.dGV_General)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView dGV_General;
        private System.Windows.Forms.DataGridViewTextBoxColumn dGV_General_Total;
    }
}
