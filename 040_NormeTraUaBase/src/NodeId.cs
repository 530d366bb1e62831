using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The identifier of a node in a server's address space: a namespace index and a numeric,
    /// string, guid or opaque identifier. Its text form is "ns=1;i=5", "s=Name", "g=...", "b=...".
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NodeId : IComparable, IFormattable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The identifier is the uint 0 in namespace 0, and NodeId.Null is this instance.
        /// </summary>
        public NodeId() { m_identifier = 0u; }

        public NodeId(uint value) : this(value, 0) { }

        public NodeId(uint value, ushort namespaceIndex) { m_namespaceIndex = namespaceIndex; m_identifierType = IdType.Numeric; m_identifier = value; }

        public NodeId(string value, ushort namespaceIndex) { m_namespaceIndex = namespaceIndex; m_identifierType = IdType.String; m_identifier = value; }

        public NodeId(Guid value, ushort namespaceIndex) { m_namespaceIndex = namespaceIndex; m_identifierType = IdType.Guid; m_identifier = value; }

        public NodeId(byte[] value, ushort namespaceIndex) { m_namespaceIndex = namespaceIndex; m_identifierType = IdType.Opaque; m_identifier = value; }

        /// <summary>
        /// Creates an id from an identifier of any of the four kinds (uint, string, Guid/Uuid, byte[]).
        /// </summary>
        public NodeId(object value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;

            // Narrower integers are widened to uint, and a negative int makes Convert.ToUInt32
            // throw OverflowException. A null value becomes a string id. A Uuid is stored as a
            // Guid, so Guid ids always hold a Guid.
            if (value is uint) { m_identifierType = IdType.Numeric; m_identifier = value; }
            else if (value is int || value is ushort || value is byte) { m_identifierType = IdType.Numeric; m_identifier = Convert.ToUInt32(value, CultureInfo.InvariantCulture); }
            else if (value == null || value is string) { m_identifierType = IdType.String; m_identifier = value; }
            else if (value is Guid) { m_identifierType = IdType.Guid; m_identifier = value; }
            else if (value is Uuid) { m_identifierType = IdType.Guid; m_identifier = (Guid)(Uuid)value; }
            else if (value is byte[]) { m_identifierType = IdType.Opaque; m_identifier = value; }
            else throw new ArgumentException("Identifier type not supported: " + value.GetType().Name, "value");
        }

        public NodeId(IdType idType, object value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;
            m_identifierType = idType;

            switch (idType)
            {
                // A null value becomes 0. Any other value goes through Convert, so the string "5"
                // gives 5.
                case IdType.Numeric: m_identifier = Convert.ToUInt32(value ?? 0u, CultureInfo.InvariantCulture); break;
                case IdType.String: m_identifier = value != null ? value.ToString() : null; break;
                // Guid ids always hold a Guid: a Uuid is converted, and any other value is parsed
                // from its text.
                case IdType.Guid: m_identifier = value is Guid ? value : value is Uuid ? (Guid)(Uuid)value : (value == null ? Guid.Empty : new Guid(value.ToString())); break;
                // Opaque ids accept base64 text and decode it to bytes. Other values are stored as
                // they are.
                default: m_identifier = value is string ? Convert.FromBase64String((string)value) : value; break;
            }
        }

        public NodeId(NodeId value)
        {
            if (value != null)
            {
                m_namespaceIndex = value.m_namespaceIndex;
                m_identifierType = value.m_identifierType;
                // The byte array is copied because it is the only mutable identifier kind. A null
                // source gives the uint 0 identifier in namespace 0.
                m_identifier = value.m_identifier is byte[] ? ((byte[])value.m_identifier).Clone() : value.m_identifier;
            }
            else
            {
                m_identifier = 0u;
            }
        }
        #endregion

        #region Public Properties
        public ushort NamespaceIndex { get { return m_namespaceIndex; } }

        public IdType IdType { get { return m_identifierType; } }

        public object Identifier { get { return m_identifier; } }

        /// <summary>
        /// True if the id is the null id of its kind in namespace 0.
        /// </summary>
        public bool IsNullNodeId
        {
            get
            {
                // Only namespace 0 holds null ids, so ns=1;i=0 is not null.
                if (m_namespaceIndex != 0) return false;

                switch (m_identifierType)
                {
                    case IdType.Numeric: return m_identifier == null || (uint)m_identifier == 0;
                    case IdType.String: return String.IsNullOrEmpty((string)m_identifier);
                    case IdType.Guid: return m_identifier == null || (Guid)m_identifier == Guid.Empty;
                    default: return m_identifier == null || ((byte[])m_identifier).Length == 0;
                }
            }
        }

        public static readonly NodeId Null = new NodeId();
        #endregion

        #region Static Methods
        public static bool IsNull(NodeId nodeId)
        {
            return Object.ReferenceEquals(nodeId, null) || nodeId.IsNullNodeId;
        }

        public static bool IsNull(ExpandedNodeId nodeId)
        {
            return ExpandedNodeId.IsNullId(nodeId);
        }

        /// <summary>
        /// Parses the text form "ns=1;i=5" (ns= optional; i=, s=, g= or b=).
        /// </summary>
        public static NodeId Parse(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return NodeId.Null;
            }

            ushort namespaceIndex = 0;

            if (text.StartsWith("ns=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');

                // NumberStyles.None rejects signs and spaces, and the index must fit in a ushort,
                // so ns=65536 fails. For example, "ns=2;s=Tank" gives index 2 and leaves "s=Tank".
                if (index < 0 || !UInt16.TryParse(text.Substring(3, index - 3), NumberStyles.None, CultureInfo.InvariantCulture, out namespaceIndex))
                {
                    throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid namespace index in NodeId '{0}'.", text);
                }

                text = text.Substring(index + 1);
            }

            if (text.Length < 2 || text[1] != '=')
            {
                throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid identifier type in NodeId '{0}'.", text);
            }

            string body = text.Substring(2);

            try
            {
                // A parse failure is rethrown as BadNodeIdInvalid with the original exception
                // inside it. An unknown type letter falls through to the throw below.
                switch (text[0])
                {
                    case 'i': return new NodeId(UInt32.Parse(body, NumberStyles.None, CultureInfo.InvariantCulture), namespaceIndex);
                    case 's': return new NodeId(body, namespaceIndex);
                    case 'g': return new NodeId(new Guid(body), namespaceIndex);
                    case 'b': return new NodeId(Convert.FromBase64String(body), namespaceIndex);
                }
            }
            catch (Exception e)
            {
                throw new StatusException(e, StatusCodes.BadNodeIdInvalid, "Invalid identifier in NodeId '{0}'.", text);
            }

            throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid identifier type in NodeId '{0}'.", text);
        }

        /// <summary>
        /// Converts an expanded id to a local id with the index of its namespace URI in the table.
        /// </summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            return Object.ReferenceEquals(nodeId, null) ? null : nodeId.ToNodeId(namespaceTable);
        }

        internal static void FormatIdentifier(StringBuilder buffer, IdType idType, object identifier)
        {
            switch (idType)
            {
                // A null identifier prints as the null value of its kind: i=0, the empty Guid, or
                // an empty b=.
                case IdType.Numeric: buffer.Append("i=").Append(Convert.ToString(identifier ?? 0u, CultureInfo.InvariantCulture)); break;
                case IdType.String: buffer.Append("s=").Append((string)identifier); break;
                case IdType.Guid: buffer.Append("g=").Append(((Guid)(identifier ?? Guid.Empty)).ToString()); break;
                default: buffer.Append("b=").Append(identifier != null ? Convert.ToBase64String((byte[])identifier) : String.Empty); break;
            }
        }
        #endregion

        #region Overrides
        public override bool Equals(object obj)
        {
            NodeId other = obj as NodeId;

            if (Object.ReferenceEquals(other, null))
            {
                ExpandedNodeId expanded = obj as ExpandedNodeId;

                // An expanded id with no namespace URI and server index 0 compares as its local
                // id. A uint compares as a numeric id in namespace 0.
                if (!Object.ReferenceEquals(expanded, null) && expanded.NamespaceUri == null && expanded.ServerIndex == 0)
                {
                    other = expanded.InnerNodeId;
                }
                else if (obj is uint)
                {
                    other = new NodeId((uint)obj);
                }
            }

            if (Object.ReferenceEquals(other, null))
            {
                // With nothing to compare against, only a null id equals a null argument.
                return IsNullNodeId && obj == null;
            }

            return CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            int hash = m_namespaceIndex.GetHashCode();

            if (m_identifier is byte[])
            {
                // Opaque ids are hashed by content, so equal byte arrays give equal hashes, as
                // Equals requires.
                foreach (byte b in (byte[])m_identifier) hash = hash * 31 + b;
                return hash;
            }

            return hash ^ (m_identifier != null ? m_identifier.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return Format();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!String.IsNullOrEmpty(format)) throw new FormatException();
            return Format();
        }

        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        public void Format(StringBuilder buffer)
        {
            if (m_namespaceIndex != 0)
            {
                // Namespace 0 is left out, and Parse reads it back as 0. Numeric 5 formats as
                // "i=5" in namespace 0 and as "ns=1;i=5" in namespace 1.
                buffer.Append("ns=").Append(m_namespaceIndex.ToString(CultureInfo.InvariantCulture)).Append(';');
            }

            FormatIdentifier(buffer, m_identifierType, m_identifier);
        }

        public virtual object Clone()
        {
            return new NodeId(this);
        }

        /// <summary>
        /// Orders by namespace index, then identifier type, then identifier.
        /// </summary>
        public int CompareTo(object obj)
        {
            NodeId other = obj as NodeId;

            if (obj is ExpandedNodeId)
            {
                ExpandedNodeId expanded = (ExpandedNodeId)obj;
                // This id sorts before an expanded id that names a URI or another server.
                if (expanded.NamespaceUri != null || expanded.ServerIndex != 0) return -1;
                other = expanded.InnerNodeId;
            }

            if (Object.ReferenceEquals(other, null))
            {
                // Against null, a null id is equal and any other id sorts after.
                return IsNullNodeId ? 0 : 1;
            }

            // Null ids of different kinds compare equal, so "s=" with empty text equals "i=0".
            if (IsNullNodeId && other.IsNullNodeId) return 0;
            if (m_namespaceIndex != other.m_namespaceIndex) return m_namespaceIndex.CompareTo(other.m_namespaceIndex);
            if (m_identifierType != other.m_identifierType) return m_identifierType.CompareTo(other.m_identifierType);

            switch (m_identifierType)
            {
                case IdType.Numeric: return ((uint)(m_identifier ?? 0u)).CompareTo((uint)(other.m_identifier ?? 0u));
                case IdType.String: return String.CompareOrdinal((string)m_identifier, (string)other.m_identifier);
                case IdType.Guid: return ((Guid)(m_identifier ?? Guid.Empty)).CompareTo((Guid)(other.m_identifier ?? Guid.Empty));
            }

            byte[] a = (byte[])m_identifier ?? new byte[0];
            byte[] b = (byte[])other.m_identifier ?? new byte[0];
            // Opaque ids order by length first, then byte by byte, so {9} sorts before {0,0}.
            if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
            for (int ii = 0; ii < a.Length; ii++) if (a[ii] != b[ii]) return a[ii].CompareTo(b[ii]);
            return 0;
        }
        #endregion

        #region Operators
        public static bool operator ==(NodeId value1, object value2)
        {
            // A null reference equals only a null reference. A non-null null id such as
            // NodeId.Null also equals null, through Equals.
            if (Object.ReferenceEquals(value1, null))
            {
                return Object.ReferenceEquals(value2, null);
            }

            return value1.Equals(value2);
        }

        public static bool operator !=(NodeId value1, object value2)
        {
            return !(value1 == value2);
        }

        public static implicit operator NodeId(uint value)
        {
            return new NodeId(value);
        }

        #endregion

        #region Private Fields
        private ushort m_namespaceIndex;
        private IdType m_identifierType;
        private object m_identifier;
        #endregion
    }
}
