/*
 * A WPF user control that lets the user pick a target folder through a folder browser dialog. It
 * writes the chosen path into its DBCSVFinishVM data context.
 */
namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    #region Usings

    using System.Windows;
    using System.Windows.Controls;

    #endregion

    public partial class DBCSVFinishV : UserControl
    {
        #region Constructor

        public DBCSVFinishV()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Eventhandling

        /// <summary>
        /// Runs when the button wired to this handler in the XAML is clicked.
        /// </summary>
        private void WizardButton_Click(object sender, RoutedEventArgs e)
        {
            // The pattern match leaves the handler doing nothing when the data context is null or
            // of another type.
            if (this.DataContext is TwinCAT.Measurement.Scope.API.Export.DBCSVFinishVM viewModel)
            {
                // The folder browser dialog also lets the user create a new folder.
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.ShowNewFolderButton = true;
                // Folder is set only on OK, so cancelling keeps the previous path.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    viewModel.Folder = dialog.SelectedPath;
            }
        }

        #endregion
    }
}
