using System.Windows.Controls;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// The rows of the record filter; its data context is the FilterDesignerVM of the history view.
    /// </summary>
    public partial class FilterDesignerUC : UserControl
    {
        public FilterDesignerUC()
        {
            InitializeComponent();
        }

        public void RefreshColors(TargetBrowserColors colors)
        {
            (DataContext as FilterDesignerVM)?.SetColors(colors);
        }
    }
}
