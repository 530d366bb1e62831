/*
 * Code-behind for a user control that hands the password typed into its password box to the view
 * model's access check when Return is released there.
 */
using CalreTra.TcDriveManagerUI.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ElectronicNameplateView.xaml
    /// </summary>
    public partial class ElectronicNameplateView : System.Windows.Controls.UserControl
    {
        public ElectronicNameplateView()
        {
            InitializeComponent();
        }

        private void PasswordKeyUp(object sender, KeyEventArgs e)
        {
            // Acts only for Return from passwordBox itself with an ElectronicNameplateViewModel as
            // DataContext; any other key or context is ignored.
            if (e.Key == Key.Return
             && sender == passwordBox 
             && DataContext is ElectronicNameplateViewModel viewModel)
                viewModel.VerifyAccess(passwordBox.Password);
        }

    }
}
