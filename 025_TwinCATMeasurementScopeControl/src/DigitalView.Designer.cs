namespace TwinCAT.Measurement.Scope.Control
{
    partial class DigitalView
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize the labels.
        /// </summary>
        private void InitLabels () {
            this.exponentLabel = new SizedLabel();
            this.unitLabel = new SizedLabel();
            this.prefixLabel = new SizedLabel();
            this.exponentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.exponentLabel.AutoSize = true;
            this.exponentLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.85F);
            this.exponentLabel.Location = new System.Drawing.Point(3, 0);
            this.exponentLabel.Name = "exponent";
            this.exponentLabel.Size = new System.Drawing.Size(370, 38);
            this.exponentLabel.TabIndex = 4;
            this.exponentLabel.Click += new System.EventHandler(DigitalView_Click);
            this.unitLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.unitLabel.AutoSize = true;
            this.unitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 33.725F);
            this.unitLabel.Location = new System.Drawing.Point(3, 95);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Size = new System.Drawing.Size(370, 59);
            this.unitLabel.TabIndex = 6;
            this.unitLabel.TextAlign =System.Drawing.ContentAlignment.TopCenter;
            this.unitLabel.Click += new System.EventHandler(DigitalView_Click);
            this.prefixLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)| System.Windows.Forms.AnchorStyles.Right)));
            this.prefixLabel.AutoSize = true;
            this.prefixLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 32.775F);
            this.prefixLabel.Location = new System.Drawing.Point(3, 38);
            this.prefixLabel.Name = "prefixLabel";
            this.prefixLabel.Size = new System.Drawing.Size(370, 57);
            this.prefixLabel.TabIndex = 5;
            this.prefixLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.prefixLabel.Click += new System.EventHandler(DigitalView_Click);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 37.5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 37.5F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(376, 154);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // DigitalView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "DigitalView";
            this.Size = new System.Drawing.Size(376, 154);
            this.ForeColorChanged += new System.EventHandler(this.DigitalView_ForeColorChanged);
            this.SizeChanged += new System.EventHandler(this.DigitalView_SizeChanged);
            this.Click += new System.EventHandler(this.DigitalView_Click);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
