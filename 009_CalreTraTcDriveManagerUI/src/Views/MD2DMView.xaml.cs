using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for MD2DMView.xaml
    /// </summary>
    public partial class MD2DMView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this view adds no event handling of its own.
        /// </summary>
        public MD2DMView()
        {
            InitializeComponent();
        }
    }
}
