/*
 * Declares a WPF control with no members of its own, whose default style is looked up by its own
 * type.
 */
namespace TwinCAT.TargetBrowser.Control
{
    using System.Windows;
    using System.Windows.Controls;

    public class RowExpander : System.Windows.Controls.Control
    {
        static RowExpander()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
        }
    }
}
