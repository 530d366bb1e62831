/*
 * WPF user control whose code-behind adds no logic beyond loading its markup-defined visual tree
 * in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for CSVPropertySelectorV.xaml
    /// </summary>
    public partial class CSVPropertySelectorV : UserControl
    {

        #region CTORS

        public CSVPropertySelectorV()
        {
            // This must run in the constructor so that XAML content exists before the control is
            // displayed.
            InitializeComponent();
        }

        #endregion CTORS

    }
}
