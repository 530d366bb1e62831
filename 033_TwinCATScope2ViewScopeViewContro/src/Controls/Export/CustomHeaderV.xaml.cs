/*
 * WPF user control whose code-behind only loads its XAML-declared content when it is constructed.
 */
using System.Windows.Controls;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for CustomHeaderV.xaml
    /// </summary>
    public partial class CustomHeaderV : UserControl
    {
        #region CTORS
        public CustomHeaderV()
        {
            // Builds the element tree from the compiled XAML; skipping it leaves an empty control.
            this.InitializeComponent();
        }
        #endregion CTORS
    }
}
