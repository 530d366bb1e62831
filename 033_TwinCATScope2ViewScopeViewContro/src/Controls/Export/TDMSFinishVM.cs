/*
 * Finish page for the TDMS export. It prepares the save dialog for TDMS files and, after the base
 * refresh, appends TDMS settings to the summary tree when the configuration carries
 * TDMSProperties.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using Microsoft.Win32;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class TDMSFinishVM : FinishVM
    {
        public TDMSFinishVM(ExportKonfiguration exportKonfig)
            : base(exportKonfig)
        {}

        protected override void SetSaveFileDialog()
        {
            this.sfDialog.AddExtension = true;
            this.sfDialog.InitialDirectory = this.FilePath;
            this.sfDialog.FileName = this.FileName;
            this.sfDialog.RestoreDirectory = true;
            this.sfDialog.DefaultExt = ".tdms";
            // Set filter for file extension and default file extension
            this.sfDialog.Filter = string.Format("TDMS data file (*{0})| *{0}",ScopeViewControl.socpeExportTdmsExtention);
            this.sfDialog.FilterIndex = 1;
        }

        public override void RefreshCurrentView(ExportKonfiguration exportKonfig)
        {
            base.RefreshCurrentView(exportKonfig);
            // Any other property type leaves only the base rows, ending with "Scale values".
            TDMSProperties properties = exportKonfig.Format_Properties as TDMSProperties;
            if (properties != null)
            {
                // Author and title rows are added only when non-empty; the four rows after them
                // are always added for TDMS properties.
                if (!string.IsNullOrEmpty(properties.Author))
                    AddScrollData("Author", properties.Author);
                if (!string.IsNullOrEmpty(properties.Title))
                    AddScrollData("Title", properties.Title);
                // GroupBy shows as its ToString text; the flags below appear as "True" or "False".
                AddScrollData("Group by", properties.GroupBy.ToString());
                AddScrollData("All timelines", properties.AllTimeLines);
                AddScrollData("Include Min/Max", properties.IncludeMinMax);
                AddScrollData("Export time", properties.IncludeActualTime);
            }
        }
    }
}
