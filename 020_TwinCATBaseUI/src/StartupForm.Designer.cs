namespace TwinCAT.BaseUI
{
    partial class StartupForm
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
            this.components = new System.ComponentModel.Container();
            this.productControl1 = new TwinCAT.BaseUI.ProductControl();
            this.closeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // productControl1
            // 
            this.productControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.productControl1.CopyrightText = null;
            this.productControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.productControl1.Image = null;
            this.productControl1.InfoRectangle = new System.Drawing.Rectangle(383, 253, 246, 174);
            this.productControl1.LinkAddress = "www.vendor.example";
            this.productControl1.LinkText = "Example Vendor Ltd.";
            this.productControl1.Location = new System.Drawing.Point(0, 0);
            this.productControl1.Margin = new System.Windows.Forms.Padding(5, 5, 3, 3);
            this.productControl1.Name = "productControl1";
            this.productControl1.ProductVersionText = null;
            this.productControl1.ShowCopyright = true;
            this.productControl1.ShowLink = true;
            this.productControl1.ShowProductName = true;
            this.productControl1.ShowProductVersion = false;
            this.productControl1.ShowSerialKey = false;
            this.productControl1.ShowTimeLimit = false;
            this.productControl1.ShowVersion = true;
            this.productControl1.Size = new System.Drawing.Size(624, 442);
            this.productControl1.TabIndex = 0;
            this.productControl1.TimeLimitText = null;
            this.productControl1.VersionText = null;
            // 
            // closeTimer
            // 
            this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
            // 
            // StartupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(624, 442);
            this.ControlBox = false;
            this.Controls.Add(this.productControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "StartupForm";
            this.Enabled = true;
            this.ResumeLayout(false);

        }

        #endregion

        private ProductControl productControl1;
        private System.Windows.Forms.Timer closeTimer;
    }
}
