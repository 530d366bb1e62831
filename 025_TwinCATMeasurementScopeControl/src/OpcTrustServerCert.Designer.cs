namespace TwinCAT.Measurement.Scope.Control
{
    partial class OpcTrustServerCert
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxTrustList = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonTrust = new System.Windows.Forms.Button();
            this.textBoxServerName = new System.Windows.Forms.TextBox();
            this.labelServerName = new System.Windows.Forms.Label();
            this.labelCaption = new System.Windows.Forms.Label();
            this.labelEndpoint = new System.Windows.Forms.Label();
            this.textBoxEndpoint = new System.Windows.Forms.TextBox();
            this.buttonDetails = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxTrustList
            // 
            this.checkBoxTrustList.AutoSize = true;
            this.checkBoxTrustList.Location = new System.Drawing.Point(90, 77);
            this.checkBoxTrustList.Name = "checkBoxTrustList";
            this.checkBoxTrustList.Size = new System.Drawing.Size(102, 17);
            this.checkBoxTrustList.TabIndex = 19;
            this.checkBoxTrustList.Text = "Save to Trustlist";
            this.checkBoxTrustList.UseVisualStyleBackColor = true;
            this.checkBoxTrustList.CheckedChanged += new System.EventHandler(this.checkBoxTrustList_CheckedChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(278, 74);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 23);
            this.buttonCancel.TabIndex = 18;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonTrust
            // 
            this.buttonTrust.Location = new System.Drawing.Point(15, 74);
            this.buttonTrust.Name = "buttonTrust";
            this.buttonTrust.Size = new System.Drawing.Size(60, 23);
            this.buttonTrust.TabIndex = 1;
            this.buttonTrust.Text = "Trust";
            this.buttonTrust.UseVisualStyleBackColor = true;
            this.buttonTrust.Click += new System.EventHandler(this.buttonTrust_Click);
            // 
            // textBoxServerName
            // 
            this.textBoxServerName.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBoxServerName.Location = new System.Drawing.Point(79, 23);
            this.textBoxServerName.Name = "textBoxServerName";
            this.textBoxServerName.Size = new System.Drawing.Size(258, 20);
            this.textBoxServerName.TabIndex = 16;
            // 
            // labelServerName
            // 
            this.labelServerName.AutoSize = true;
            this.labelServerName.Location = new System.Drawing.Point(16, 25);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new System.Drawing.Size(57, 13);
            this.labelServerName.TabIndex = 15;
            this.labelServerName.Text = "Server Url:";
            // 
            // labelCaption
            // 
            this.labelCaption.AutoSize = true;
            this.labelCaption.Location = new System.Drawing.Point(15, 2);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(164, 13);
            this.labelCaption.TabIndex = 14;
            this.labelCaption.Text = "Please trust the Server Certificate\r\n";
            // 
            // labelEndpoint
            // 
            this.labelEndpoint.AutoSize = true;
            this.labelEndpoint.Location = new System.Drawing.Point(16, 49);
            this.labelEndpoint.Name = "labelEndpoint";
            this.labelEndpoint.Size = new System.Drawing.Size(52, 13);
            this.labelEndpoint.TabIndex = 20;
            this.labelEndpoint.Text = "Endpoint:";
            // 
            // textBoxEndpoint
            // 
            this.textBoxEndpoint.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBoxEndpoint.Location = new System.Drawing.Point(79, 48);
            this.textBoxEndpoint.Name = "textBoxEndpoint";
            this.textBoxEndpoint.Size = new System.Drawing.Size(258, 20);
            this.textBoxEndpoint.TabIndex = 21;
            // 
            // buttonDetails
            // 
            this.buttonDetails.Location = new System.Drawing.Point(212, 74);
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Size = new System.Drawing.Size(60, 23);
            this.buttonDetails.TabIndex = 22;
            this.buttonDetails.Text = "Details";
            this.buttonDetails.UseVisualStyleBackColor = true;
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
            // 
            // OpcTrustServerCert
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonDetails);
            this.Controls.Add(this.textBoxEndpoint);
            this.Controls.Add(this.labelEndpoint);
            this.Controls.Add(this.checkBoxTrustList);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonTrust);
            this.Controls.Add(this.textBoxServerName);
            this.Controls.Add(this.labelServerName);
            this.Controls.Add(this.labelCaption);
            this.Name = "OpcTrustServerCert";
            this.Size = new System.Drawing.Size(350, 100);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxTrustList;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonTrust;
        private System.Windows.Forms.TextBox textBoxServerName;
        private System.Windows.Forms.Label labelServerName;
        private System.Windows.Forms.Label labelCaption;
        private System.Windows.Forms.Label labelEndpoint;
        private System.Windows.Forms.TextBox textBoxEndpoint;
        private System.Windows.Forms.Button buttonDetails;
    }
}
