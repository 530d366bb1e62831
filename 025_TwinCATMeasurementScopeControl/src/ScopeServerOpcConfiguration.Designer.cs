namespace TwinCAT.Measurement.Scope.Control
{
    partial class ScopeServerOpcConfiguration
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(324, 230);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(350, 100);
            this.panel1.TabIndex = 0;
            // 
            // ScopeServerOpcConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::TwinCAT.Measurement.Scope.Control.Properties.Resources.Splash_TC3_714x374px_ScopeServer;
            this.ClientSize = new System.Drawing.Size(712, 371);
            this.Controls.Add(this.panel1);
            this.MaximumSize = new System.Drawing.Size(728, 410);
            this.MinimumSize = new System.Drawing.Size(728, 410);
            this.Name = "ScopeServerOpcConfiguration";
            this.Text = "Scope Server - Opc Ua Configuration";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
    }
}
