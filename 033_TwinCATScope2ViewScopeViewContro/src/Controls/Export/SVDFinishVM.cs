/*
 * Finish page for the scope data file export. It fills the save dialog with the scope data file
 * extension and filter, and clears the settings tree that the base refresh builds, so only the
 * file name, channels and time range remain.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using Microsoft.Win32;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class SVDFinishVM : FinishVM
    {
        public SVDFinishVM(ExportKonfiguration exportKonfig)
            : base(exportKonfig)
        { }

        protected override void SetSaveFileDialog()
        {
            this.sfDialog.AddExtension = true;
            this.sfDialog.InitialDirectory = this.FilePath;
            this.sfDialog.FileName = this.FileName;
            this.sfDialog.RestoreDirectory = true;
            this.sfDialog.DefaultExt = ScopeViewControl.ScopeDataFileExtension;
            this.sfDialog.Filter = string.Format("Scope data file (*{0})| *{0}",ScopeViewControl.ScopeDataFileExtension);
            this.sfDialog.FilterIndex = 1;
        }

        public override void RefreshCurrentView(ExportKonfiguration exportKonfig)
        {
            base.RefreshCurrentView(exportKonfig);
            // Runs after the base call, so the "Scale values" row just added is removed.
            PropertyTreeVM.DataList.Clear();
        }
    }
}
