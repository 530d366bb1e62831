/*
 * Turns a tree level into a left margin of 19 device-independent units per level, so level 3 gives
 * Thickness(57, 0, 0, 0); conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TwinCAT.TargetBrowser.Control
{
	internal class LevelToIndentConverter : IValueConverter
	{
		private const double IndentSize = 19.0;


		#region IValueConverter Members

		public object Convert(object o, Type type, object parameter, CultureInfo culture)
		{
			// The value must be a boxed int; other types make the cast throw.
			return new Thickness((int)o * LevelToIndentConverter.IndentSize, 0.0, 0.0, 0.0);
		}

		public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
