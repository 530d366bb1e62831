namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    partial class Targets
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dGV_Target = new System.Windows.Forms.DataGridView();
            this.dGV_Target_D = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dGV_Target_ULS = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dGV_Target_TST = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dGV_Target)).BeginInit();
            this.SuspendLayout();
            // 
            // dGV_Target
            // 
            this.dGV_Target.AllowUserToAddRows = false;
            this.dGV_Target.AllowUserToDeleteRows = false;
            this.dGV_Target.AllowUserToResizeColumns = false;
            this.dGV_Target.AllowUserToResizeRows = false;
            this.dGV_Target.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dGV_Target.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dGV_Target.BackgroundColor = System.Drawing.SystemColors.InactiveBorder;
            this.dGV_Target.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dGV_Target.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.ActiveCaption;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dGV_Target.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dGV_Target.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dGV_Target.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dGV_Target_D,
            this.dGV_Target_ULS,
            this.dGV_Target_TST});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dGV_Target.DefaultCellStyle = dataGridViewCellStyle3;
            this.dGV_Target.EnableHeadersVisualStyles = false;
            this.dGV_Target.GridColor = System.Drawing.SystemColors.Control;
            this.dGV_Target.Location = new System.Drawing.Point(0, 0);
            this.dGV_Target.Name = "dGV_Target";
            this.dGV_Target.ReadOnly = true;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dGV_Target.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dGV_Target.RowHeadersWidth = 200;
            this.dGV_Target.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dGV_Target.Size = new System.Drawing.Size(527, 160);
            this.dGV_Target.TabIndex = 9;
            this.dGV_Target.SelectionChanged += new System.EventHandler(this.dGV_Target_SelectionChanged);
            // 
            // dGV_Target_D
            // 
            this.dGV_Target_D.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dGV_Target_D.FillWeight = 50.39815F;
            this.dGV_Target_D.HeaderText = "Device";
            this.dGV_Target_D.Name = "dGV_Target_D";
            this.dGV_Target_D.ReadOnly = true;
            this.dGV_Target_D.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dGV_Target_ULS
            // 
            this.dGV_Target_ULS.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dGV_Target_ULS.FillWeight = 146.8502F;
            this.dGV_Target_ULS.HeaderText = "Records (local Server)";
            this.dGV_Target_ULS.Name = "dGV_Target_ULS";
            this.dGV_Target_ULS.ReadOnly = true;
            this.dGV_Target_ULS.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dGV_Target_TST
            // 
            this.dGV_Target_TST.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dGV_Target_TST.FillWeight = 145.7517F;
            this.dGV_Target_TST.HeaderText = "Task Sample-Time";
            this.dGV_Target_TST.Name = "dGV_Target_TST";
            this.dGV_Target_TST.ReadOnly = true;
            this.dGV_Target_TST.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Targets
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(527, 160);
            this.Controls.Add(this.dGV_Target);
            this.Name = "Targets";
            this.Size = new System.Drawing.Size(527, 160);
            ((System.ComponentModel.ISupportInitialize)(this.dGV_Target)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView dGV_Target;
        private System.Windows.Forms.DataGridViewTextBoxColumn dGV_Target_D;
        private System.Windows.Forms.DataGridViewTextBoxColumn dGV_Target_ULS;
        private System.Windows.Forms.DataGridViewTextBoxColumn dGV_Target_TST;
    }
}
