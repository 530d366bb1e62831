namespace NormeTra.UaBase
{
 	using System;

	/// <summary>
	/// Stores masks for localized text fields.
	/// </summary>
	[Flags]
	internal enum LocalizedTextEncodingBits
	{
		/// <summary>
		/// Whether the locale is encoded.
		/// </summary>
		Locale = 0x01,

		/// <summary>
		/// Whether the text is encoded.
		/// </summary>
		Text = 0x02
	}
}
