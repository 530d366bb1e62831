using System.Windows.Controls;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for FinishV.xaml
    /// </summary>
    public partial class FinishV : UserControl
    {
        public FinishV()
        {
            // InitializeComponent loads the markup named UC_BINFinish; without it the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
