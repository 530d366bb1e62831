using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TwinCAT.TargetBrowser.Utilities
{
    /// <summary>
    /// Various utility functions.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Creates a DataTemplate for displaying TwinCAT.TargetBrowser.Definition.IProperty collections as a 
        /// TwinCAT.TargetBrowser.Utilities.ItemTextBlock.
        /// </summary>
        /// <param name="bindingProperty">Name of the property (or field) to be used by the binding.</param>
        /// <returns>The new DataTemplate instance.</returns>
        public static DataTemplate CreateAttributesDataTemplate(string bindingProperty)
        {
            // create the factory for type ItemTextBlock
            var txtBlock = new FrameworkElementFactory(typeof(ItemTextBlock));

            // create the binding
            var bind = new Binding(bindingProperty);
            // The Tag receives the raw collection so ItemTextBlock can build its own text from it.
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // binding for the tag
            var tagBind = new Binding(bindingProperty);
            // The tooltip binds to the same property but goes through the converter to get
            // multi-line text.
            tagBind.Converter = new Utilities.AttributesToolTipConverter();
            tagBind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // now set the properties
            txtBlock.SetValue(FrameworkElement.ToolTipProperty, tagBind);
            txtBlock.SetValue(FrameworkElement.TagProperty, bind);
            txtBlock.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            DataTemplate ret = new DataTemplate(typeof(ItemTextBlock));
            ret.VisualTree = txtBlock;
            // return the data template
            return ret;
        }

        public static GridViewColumn CreateColumn(string header, string property, string format = null, int width = 0)
        {
            var gw = new GridViewColumn();
            gw.Header = new GridViewColumnHeader();
            var gwHeader = gw.Header as GridViewColumnHeader;
            if (gwHeader != null)
                gwHeader.Content = header;
            gw.DisplayMemberBinding = new Binding(property);
            // A null format leaves the value unformatted.
            gw.DisplayMemberBinding.StringFormat = format;
            // Width 0 or less keeps the column's automatic width.
            if (width > 0)
                gw.Width = width;
            return gw;
        }

        public static GridViewColumn CreateColumn(string header, DataTemplate template)
        {
            var gw = new GridViewColumn() { Header = new GridViewColumnHeader() };
            var gwHeader = gw.Header as GridViewColumnHeader;
            if (gwHeader != null)
                gwHeader.Content = header;
            gw.CellTemplate = template;
            return gw;
        }
    }
}
