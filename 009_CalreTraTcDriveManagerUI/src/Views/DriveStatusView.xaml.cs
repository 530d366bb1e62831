using CalreTra.TcDriveManagerUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views {
    /// <summary>
    /// Provides drive specific status information.
    /// </summary>
    public partial class DriveStatusView : UserControl {

        /// <summary>
        /// Shows a drive's status with toggle-opened popups; each popup's IsOpen is bound to its
        /// toggle's IsChecked.
        /// </summary>
        public DriveStatusView()
        {
            dummyCodeInclSystemWindowsInteractivity();
            InitializeComponent();
        }

        /// <summary>
        /// This dummy method exists to ensure that the reference Microsoft.Xaml.Behaviors
        /// gets added to the assembly even though it is not directly being used.
        /// </summary>
        private void dummyCodeInclSystemWindowsInteractivity()
        {
            // Only constructing the object makes the compiler keep the Microsoft.Xaml.Behaviors
            // reference; the instance is discarded.
            new Microsoft.Xaml.Behaviors.EventTrigger();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through the toggle, since the popup's IsOpen follows IsChecked; any
            // other sender leaves every popup as it is.
            if (sender == ecPhasePopup)
            {
                this.ecPhaseToggle.IsChecked = false;
            }
        }
    }
}
