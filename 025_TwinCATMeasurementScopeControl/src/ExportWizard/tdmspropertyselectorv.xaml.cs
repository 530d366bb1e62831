namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for TDMSPropertySelectorV.xaml
    /// </summary>
    public partial class TDMSPropertySelectorV : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TDMSPropertySelectorV" /> class.
        /// </summary>
        public TDMSPropertySelectorV()
        {
            // Loads TDMSPropertySelectorV.xaml; it must run in the constructor before the view is
            // shown, or the view renders empty.
            this.InitializeComponent();
        }
    }
}
