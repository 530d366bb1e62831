/*
 * Code-behind for a wizard-page user control that gives its filter text box a placeholder: a gray
 * italic prompt shows while the box is empty and unfocused, and it is cleared when the box gets
 * focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// Interaction logic for TerminalValuePresentationSelectorV.xaml
    /// </summary>
    public partial class TerminalValuePresentationSelectorV : UserControl
    {
        public TerminalValuePresentationSelectorV()
        {
            InitializeComponent();
        }

        private void tbFilter_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only the exact prompt string is cleared, so text the user typed stays when the box
            // is focused again.
            if (textBox.Text.Equals("Enter Filter..."))
            {
                textBox.Text = "";
                textBox.Foreground = Brushes.Black;
                textBox.FontStyle = FontStyles.Normal;
            }
        }

        private void tbFilter_LostFocus(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text does not count as empty here, so it stays and the prompt does
            // not come back.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = "Enter Filter...";
                textBox.Foreground = Brushes.Gray;
                textBox.FontStyle = FontStyles.Italic;
            }
        }
    }
}
