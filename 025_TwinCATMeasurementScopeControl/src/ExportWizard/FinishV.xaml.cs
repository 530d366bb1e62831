/*
 * Final wizard step view that lets the user pick the export target through a dialog and writes the
 * choice back into its FinishVM. One save-file dialog and one folder dialog are created with the
 * control and reused on every click. Which one opens depends on the view model's
 * IsDirectoryFormat. A confirmed choice sets IgnoreWarning, which ExportWizardWindow reads to skip
 * its own overwrite question.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;


namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaktionslogik für FinishV.xaml
    /// </summary>
    public partial class FinishV : System.Windows.Controls.UserControl
    {
        Microsoft.Win32.SaveFileDialog sfDialog;
        FolderBrowserDialog folderDialog;
        public FinishV()
        {
            InitializeComponent();

            sfDialog = new Microsoft.Win32.SaveFileDialog();
            folderDialog = new FolderBrowserDialog();
        }

        /// <summary>
        /// Sets the savefile dialog based on the wizard set startup path and extension (filetype)
        /// </summary>
        private void SetSaveFileDialog()
        {
            FinishVM viewModel = DataContext as FinishVM;
            if(viewModel != null)
            {
                sfDialog.AddExtension = true;
                // The stored path is cleaned by RemoveDoubleBackSlash before it becomes the start
                // folder; FilterIndex is one-based, so 1 selects the first entry of
                // SFDialogFilter.
                sfDialog.InitialDirectory = RemoveDoubleBackSlash(viewModel.FilePath);
                sfDialog.FileName = viewModel.FileName;
                sfDialog.RestoreDirectory = true;
                sfDialog.DefaultExt = viewModel.Extension;
                sfDialog.Filter = viewModel.SFDialogFilter;
                sfDialog.FilterIndex = 1;
            }
        }


        /// <summary>
        /// Remove all but one backslashes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string RemoveDoubleBackSlash(string value)
        {
            // Collapses two or more backslashes that follow a non-backslash segment into one.
            // Example: C:\Data\\\Export becomes C:\Data\Export, while the leading \\ of a UNC path
            // such as \\srv\share has nothing before it and is kept. A null value throws and ends
            // in the catch below.
            return Regex.Replace(value, @"([^\\]+)(\\(\\+))", "$1\\");
        }

        /// <summary>
        /// Help method for opening the SaveFileDialog or the FolderDialog if directorytype is set
        /// </summary>
        private void WizardButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FinishVM viewModel = DataContext as FinishVM;
                if(viewModel != null)
                {
                    if(viewModel.IsDirectoryFormat)
                    {
                        folderDialog.SelectedPath = RemoveDoubleBackSlash(viewModel.FilePath);
                        if(folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The chosen folder is split into parent and last segment. Example:
                            // C:\Data\Out gives FilePath C:\Data, with no trailing separator, and
                            // FileName Out.
                            viewModel.FilePath = Path.GetDirectoryName(folderDialog.SelectedPath);
                            viewModel.FileName = Path.GetFileName(folderDialog.SelectedPath);
                            viewModel.IgnoreWarning = true; // Escape the warning for overwriting files since it is a directory
                        }
                    }
                    else
                    {
                        // Setup basic savefile settings, if correct initialdirectory is wished
                        SetSaveFileDialog();
                        if (sfDialog.ShowDialog() == true)
                        {
                            viewModel.FileName = sfDialog.SafeFileName;
                            // Cuts the bare file name off the full path, keeping the trailing
                            // separator. Example: C:\Data\run.csv gives FileName run.csv and
                            // FilePath C:\Data\.
                            viewModel.FilePath = sfDialog.FileName.Remove(sfDialog.FileName.Length - sfDialog.SafeFileName.Length);
                            viewModel.IgnoreWarning = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Write Error to log
                FinishVM viewModel = DataContext as FinishVM;
                if (viewModel != null)
                {
                    if(sfDialog != null)
                        viewModel.WriteError(new Exception("Error opening filedialog with path '" + sfDialog.InitialDirectory + "': " + ex.Message, ex));
                    else
                        viewModel.WriteError(new Exception("Error opening filedialog: " + ex.Message, ex));
                }
                // Shown for any failure in the handler, after the error has been logged through
                // the view model when one is present.
                System.Windows.MessageBox.Show("Error opening the filedialog. Please make sure you entered a correct startuppath and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
