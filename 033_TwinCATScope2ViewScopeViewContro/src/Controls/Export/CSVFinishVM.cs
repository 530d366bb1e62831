/*
 * Sets up the save dialog for CSV export and adds the chosen CSV options as readable rows on the
 * finish page. The separator and decimal mark are turned into words before they are listed, and
 * the base refresh runs first.
 */
using System;

using TwinCAT.Measurement.WizardBase;

using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class CSVFinishVM : FinishVM
    {
        public CSVFinishVM(ExportKonfiguration exportKonfig) : base(exportKonfig) { }

        protected override void SetSaveFileDialog()
        {
            #region OpenFileDialog
            sfDialog.AddExtension = true;
            sfDialog.InitialDirectory = FilePath;
            sfDialog.FileName = FileName;
            sfDialog.RestoreDirectory = true;
            sfDialog.DefaultExt = ".csv";
            // Two filter pairs are joined by "|": scope data first, plain text second. FilterIndex
            // 1 preselects the scope data pair.
            sfDialog.Filter = String.Format("Scope data file (*{0})| *{0}", ScopeViewControl.ScopeExportCSVExtension)
                + String.Format("|Text file (*{0})| *{0}", ScopeViewControl.ScopeExportTXTExtension);
            sfDialog.FilterIndex = 1;
            #endregion
        }

        public override void RefreshCurrentView(ExportKonfiguration exportKonfig)
        {
            base.RefreshCurrentView(exportKonfig);
            CSVProperties csv = exportKonfig.Format_Properties as CSVProperties;

            if (csv != null)
            {
                // Separator enum values up to and including Blank are shown by their enum name.
                // Any later value is shown as the character it stands for, through SeperatorChar.
                if (csv.Seperator <= CSVSeperator.Blank)
                    AddScrollData("Seperator: " + csv.Seperator.ToString());
                else
                    AddScrollData("Seperator: " + csv.SeperatorChar.ToString());

                // The two usual marks are named, so "." gives "Decimal Mark: Point". Any other
                // string is shown as it is.
                if (csv.DecimalMark == ".")
                    AddScrollData("Decimal Mark: Point");
                else if (csv.DecimalMark == ",")
                    AddScrollData("Decimal Mark: Comma");
                else
                    AddScrollData("Decimal Mark: " + csv.DecimalMark);

                // The flag is inverted for display, so ExcludeDoubleTimestamp = false shows "All
                // timelines" as true.
                AddScrollData("All timelines", !csv.ExcludeDoubleTimestamp);
                AddScrollData("Include EOF-Tag", csv.ContainEOF);
                AddScrollData("Sort channels", csv.SortChannels);
                AddScrollData(csv.HeaderKonfiguration);
            }
        }
    }
}
