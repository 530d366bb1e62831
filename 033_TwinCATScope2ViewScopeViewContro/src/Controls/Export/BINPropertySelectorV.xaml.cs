/*
 * WPF user control whose code-behind only builds the layout declared in its XAML when it is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for BINPropertySelectorV.xaml
    /// </summary>
    public partial class BINPropertySelectorV : UserControl
    {

        #region CTORS

        public BINPropertySelectorV()
        {
            // The XAML-generated InitializeComponent creates the named elements; without it the
            // control renders empty.
            InitializeComponent();
        }

        #endregion CTORS

    }
}
