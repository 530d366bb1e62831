namespace TwinCAT.Measurement.Scope.Control
{
    partial class SizedLabel
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SizedLabel
            // 
            this.TextChanged += new System.EventHandler(this.SizedLabel_TextChanged);
            this.VisibleChanged += new System.EventHandler(this.SizedLabel_SizeChanged);
            this.Resize += new System.EventHandler(this.SizedLabel_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
