using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Interaction logic for StyleV.xaml
    /// </summary>
    public partial class StyleV : UserControl
    {
        /// <summary>
        /// Layout and bindings come entirely from the XAML.
        /// </summary>
        public StyleV()
        {
            InitializeComponent();
        }
    }
}
