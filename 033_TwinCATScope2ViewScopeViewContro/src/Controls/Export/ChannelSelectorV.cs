/*
 * WPF user control code-behind whose only logic builds its XAML layout.
 */
using System.Windows.Controls;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public partial class ChannelSelectorV : UserControl
    {
        public ChannelSelectorV()
        {
            // Without this call, the control's XAML content is never created.
            InitializeComponent();
        }
    }
}
