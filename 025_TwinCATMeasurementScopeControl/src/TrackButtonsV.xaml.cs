namespace TwinCAT.Measurement.Scope.Control
{
    using System.Windows.Controls;

    /// <summary>
    /// User Control for track buttons , left part of the measurement window 
    /// </summary>
    public partial class TrackButtonsV : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrackButtonsV"/> class.
        /// </summary>
        public TrackButtonsV()
        {
            // Creates the named SplitPanel, toggle button, rectangle and brush from the XAML.
            InitializeComponent();
        }
    }
}
