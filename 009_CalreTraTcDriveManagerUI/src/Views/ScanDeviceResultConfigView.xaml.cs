using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ScanDeviceResultConfigView.xaml
    /// </summary>
    public partial class ScanDeviceResultConfigView : UserControl
    {
        /// <summary>
        /// Instantiating a behaviors type here makes the code reference Microsoft.Xaml.Behaviors
        /// directly, so the assembly gets copied with the build.
        /// </summary>
        public ScanDeviceResultConfigView()
        {
            // Runs before InitializeComponent so the behaviors assembly is referenced before the
            // XAML that uses it is loaded.
            dummyCodeInclSystemWindowsInteractivity();
            InitializeComponent();
        }
        private void dummyCodeInclSystemWindowsInteractivity()
        {
            // the Visual Studio build will detect the dependency of Microsoft.Xaml.Behaviors.Wpf and add this assembly
            // to the product but will not copy the required assembly for the build! Without this dummy code the build
            // will throw an error. We need this
            EventTrigger temporaryCodeToPreventBuildError = new EventTrigger();
        }
    }
}
