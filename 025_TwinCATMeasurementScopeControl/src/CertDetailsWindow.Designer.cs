namespace TwinCAT.Measurement.Scope.Control
{
    partial class CertDetailsWindow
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxValidFrom = new System.Windows.Forms.TextBox();
            this.labelValidFrom = new System.Windows.Forms.Label();
            this.textBoxCommonName = new System.Windows.Forms.TextBox();
            this.labelCommonName = new System.Windows.Forms.Label();
            this.labelValidTo = new System.Windows.Forms.Label();
            this.textBoxValidTo = new System.Windows.Forms.TextBox();
            this.textBoxThumbprint = new System.Windows.Forms.TextBox();
            this.labelThumbprint = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxValidFrom
            // 
            this.textBoxValidFrom.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBoxValidFrom.Location = new System.Drawing.Point(92, 50);
            this.textBoxValidFrom.Name = "textBoxValidFrom";
            this.textBoxValidFrom.Size = new System.Drawing.Size(278, 20);
            this.textBoxValidFrom.TabIndex = 25;
            // 
            // labelValidFrom
            // 
            this.labelValidFrom.AutoSize = true;
            this.labelValidFrom.Location = new System.Drawing.Point(5, 55);
            this.labelValidFrom.Name = "labelValidFrom";
            this.labelValidFrom.Size = new System.Drawing.Size(59, 13);
            this.labelValidFrom.TabIndex = 24;
            this.labelValidFrom.Text = "Valid From:";
            // 
            // textBoxCommonName
            // 
            this.textBoxCommonName.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBoxCommonName.Location = new System.Drawing.Point(92, 20);
            this.textBoxCommonName.Name = "textBoxCommonName";
            this.textBoxCommonName.Size = new System.Drawing.Size(278, 20);
            this.textBoxCommonName.TabIndex = 23;
            // 
            // labelCommonName
            // 
            this.labelCommonName.AutoSize = true;
            this.labelCommonName.Location = new System.Drawing.Point(5, 25);
            this.labelCommonName.Name = "labelCommonName";
            this.labelCommonName.Size = new System.Drawing.Size(82, 13);
            this.labelCommonName.TabIndex = 1;
            this.labelCommonName.Text = "Common Name:";
            // 
            // labelValidTo
            // 
            this.labelValidTo.AutoSize = true;
            this.labelValidTo.Location = new System.Drawing.Point(5, 84);
            this.labelValidTo.Name = "labelValidTo";
            this.labelValidTo.Size = new System.Drawing.Size(49, 13);
            this.labelValidTo.TabIndex = 26;
            this.labelValidTo.Text = "Valid To:";
            // 
            // textBoxValidTo
            // 
            this.textBoxValidTo.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBoxValidTo.Location = new System.Drawing.Point(92, 80);
            this.textBoxValidTo.Name = "textBoxValidTo";
            this.textBoxValidTo.Size = new System.Drawing.Size(278, 20);
            this.textBoxValidTo.TabIndex = 27;
            // 
            // textBoxThumbprint
            // 
            this.textBoxThumbprint.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBoxThumbprint.Location = new System.Drawing.Point(92, 110);
            this.textBoxThumbprint.Name = "textBoxThumbprint";
            this.textBoxThumbprint.Size = new System.Drawing.Size(278, 20);
            this.textBoxThumbprint.TabIndex = 28;
            // 
            // labelThumbprint
            // 
            this.labelThumbprint.AutoSize = true;
            this.labelThumbprint.Location = new System.Drawing.Point(5, 113);
            this.labelThumbprint.Name = "labelThumbprint";
            this.labelThumbprint.Size = new System.Drawing.Size(63, 13);
            this.labelThumbprint.TabIndex = 29;
            this.labelThumbprint.Text = "Thumbprint:";
            // 
            // CertDetailsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 147);
            this.Controls.Add(this.labelThumbprint);
            this.Controls.Add(this.textBoxThumbprint);
            this.Controls.Add(this.textBoxValidTo);
            this.Controls.Add(this.labelValidTo);
            this.Controls.Add(this.textBoxValidFrom);
            this.Controls.Add(this.labelValidFrom);
            this.Controls.Add(this.textBoxCommonName);
            this.Controls.Add(this.labelCommonName);
            this.Name = "CertDetailsWindow";
            this.ShowIcon = false;
            this.Text = "Opc Ua Server Certificate Details";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxValidFrom;
        private System.Windows.Forms.Label labelValidFrom;
        private System.Windows.Forms.TextBox textBoxCommonName;
        private System.Windows.Forms.Label labelCommonName;
        private System.Windows.Forms.Label labelValidTo;
        private System.Windows.Forms.TextBox textBoxValidTo;
        private System.Windows.Forms.TextBox textBoxThumbprint;
        private System.Windows.Forms.Label labelThumbprint;
    }
}
