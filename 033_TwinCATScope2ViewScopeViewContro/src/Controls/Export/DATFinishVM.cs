/*
 * Sets up the save dialog for DAT export and lists the DAT options on the finish page. The base
 * refresh runs first, and the property tree is then emptied, so only the DAT rows added here are
 * shown.
 */
using System;

using TwinCAT.Measurement.WizardBase;

using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class DATFinishVM : FinishVM
    {
        public DATFinishVM(ExportKonfiguration exportKonfig)
            : base(exportKonfig) { }

        protected override void SetSaveFileDialog()
        {
            #region OpenFileDialog
            sfDialog.AddExtension = true;
            sfDialog.InitialDirectory = FilePath;
            sfDialog.FileName = FileName;
            sfDialog.RestoreDirectory = true;
            sfDialog.DefaultExt = ScopeViewControl.ScopeExportDatExtention;
            // A single filter pair that uses the DAT extension constant, the same constant
            // DefaultExt uses above.
            sfDialog.Filter = String.Format("DAT data file (*{0})| *{0}", ScopeViewControl.ScopeExportDatExtention);
            sfDialog.FilterIndex = 1;
            #endregion
        }

        public override void RefreshCurrentView(ExportKonfiguration exportKonfig)
        {
            base.RefreshCurrentView(exportKonfig);
            // Runs after the base refresh, so anything that call put into PropertyTreeVM is
            // discarded before the DAT rows are added.
            PropertyTreeVM.DataList.Clear();

            // If the configuration holds another format's properties, the cast gives null and the
            // tree stays empty.
            DATProperties datProp = exportKonfig.Format_Properties as DATProperties;

            if (datProp != null)
            {
                AddScrollData("Author: " + datProp.Author);
                // The flag is inverted for display: ImplicitTimeStamp = false shows explicit time
                // channels as true.
                AddScrollData("Timechannels explicit", !datProp.ImplicitTimeStamp);
                AddScrollData("Genereal Timechannel", datProp.GeneralTimeChannel);
                AddScrollData("Offset and Scalefactor", datProp.OffsetAndScaleFactor);
                AddScrollData("Unit", datProp.Unit);
            }
        }
    }
}
