/*
 * Creates a TemplateWindowVM as this window's data context and saves it when the window closes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    /// <summary>
    /// Interaction logic for TemplateWindow.xaml
    /// </summary>
    public partial class TemplateWindow : Window
    {
        public TemplateWindow()
        {
            InitializeComponent();
            // Window_Closing casts DataContext back to TemplateWindowVM, so replacing it with
            // another type would make that cast null.
            this.DataContext = new TemplateWindowVM();
        }

        /// <summary>
        /// Saves on every close and never sets e.Cancel.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            (this.DataContext as TemplateWindowVM).Save();
        }
    }
}
