namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for MemberSelectorV.xaml
    /// </summary>
    public partial class MemberSelectorV : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberSelectorV" /> class.
        /// </summary>
        public MemberSelectorV()
        {
            // Loads MemberSelectorV.xaml; skipping it leaves the control empty, and
            // UC_ChannelSelector names this same control, not a child.
            this.InitializeComponent();
        }
    }
}
