/*
 * Turns a boolean into Visibility.Visible when true and Visibility.Hidden when false, so a hidden
 * element still keeps its layout space; conversion back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace TwinCAT.TargetBrowser.Control
{
	internal class CanExpandConverter
		: IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object o, Type type, object parameter, CultureInfo culture)
		{
			// The unboxing cast needs a boxed bool; a null or any other type throws here.
			if ((bool)o)
				return Visibility.Visible;
			else
				return Visibility.Hidden;
		}

		public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
