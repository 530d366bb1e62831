/*
 * Sets up the save dialog for binary export and fills the finish page with the binary export
 * options. Both steps are overrides of FinishVM hooks; the base refresh runs first so that the
 * binary rows follow whatever the base adds.
 */
using System;

using TwinCAT.Measurement.WizardBase;

using TwinCAT.Scope2.Communications;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class BINFinishVM : FinishVM
    {
        public BINFinishVM(ExportKonfiguration exportKonfig) : base(exportKonfig) { }

        protected override void SetSaveFileDialog()
        {
            #region OpenFileDialog
            sfDialog.AddExtension = true;
            sfDialog.InitialDirectory = FilePath;
            sfDialog.FileName = FileName;
            sfDialog.RestoreDirectory = true;
            sfDialog.DefaultExt = ScopeViewControl.ScopeExportBinaryExtention;
            // A dialog filter is "label|pattern" pairs; here there is one pair, with the extension
            // inserted into both the label and the pattern. FilterIndex 1 below is the first pair,
            // because the index is 1-based.
            sfDialog.Filter = String.Format("Binary data file (*{0})| *{0}", ScopeViewControl.ScopeExportBinaryExtention);
            sfDialog.FilterIndex = 1;
            #endregion
        }

        public override void RefreshCurrentView(ExportKonfiguration exportKonfig)
        {
            base.RefreshCurrentView(exportKonfig);
            // The as-cast gives null when the configuration holds another format's properties, and
            // then only the base rows are shown.
            BINProperties binInf = exportKonfig.Format_Properties as BINProperties;

            if (binInf != null)
            {
                AddScrollData("Seperate header", binInf.ExcludeHeader);
                AddScrollData("Timelines", binInf.ExcludeTimeLines);
                AddScrollData(binInf.Header);
            }
        }
    }
}
