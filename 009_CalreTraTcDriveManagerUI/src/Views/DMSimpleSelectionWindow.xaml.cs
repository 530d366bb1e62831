/*
 * Dialog window that loads its XAML layout and sets a positive result from its one click handler.
 */
using System.Windows;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DMSimpleSelectionWindow.xaml
    /// </summary>
    public partial class DMSimpleSelectionWindow : Window
    {
		
		public DMSimpleSelectionWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog, and ShowDialog then returns true.
            this.DialogResult = true;
        }
    }
}
