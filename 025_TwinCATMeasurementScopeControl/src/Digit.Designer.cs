namespace TwinCAT.Measurement.Scope.Control
{
    partial class Digit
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
            this.SuspendLayout();
            // 
            // Digit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Digit";
            this.Size = new System.Drawing.Size(500, 800);
            this.BackColorChanged += new System.EventHandler(this.Digit_BackColorChanged);
            this.Click += new System.EventHandler(this.Digit_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Digit_Paint);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
