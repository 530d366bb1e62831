namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for FormatSelectorV.xaml
    /// </summary>
    public partial class FormatSelectorV : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormatSelectorV" /> class.
        /// </summary>
        public FormatSelectorV()
        {
            // Loads the markup in FormatSelectorV.xaml; without this call the control shows no
            // content and UC_FormatSelector stays unset.
            this.InitializeComponent();
        }
    }
}
