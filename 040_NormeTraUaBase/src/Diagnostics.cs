using System;
using System.Collections.Generic;
using System.Text;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Diagnostic information 
	/// </summary>
	public class Diagnostics : IFormattable
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Diagnostics"/> class.
		/// </summary>
		public Diagnostics()
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="Diagnostics"/> class.
		/// </summary>
		/// <param name="symbolicId">The symbolic id.</param>
		/// <param name="namespaceUri">The namespace URI.</param>
		/// <param name="localizedText">The localized text.</param>
		/// <param name="additionalInfo">The additional info.</param>
		/// <param name="innerStatus">The inner status.</param>
		public Diagnostics(
			string symbolicId,
			string namespaceUri,
			LocalizedText localizedText,
			string additionalInfo,
			StatusCode innerStatus)
		{   
			SymbolicId = symbolicId;
			NamespaceUri = namespaceUri;
			LocalizedText = localizedText;
			AdditionalInfo = additionalInfo;
			InnerStatus = innerStatus;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Diagnostics"/> class.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="diagnosticInfos">The diagnostic infos.</param>
		/// <param name="strings">The strings.</param>
		public Diagnostics(int index, IList<DiagnosticInfo> diagnosticInfos, IList<string> strings)
		{   
			// A null list or an out-of-range index leaves every property at its default without
			// throwing.
			if (diagnosticInfos != null)
			{
				if (index >= 0 && index < diagnosticInfos.Count)
				{
					Initialize(diagnosticInfos[index], strings);
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Diagnostics"/> class.
		/// </summary>
		/// <param name="diagnosticInfo">The diagnostic info.</param>
		/// <param name="strings">The strings.</param>
		public Diagnostics(DiagnosticInfo diagnosticInfo, IList<string> strings)
		{
			Initialize(diagnosticInfo, strings);
		}

		/// <summary>
		/// Initializes the specified diagnostic info.
		/// </summary>
		/// <param name="diagnosticInfo">The diagnostic info.</param>
		/// <param name="strings">The strings.</param>
		private void Initialize(DiagnosticInfo diagnosticInfo, IList<string> strings)
		{
			// The DiagnosticInfo fields are indices into strings. Each is used only when it lies
			// in [0, Count), so -1 or any out-of-range value leaves that property null.
			if (diagnosticInfo != null)
			{
				// With null strings, AdditionalInfo and InnerStatus are not set either.
				if (strings != null)
				{
					if (diagnosticInfo.SymbolicId >= 0 && diagnosticInfo.SymbolicId < strings.Count)
					{
						SymbolicId = strings[diagnosticInfo.SymbolicId];
					}

					if (diagnosticInfo.NamespaceUri >= 0 && diagnosticInfo.NamespaceUri < strings.Count)
					{
						NamespaceUri = strings[diagnosticInfo.NamespaceUri];
					}
					// The locale is attached only to a LocalizedText whose own index is valid.
					string locale = null;
					if (diagnosticInfo.Locale >= 0 && diagnosticInfo.Locale < strings.Count)
					{
						locale = strings[diagnosticInfo.Locale];
					}

					if (diagnosticInfo.LocalizedText >= 0 && diagnosticInfo.LocalizedText < strings.Count)
					{
                        LocalizedText = new LocalizedText()
						{
							Text = strings[diagnosticInfo.LocalizedText],
							Locale = locale
						};
					}

					AdditionalInfo = diagnosticInfo.AdditionalInfo;

					// A zero inner code leaves InnerStatus at its default. Otherwise
					// InnerDiagnosticInfo and the same strings are passed on to the inner
					// StatusCode.
					if (diagnosticInfo.InnerStatusCode != 0)
					{
						InnerStatus = new StatusCode(diagnosticInfo.InnerStatusCode, diagnosticInfo.InnerDiagnosticInfo, strings);
					}
				}
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the symbolic Id.
		/// </summary>
		/// <value>The symbolic id.</value>
		public string SymbolicId { get; internal set; }

		/// <summary>
		/// Gets the namespace URI.
		/// </summary>
		/// <value>The namespace URI.</value>
		public string NamespaceUri { get; internal set; }

		/// <summary>
		/// Gets the localized text.
		/// </summary>
		/// <value>The localized text.</value>
		public LocalizedText LocalizedText { get; internal set; }

		/// <summary>
		/// Gets the additional info.
		/// </summary>
		/// <value>The additional info.</value>
		public string AdditionalInfo { get; internal set; }

		/// <summary>
		/// Gets the inner status.
		/// </summary>
		/// <value>The inner status.</value>
		public StatusCode InnerStatus { get; internal set; }
		#endregion

		#region Overriden Methods.
		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return ToString(null, null);
		}
		#endregion

		#region IFormattable Methods.
		/// <summary>
		/// Customizable format function. This one doesn't support custom formatting options.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="formatProvider">The format provider.</param>
		/// <exception cref="System.FormatException">Thrown when a format is given.</exception>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// Any non-empty format throws; null and "" both produce Format().
			if (!string.IsNullOrEmpty(format))
				throw new FormatException();

			return Format();
		}

		/// <summary>
		/// Formats this instance.
		/// </summary>
		public string Format()
		{
			StringBuilder buffer = new StringBuilder();
			// Format(StringBuilder) appends to the caller's buffer without clearing it, so callers
			// can build a larger message around it.
			Format(buffer);
			return buffer.ToString();
		}

		/// <summary>
		/// Formats the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		public void Format(StringBuilder buffer)
		{
			// appendSpace puts one space between parts, with none before the first part.
			bool appendSpace = false;

			if (!String.IsNullOrEmpty(SymbolicId))
			{
				buffer.Append(SymbolicId);
				appendSpace = true;
			}

			if (!String.IsNullOrEmpty(NamespaceUri))
			{
				if (appendSpace)
				{
					buffer.Append(" ");
				}

				buffer.Append(NamespaceUri);
				appendSpace = true;
			}

			// LocalizedText here resolves to the type's static check, which accepts a null
			// property.
			if (!LocalizedText.IsNullOrEmpty(LocalizedText))
			{
				if (appendSpace)
				{
					buffer.Append(" ");
				}

				buffer.Append(LocalizedText);
			}
		}
		#endregion
	}
}
