namespace CalreTra.TcDriveManagerUI.Helper
{
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// The expander control toggles the IsExpanded property of the bound node.
    /// </summary>
    public class TreeGridRowExpander : Control
    {
        /// <summary>
        /// Initializes statically the <see cref="TreeGridRowExpander" /> class.
        /// </summary>
        static TreeGridRowExpander()
        {
            // Overriding the default style key makes the control look up its template from a theme
            // style keyed by this type rather than Control's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeGridRowExpander), new FrameworkPropertyMetadata(typeof(TreeGridRowExpander)));
        }
    }
}
