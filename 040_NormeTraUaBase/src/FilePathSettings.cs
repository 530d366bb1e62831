using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Options that control how FilePathUtils resolves, checks and creates paths; every flag
	/// defaults to false.
	/// </summary>
	public class FilePathSettings
	{
		#region Properties

		/// <summary>
		/// Create the file/directory if not existing.
		/// </summary>
		public bool CreateAlways { get; set; }

		/// <summary>
		/// Do not try to resolve relative paths to the current folder.
		/// </summary>
		public bool DoNotCheckCurrentDirectory { get; set; }

		/// <summary>
		/// Avoid throwing an exception if a file/directory doesn't exist.
		/// </summary>
		public bool SuppressExceptions { get; set; }

		/// <summary>
		/// Return a valid path for an existing file (not the directory) even if the file is missing.
		/// </summary>
		public bool ReturnValidButMissing { get; set; }

		/// <summary>
		/// Replace additional strings in a file path, for example, replace \%MyDocuments%\ ... with a given path.
		/// Additional symbols can also be used in combination with the specialFolderNames.
		/// </summary>
		public IDictionary<string, string> AdditionalSymbols
		{
			get
			{
				// The dictionary is created when first read, so this getter never returns null and
				// callers add symbols to it directly.
				if (m_additionalSymbols == null)
				{
					m_additionalSymbols = new Dictionary<string, string>();
				}
				return m_additionalSymbols;
			}
		}

		private Dictionary<string, string> m_additionalSymbols;

		#endregion
	}
}
