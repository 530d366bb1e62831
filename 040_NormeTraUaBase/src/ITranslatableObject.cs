using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Defines an interface that allows the texts inside an object to be translated.
	/// </summary>
	public interface ITranslatableObject
	{
		/// <summary>
		/// Localizes any texts inside the object.
		/// </summary>
		/// <param name="manager">The translation manager.</param>
		/// <param name="preferredLocales">The user's locales.</param>
		ITranslatableObject Translate(
			ITranslationManager manager,
			IList<string> preferredLocales);
	}
}
