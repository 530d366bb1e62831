namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MultiLayer.xaml
    /// </summary>
    public partial class MultiLayer : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLayer"/> class.
        /// </summary>
        public MultiLayer()
        {
            // Loads the XAML-defined content, which is only an empty grid.
            this.InitializeComponent();
        }
    }
}
