namespace TwinCAT.Measurement.FilterDesigner
{
    partial class FilterDesignerEditorControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.sandDockManager = new TD.SandDock.SandDockManager();
            this.SuspendLayout();
            // 
            // sandDockManager
            // 
            this.sandDockManager.DockSystemContainer = this;
            this.sandDockManager.EnableEmptyEnvironment = true;
            this.sandDockManager.OwnerForm = null;
            this.sandDockManager.SerializeTabbedDocuments = true;
            // 
            // FilterDesignerEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FilterDesignerEditorControl";
            this.ResumeLayout(false);
        }

        private TD.SandDock.SandDockManager sandDockManager;
    }
}
