using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Defines an interface which must be supported by the Translation Manager passed to the Endpoint at initialization.
	/// </summary>
	public interface ITranslationManager
	{
		/// <summary>
		/// Returns a translated text that matches one of the supplied locales.
		/// </summary>
		/// <param name="preferredLocales">A priority ordered list of preferred locales.</param>
		/// <param name="key">A key used to select the translation.</param>
		/// <param name="text">The text to format.</param>
		/// <param name="args">Arguments used to format the text (null if no args are provided).</param>
		/// <returns>The translated text.</returns>
		LocalizedText Translate(IList<string> preferredLocales, string key, string text, params object[] args);
		
		/// <summary>
		/// Returns a translated text that matches one of the supplied locales.
		/// </summary>
		/// <param name="preferredLocales">A priority ordered list of preferred locales.</param>
		/// <param name="text">The text to translate.</param>
		/// <returns>The translated text.</returns>
		LocalizedText Translate(IList<string> preferredLocales, LocalizedText text);

		/// <summary>
		/// Returns a translated status code message.
		/// </summary>
		/// <param name="preferredLocales">A priority ordered list of preferred locales.</param>
		/// <param name="result">The result code to translate.</param>
		StatusCode Translate(IList<string> preferredLocales, StatusCode result);
	}
}
