using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The result of an operation: a 32-bit code (severity in the top two bits, the code in the
    /// upper 16 bits, flags in the lower 16) and, where known, its diagnostics.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public struct StatusCode : IComparable, IFormattable
    {
        #region Constructors
        public StatusCode(uint code)
        {
            m_code = code;
            m_diagnostics = null;
        }

        public StatusCode(uint code, string message, params object[] args)
        {
            m_code = code;
            m_diagnostics = new Diagnostics(null, null, null, Format(message, args), default(StatusCode));
        }

        public StatusCode(uint code, Diagnostics diagnostics)
        {
            m_code = code;
            m_diagnostics = diagnostics;
        }

        public StatusCode(uint code, DiagnosticInfo diagnosticInfo, IList<string> strings)
        {
            m_code = code;
            m_diagnostics = diagnosticInfo != null ? new Diagnostics(diagnosticInfo, strings) : null;
        }

        /// <summary>
        /// The status of an exception: its own for a StatusException, else BadUnexpectedError.
        /// </summary>
        public StatusCode(Exception e) : this(e, StatusCodes.BadUnexpectedError, e != null ? e.Message : null)
        {
        }

        /// <summary>
        /// A StatusException keeps its own code and ignores defaultCode. Any other exception, or
        /// null, gets defaultCode and its type name (none for null) as the symbolic id.
        /// </summary>
        public StatusCode(Exception e, uint defaultCode, string message)
        {
            StatusException se = e as StatusException;

            if (se != null)
            {
                m_code = se.StatusCode.Code;
                // Only the message and the inner status of the exception's diagnostics are carried
                // over. Its other diagnostic fields are dropped.
                m_diagnostics = new Diagnostics(null, null, null, message, se.StatusCode.Diagnostics != null ? se.StatusCode.Diagnostics.InnerStatus : default(StatusCode));
                return;
            }

            m_code = defaultCode;
            m_diagnostics = new Diagnostics(e != null ? e.GetType().Name : null, null, null, message, default(StatusCode));
        }
        #endregion

        #region Public Properties
        public uint Code { get { return m_code; } set { m_code = value; } }

        /// <summary>The code without the flag bits (upper 16 bits).</summary>
        public uint CodeBits { get { return m_code & 0xFFFF0000; } }

        /// <summary>The flag bits (lower 16 bits).</summary>
        public uint FlagBits { get { return m_code & 0x0000FFFF; } }

        public Diagnostics Diagnostics { get { return m_diagnostics; } set { m_diagnostics = value; } }

        /// <summary>
        /// The text of the status: the localized text or additional info of its diagnostics, else
        /// its symbolic name.
        /// </summary>
        public string Message
        {
            get
            {
                if (m_diagnostics != null)
                {
                    if (!LocalizedText.IsNullOrEmpty(m_diagnostics.LocalizedText)) return m_diagnostics.LocalizedText.Text;
                    if (!String.IsNullOrEmpty(m_diagnostics.AdditionalInfo)) return m_diagnostics.AdditionalInfo;
                }

                // Flags are dropped for the name lookup but kept in the hex fallback. So
                // 0x80340400 gives BadNodeIdUnknown, and an undefined 0x81FF0001 gives 0x81FF0001.
                return StatusCodes.GetBrowseName(CodeBits) ?? String.Format(CultureInfo.InvariantCulture, "0x{0:X8}", m_code);
            }
        }

        public static readonly StatusCode Good = new StatusCode(StatusCodes.Good);
        public static readonly StatusCode Bad = new StatusCode(StatusCodes.Bad);
        public static readonly StatusCode Uncertain = new StatusCode(StatusCodes.Uncertain);
        #endregion

        #region Severity
        /// <summary>
        /// Severity is the top two bits: 00 good, 01 uncertain, 1x bad. So 0x40000000 is uncertain,
        /// not good and not bad, and 0xC0000000 counts as bad but not uncertain.
        /// </summary>
        public bool IsGood() { return (m_code & 0xC0000000) == 0; }
        public bool IsNotGood() { return (m_code & 0xC0000000) != 0; }
        public bool IsBad() { return (m_code & 0x80000000) != 0; }
        public bool IsNotBad() { return (m_code & 0x80000000) == 0; }
        public bool IsUncertain() { return (m_code & 0xC0000000) == 0x40000000; }

        public static bool IsGood(StatusCode code) { return code.IsGood(); }
        public static bool IsNotGood(StatusCode code) { return code.IsNotGood(); }
        public static bool IsBad(StatusCode code) { return code.IsBad(); }
        public static bool IsNotBad(StatusCode code) { return code.IsNotBad(); }
        public static bool IsUncertain(StatusCode code) { return code.IsUncertain(); }
        #endregion

        #region Overrides
        public int CompareTo(object obj)
        {
            // Compares the full code, flags included, and ignores diagnostics. Any other type,
            // including a boxed int and null, gives -1, so Equals is false for them.
            if (obj is StatusCode) return m_code.CompareTo(((StatusCode)obj).m_code);
            if (obj is uint) return m_code.CompareTo((uint)obj);
            return -1;
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // The hash uses the code only, matching Equals and the == operators, which also ignore
            // diagnostics.
            return m_code.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the default format is accepted, and formatProvider is unused; the name or hex
            // text never depends on culture.
            if (!String.IsNullOrEmpty(format)) throw new FormatException();

            string name = StatusCodes.GetBrowseName(CodeBits);
            string text = name ?? String.Format(CultureInfo.InvariantCulture, "0x{0:X8}", m_code);

            // Unlike Message, this appends only AdditionalInfo, never the localized text.
            if (m_diagnostics != null && !String.IsNullOrEmpty(m_diagnostics.AdditionalInfo))
            {
                text += " [" + m_diagnostics.AdditionalInfo + "]";
            }

            return text;
        }
        #endregion

        #region Operators
        public static implicit operator StatusCode(uint code) { return new StatusCode(code); }
        public static implicit operator uint(StatusCode code) { return code.m_code; }
        /// <summary>
        /// Two statuses with the same code but different diagnostics are equal.
        /// </summary>
        public static bool operator ==(StatusCode a, StatusCode b) { return a.m_code == b.m_code; }
        public static bool operator !=(StatusCode a, StatusCode b) { return a.m_code != b.m_code; }
        public static bool operator ==(StatusCode a, uint b) { return a.m_code == b; }
        public static bool operator !=(StatusCode a, uint b) { return a.m_code != b; }
        #endregion

        private static string Format(string format, object[] args)
        {
            // Without arguments the message is returned as is, so literal braces in it cannot make
            // String.Format throw.
            if (format == null || args == null || args.Length == 0) return format;
            return String.Format(CultureInfo.CurrentCulture, format, args);
        }

        private uint m_code;
        private Diagnostics m_diagnostics;
    }
}
