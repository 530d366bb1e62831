/*
 * WPF code-behind for a UserControl; its layout and bindings come entirely from the paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für AdjustImportEntriesView.xaml
    /// </summary>
    public partial class AdjustImportEntriesView : UserControl
    {
        public AdjustImportEntriesView()
        {
            InitializeComponent();
        }
    }
}
