/*
 * Builds a UserControl from XAML; its click handler clears PopupToggle's checked state.
 */
using System.Windows.Controls;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für PrivalixBannerView.xaml
    /// </summary>
    public partial class PrivalixBannerView : UserControl
    {
        public PrivalixBannerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forces the toggle back to unchecked whenever the handler runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.PopupToggle.IsChecked = false;
        }
    }
}
