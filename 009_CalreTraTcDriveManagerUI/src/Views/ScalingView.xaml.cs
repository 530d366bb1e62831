using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;         /*Kopplung zwischen View und ViewModel*/

//Library dependency for TwinCAT XAE 2021.6 EAP added

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ScalingView.xaml
    /// </summary>
    public partial class ScalingView : UserControl
    {
        //Library dependency for TwinCAT XAE 2021.6 EAP added
        void dummyCodeInclSystemWindowsInteractivity()
        {
            // The instance is discarded at once; only the reference to the type matters.
            _ = new EventTrigger();             /*nur für Dummy*/
        }

        public ScalingView()
        {
            // Creating an EventTrigger ties this view to Microsoft.Xaml.Behaviors, the library
            // that couples view and view model.
            dummyCodeInclSystemWindowsInteractivity();

            InitializeComponent();
        }

    }
}
