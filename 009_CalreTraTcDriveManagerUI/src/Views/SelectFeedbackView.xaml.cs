/*
 * WPF user control whose code-behind only loads its markup-defined layout in the constructor, with
 * no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for SelectFeedbackView.xaml
    /// </summary>
    public partial class SelectFeedbackView : UserControl
    {
        public SelectFeedbackView()
        {
            InitializeComponent();
        }
    }
}
