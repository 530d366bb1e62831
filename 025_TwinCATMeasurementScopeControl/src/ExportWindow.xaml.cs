namespace TwinCAT.Measurement.Scope.Control
{
    #region Usings 

    using System.Windows;
    using System.Windows.Interop;

    #endregion

    /****************************************************************************/
    /// <summary>
    /// Interaction logic for ExportWindow.xaml
    /// </summary>
    public partial class ExportWindow : Window
    {
        #region Conctructor

        /// <summary>
        /// Creates an instance of ExportWindow
        /// </summary>
        public ExportWindow()
        {
            // Loads the XAML and creates the WizardV view. WizardV can be reached only after this
            // call.
            InitializeComponent();
        }
        #endregion /*Conctructor*/
    }
}
