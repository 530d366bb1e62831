namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for SVDXPropertySelectorV.xaml
    /// </summary>
    public partial class SVDXPropertySelectorV : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SVDXPropertySelectorV" /> class.
        /// </summary>
        public SVDXPropertySelectorV()
        {
            // Loads SVDXPropertySelectorV.xaml; it must run in the constructor before the view is
            // shown, or the view renders empty.
            this.InitializeComponent();
        }
    }
}
