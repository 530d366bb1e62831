/*
 * Keeps strings on one line by replacing each line feed and carriage return with the two-character
 * text \n or \r. Non-string values pass through unchanged, and converting back returns the value
 * as is, so the escapes are never undone.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TwinCAT.TargetBrowser.Control
{
	internal class ValidStringConverter : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string str = value as string;
			if (str == null)
				return value;

			return RemoveIllegalCharacters(str);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		#endregion


		#region Helper methods

		private string RemoveIllegalCharacters(string value)
		{
			if (value == null)
				return "";

			// Replacements run in sequence: a, CR, LF, b becomes the six characters a\r\nb.
			return value.Replace("\n", @"\n").Replace("\r", @"\r");
		}

		#endregion
	}
}
