/*
 * Code-behind for a toggle editor that builds an EventTrigger before InitializeComponent, so
 * Microsoft.Xaml.Behaviors is loaded before its markup is parsed.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DMToggleEditorView.xaml
    /// </summary>
    public partial class DMToggleEditorView : UserControl
    {
        public DMToggleEditorView()
        {
            dummyCodeInclSystemWindowsInteractivity();
            InitializeComponent();
        }

        private void dummyCodeInclSystemWindowsInteractivity()
        {
            new Microsoft.Xaml.Behaviors.EventTrigger();
        }
    }
}
