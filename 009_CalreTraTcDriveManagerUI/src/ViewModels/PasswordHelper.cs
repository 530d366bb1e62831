using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Asks for the drive's password where a parameter or a command is password protected.
    /// </summary>
    internal static class PasswordHelper
    {
        /// <summary>
        /// True when the item is not protected, or when the password that the user gives is written
        /// to the drive; false when the dialog is cancelled or the drive refuses the password.
        /// </summary>
        internal static async Task<bool> CheckAndGivePasswordIfRequierd(TwinCATLogic tcLogic, List<ParaData> parameters, ParaData para,
            int? channelNr, string itemName, string message, string pageName)
        {
            PasswordProtectedStateAndLevel state = await tcLogic.CheckPasswordProtectedAndLevel(parameters, para, channelNr);
            if (state == null || !state.IsPasswordProtected)
                return true;
            string password = ShowPasswordDialog(string.Format("{0}: {1}", pageName, itemName), message);
            return !string.IsNullOrEmpty(password) && await tcLogic.WritePassword(parameters, password, channelNr);
        }

        /// <summary>
        /// The password typed in a dialog with the title and the text, or null when it is cancelled.
        /// </summary>
        internal static string ShowPasswordDialog(string title, string text)
        {
            var window = new DMSimpleSelectionWindow { Title = title, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            window.Owner = Application.Current?.MainWindow;
            window.lblDescription.Text = text;
            window.cmbSeletions.Visibility = Visibility.Collapsed;
            window.passwordBox.Visibility = Visibility.Visible;
            window.passwordBox.Focus();
            return window.ShowDialog() == true ? window.passwordBox.Password : null;
        }
    }
}
