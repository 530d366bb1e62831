using System;
using System.Globalization;
using System.Collections.ObjectModel;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// Converter for transforming the attributes of a TargetBrowser IProperty instance into a string liked by the TextBlock's ToolTip.
	/// </summary>
	public class AttributesToolTipConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The Convert() method implementation of the IValueConverter interface.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var props = value as ReadOnlyCollection<IProperty>;
            // Anything other than a ReadOnlyCollection of IProperty yields null, so no tooltip is
            // shown.
            if (props == null)
                return props;
            return ToolTipFormat(Utilities.ItemTextBlock.BuildAttributesString(props));
        }

        /// <summary>
        /// The ConvertBack() method implementation of the IValueConverter interface.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private string ToolTipFormat(string atrbsString)
        {
            // Breaks the joined attribute string into one attribute per line, e.g. "{ a : 1 }, { b
            // }" becomes two lines.
            return atrbsString.Replace("}, ", "},\r\n");
        }
    }
}
