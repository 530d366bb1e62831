namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DataV.xaml
    /// </summary>
    public partial class DataV : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataV"/> class.
        /// </summary>
        public DataV()
        {
            // Loads the XAML-defined content, which is only an empty grid named DataVC.
            this.InitializeComponent();
        }
    }
}
