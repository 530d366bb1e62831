namespace TwinCAT.Measurement.Scope.Control
{
    partial class VideoPlayer_WFH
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.videoPlayer_Host = new System.Windows.Forms.Integration.ElementHost();
            this.videoPlayer = new TwinCAT.Measurement.Scope.Control.VideoPlayer();
            this.SuspendLayout();
            // 
            // videoPlayer_Host
            // 
            this.videoPlayer_Host.Dock = System.Windows.Forms.DockStyle.Fill;
            this.videoPlayer_Host.Location = new System.Drawing.Point(0, 0);
            this.videoPlayer_Host.Name = "videoPlayer_Host";
            this.videoPlayer_Host.Size = new System.Drawing.Size(150, 150);
            this.videoPlayer_Host.TabIndex = 0;
            this.videoPlayer_Host.Text = "elementHost1";
            this.videoPlayer_Host.Child = this.videoPlayer;
            // 
            // VideoPlayer_WFH
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.videoPlayer_Host);
            this.Name = "VideoPlayer_WFH";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Integration.ElementHost videoPlayer_Host;
        private VideoPlayer videoPlayer;
    }
}
