using System;
using System.Globalization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Represents a status with attached diagnostics information.
    /// </summary>
    public class StatusException : System.ApplicationException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusException"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public StatusException(StatusCode status)
            : base(status.Message)
        {
            // The status text becomes the exception Message, and the full status is kept so the
            // diagnostic properties below can read it.
            StatusCode = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusException"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public StatusException(uint code, string message, params object[] args)
            : base(Format(message, args))
        {
            // The exception Message is formatted from message and args, while StatusCode receives
            // the unformatted message and the args separately.
            StatusCode = new StatusCode(code, message, args);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusException"/> class.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="defaultCode">The default code.</param>
        public StatusException(Exception e, uint defaultCode)
            : base(e.Message, e)
        {
            // e becomes InnerException and is also handed to StatusCode together with defaultCode
            // and e's own message.
            StatusCode = new StatusCode(e, defaultCode, e.Message);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusException"/> class.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="defaultCode">The default code.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public StatusException(Exception e, uint defaultCode, string message, params object[] args)
            : base(Format(message, args), e)
        {
            // Unlike the (code, message, args) overload, StatusCode here receives the already
            // formatted Message rather than the format string and args.
            StatusCode = new StatusCode(e, defaultCode, Message);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>The status code.</value>
        public StatusCode StatusCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the symbolic id.
        /// </summary>
        /// <value>The symbolic id.</value>
        public string SymbolicId
        {
            // The diagnostic accessors return null when no diagnostics are attached instead of
            // throwing.
            get { return StatusCode.Diagnostics == null ? null : StatusCode.Diagnostics.SymbolicId; }
        }

        /// <summary>
        /// Gets the namespace URI.
        /// </summary>
        /// <value>The namespace URI.</value>
        public string NamespaceUri
        {
            get { return StatusCode.Diagnostics == null ? null : StatusCode.Diagnostics.NamespaceUri; }
        }

        /// <summary>
        /// Gets the localized text.
        /// </summary>
        /// <value>The localized text.</value>
        public LocalizedText LocalizedText
        {
            get { return StatusCode.Diagnostics == null ? null : StatusCode.Diagnostics.LocalizedText; }
        }

        /// <summary>
        /// Gets the additional info.
        /// </summary>
        /// <value>The additional info.</value>
        public string AdditionalInfo
        {
            get { return StatusCode.Diagnostics == null ? null : StatusCode.Diagnostics.AdditionalInfo; }
        }

        /// <summary>
        /// Gets the inner status.
        /// </summary>
        /// <value>The inner status.</value>
        public StatusCode InnerStatus
        {
            // With no diagnostics the inner status is the zero code, converted explicitly from 0u.
            get { return StatusCode.Diagnostics == null ? (StatusCode)0u : StatusCode.Diagnostics.InnerStatus; }
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Formats the specified format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The args.</param>
        /// <returns><see cref="System.String"/></returns>
        private static string Format(string format, params object[] args)
        {
            // With no args the text is returned verbatim, so braces in a plain message are not
            // read as placeholders. For example, "bad {x}" stays as it is, where String.Format
            // would throw FormatException.
            if (args == null || args.Length == 0)
            {
                return format;
            }

            // The current culture decides how numbers and dates in args are rendered.
            return String.Format(CultureInfo.CurrentCulture, format, args);
        }
        #endregion
    }
}
