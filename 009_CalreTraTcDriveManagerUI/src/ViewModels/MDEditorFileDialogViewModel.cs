/*
 * A view model row whose value is a file path chosen through an open-file dialog rather than typed
 * text. The constructor hides the text box, sets up one dialog with the given default extension
 * and filter, and binds the file dialog command to show it. Choosing a file stores its path,
 * cancelling clears it, and each change rebuilds the description suffix.
 */
using System;
using Privalix.TcDriveUICommon;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MDEditorFileDialogViewModel : MDEditorViewModel
    {
        private OpenFileDialog dlg;
        private string fileName = "";

        public MDEditorFileDialogViewModel(string name, string description, string DlgDefaultExt, string DlgFilter)
            : base(name, description, "", "", (Brush)null, DriveUnitGroup.Normal)
        {
            TextBoxVisibility = Visibility.Collapsed;

            dlg = new OpenFileDialog();
            dlg.DefaultExt = DlgDefaultExt;
            dlg.Filter = DlgFilter;

            FileDialogCommand = new RelayCommand(
                (p) =>
                {
                    showFileDialog();
                });
        }

        public override Visibility FileDialogVisibility => Visibility.Visible;

        public override int DescriptionColumnSpan => 3;

        private void showFileDialog()
        {
            // ShowDialog returns a nullable bool, so only true counts as a choice; false or null
            // clears the stored path.
            if (dlg.ShowDialog() == true)
            {
                FileName = dlg.FileName;
            }
            else
            {
                FileName = String.Empty;
            }
        }

        public override string FileName
        {
            get { return fileName; }
            set {
                // The suffix is rebuilt only when SetProperty reports a real change, so picking
                // the same file again changes nothing.
                if (SetProperty(ref fileName, value))
                {
                    if (String.IsNullOrEmpty(fileName))
                    {
                        DescriptionOverhead = null;
                    }
                    else
                    {
                        // For example, choosing C:\data\drive.xml gives the suffix " ( drive )".
                        DescriptionOverhead = " ( " + System.IO.Path.GetFileNameWithoutExtension(FileName) + " )";
                    }
                }
            }
        }
    }
}
