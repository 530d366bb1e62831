using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A node id that may name its namespace by URI and its server by index. Its text form adds
    /// "svr=1;" and "nsu=uri;" in front of the local form, e.g. "nsu=http://x/;s=Name".
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ExpandedNodeId : IComparable, IFormattable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Every constructor leaves m_nodeId non-null, so the properties below read it without a
        /// check.
        /// </summary>
        public ExpandedNodeId() { m_nodeId = new NodeId(); }

        public ExpandedNodeId(NodeId nodeId) { m_nodeId = nodeId != null ? nodeId : new NodeId(); }

        public ExpandedNodeId(NodeId nodeId, string namespaceUri, uint serverIndex)
        {
            // m_nodeId must be set before SetNamespaceUri, which reads its namespace index and may
            // replace it.
            m_nodeId = nodeId != null ? nodeId : new NodeId();
            SetNamespaceUri(namespaceUri);
            m_serverIndex = serverIndex;
        }

        public ExpandedNodeId(uint value) : this(new NodeId(value)) { }

        public ExpandedNodeId(uint value, ushort namespaceIndex) : this(new NodeId(value, namespaceIndex)) { }

        public ExpandedNodeId(object value, ushort namespaceIndex) : this(new NodeId(value, namespaceIndex)) { }

        /// <summary>
        /// The namespace index is 0 because the URI names the namespace instead.
        /// </summary>
        public ExpandedNodeId(uint value, string namespaceUri) : this(new NodeId(value, 0), namespaceUri, 0) { }

        public ExpandedNodeId(string value, string namespaceUri) : this(new NodeId(value, 0), namespaceUri, 0) { }

        public ExpandedNodeId(Guid value, string namespaceUri) : this(new NodeId(value, 0), namespaceUri, 0) { }

        public ExpandedNodeId(byte[] value, string namespaceUri) : this(new NodeId(value, 0), namespaceUri, 0) { }

        public ExpandedNodeId(object value, string namespaceUri) : this(new NodeId(value, 0), namespaceUri, 0) { }

        public ExpandedNodeId(IdType idType, object value, string namespaceUri) : this(new NodeId(idType, value, 0), namespaceUri, 0) { }

        public ExpandedNodeId(ExpandedNodeId value)
        {
            if (value != null)
            {
                m_nodeId = new NodeId(value.m_nodeId);
                m_namespaceUri = value.m_namespaceUri;
                m_serverIndex = value.m_serverIndex;
            }
            else
            {
                m_nodeId = new NodeId();
            }
        }
        #endregion

        #region Public Properties
        public ushort NamespaceIndex { get { return m_nodeId.NamespaceIndex; } }

        public IdType IdType { get { return m_nodeId.IdType; } }

        public object Identifier { get { return m_nodeId.Identifier; } }

        public string NamespaceUri { get { return m_namespaceUri; } }

        public uint ServerIndex { get { return m_serverIndex; } }

        /// <summary>
        /// An absolute id cannot be cast to NodeId (see the explicit operator); use ToNodeId with a
        /// table.
        /// </summary>
        public bool IsAbsolute { get { return m_namespaceUri != null || m_serverIndex > 0; } }

        public NodeId InnerNodeId { get { return m_nodeId; } }

        /// <summary>
        /// Only an id with no URI, server index 0 and a null local id is null.
        /// </summary>
        public bool IsNull { get { return m_namespaceUri == null && m_serverIndex == 0 && m_nodeId.IsNullNodeId; } }

        public static readonly ExpandedNodeId Null = new ExpandedNodeId();
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the local id, with the namespace URI looked up in the table; null if the id is on
        /// another server or its URI is not in the table.
        /// </summary>
        public NodeId ToNodeId(NamespaceTable namespaceTable)
        {
            // An id on another server has no local form.
            if (m_serverIndex != 0) return null;
            // Without a URI the local id is already complete and is returned as is, so the table
            // is not needed.
            if (m_namespaceUri == null) return m_nodeId;
            if (namespaceTable == null) return null;

            int index = namespaceTable.IndexOf(m_namespaceUri);

            if (index < 0) return null;

            // E.g. a URI found at entry 2 of the table gives a NodeId with namespace index 2.
            return new NodeId(m_nodeId.IdType, m_nodeId.Identifier, (ushort)index);
        }

        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            return Object.ReferenceEquals(nodeId, null) ? null : nodeId.ToNodeId(namespaceTable);
        }

        /// <summary>
        /// Returns an id that names its namespace by URI when the table has one for its index.
        /// </summary>
        public static ExpandedNodeId ToExpandedNodeId(NodeId nodeId, NamespaceTable namespaceTable)
        {
            if (nodeId == null) return null;

            // Index 0 and indexes past the end of the table keep their index and get no URI. E.g.
            // index 3 with a table of 5 entries gives entry 3 as the URI and local index 0.
            if (nodeId.NamespaceIndex > 0 && namespaceTable != null && nodeId.NamespaceIndex < namespaceTable.Count)
            {
                return new ExpandedNodeId(new NodeId(nodeId.IdType, nodeId.Identifier, 0), namespaceTable[nodeId.NamespaceIndex], 0);
            }

            return new ExpandedNodeId(nodeId);
        }

        public static bool IsNullId(ExpandedNodeId nodeId)
        {
            return Object.ReferenceEquals(nodeId, null) || nodeId.IsNull;
        }

        /// <summary>
        /// Parses "svr=1;nsu=uri;i=5", each prefix optional; the local part as NodeId.Parse.
        /// </summary>
        public static ExpandedNodeId Parse(string text)
        {
            // Null or empty text gives the shared Null instance.
            if (String.IsNullOrEmpty(text)) return ExpandedNodeId.Null;

            uint serverIndex = 0;
            string namespaceUri = null;

            if (text.StartsWith("svr=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');
                // NumberStyles.None allows digits only: "svr=;", "svr=-1;" or a value above
                // UInt32.MaxValue all throw.
                if (index < 0 || !UInt32.TryParse(text.Substring(4, index - 4), NumberStyles.None, CultureInfo.InvariantCulture, out serverIndex))
                {
                    throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid server index in ExpandedNodeId '{0}'.", text);
                }
                // The prefixes are read only in the order svr then nsu.
                text = text.Substring(index + 1);
            }

            if (text.StartsWith("nsu=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');
                if (index < 0) throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid namespace URI in ExpandedNodeId '{0}'.", text);
                // Format escapes the URI, so a ';' inside it arrives as "%3B" and does not end the
                // prefix.
                namespaceUri = Uri.UnescapeDataString(text.Substring(4, index - 4));
                text = text.Substring(index + 1);
            }

            // "nsu=;" gives an empty URI, which SetNamespaceUri stores as null.
            return new ExpandedNodeId(NodeId.Parse(text), namespaceUri, serverIndex);
        }
        #endregion

        #region Overrides
        public override bool Equals(object obj)
        {
            // Because this goes through CompareTo, a non-absolute id can equal a NodeId, and a
            // null id equals null.
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // With no URI and server index 0 the hash is the NodeId's own, which keeps it
            // consistent with equality to a NodeId.
            return m_nodeId.GetHashCode() ^ (m_namespaceUri != null ? m_namespaceUri.GetHashCode() : 0) ^ (int)m_serverIndex;
        }

        public int CompareTo(object obj)
        {
            if (Object.ReferenceEquals(obj, null)) return IsNull ? 0 : 1;

            ExpandedNodeId other = obj as ExpandedNodeId;

            if (Object.ReferenceEquals(other, null))
            {
                NodeId nodeId = obj as NodeId;
                // Objects of any other type compare as greater than this id.
                if (nodeId == null) return -1;
                // An absolute id sorts after every NodeId.
                if (IsAbsolute) return 1;
                return m_nodeId.CompareTo(nodeId);
            }

            // Sort order is server index, then URI (ordinal, null first), then the local id.
            if (m_serverIndex != other.m_serverIndex) return m_serverIndex.CompareTo(other.m_serverIndex);
            int result = String.CompareOrdinal(m_namespaceUri, other.m_namespaceUri);
            if (result != 0) return result;
            return m_nodeId.CompareTo(other.m_nodeId);
        }

        public override string ToString()
        {
            return Format();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null or empty format is accepted.
            if (!String.IsNullOrEmpty(format)) throw new FormatException();
            return Format();
        }

        public string Format()
        {
            StringBuilder buffer = new StringBuilder();

            if (m_serverIndex != 0)
            {
                buffer.Append("svr=").Append(m_serverIndex.ToString(CultureInfo.InvariantCulture)).Append(';');
            }

            if (m_namespaceUri != null)
            {
                buffer.Append("nsu=").Append(Uri.EscapeDataString(m_namespaceUri)).Append(';');
                // Only the identifier is written, since the namespace index is 0 whenever a URI is
                // set. E.g. "nsu=http%3A%2F%2Fx%2F;s=Name", because EscapeDataString also escapes
                // ':' and '/'.
                NodeId.FormatIdentifier(buffer, m_nodeId.IdType, m_nodeId.Identifier);
            }
            else
            {
                m_nodeId.Format(buffer);
            }

            return buffer.ToString();
        }

        public virtual object Clone()
        {
            return new ExpandedNodeId(this);
        }
        #endregion

        #region Operators
        public static bool operator ==(ExpandedNodeId value1, object value2)
        {
            if (Object.ReferenceEquals(value1, null)) return Object.ReferenceEquals(value2, null);
            return value1.Equals(value2);
        }

        public static bool operator !=(ExpandedNodeId value1, object value2)
        {
            return !(value1 == value2);
        }

        public static implicit operator ExpandedNodeId(NodeId value)
        {
            // A null NodeId converts to null, not to Null.
            return value == null ? null : new ExpandedNodeId(value);
        }

        public static implicit operator ExpandedNodeId(uint value)
        {
            return new ExpandedNodeId(value);
        }

        public static explicit operator NodeId(ExpandedNodeId value)
        {
            if (value == null) return null;
            // Casting would drop the URI or the server index.
            if (value.IsAbsolute) throw new InvalidCastException("The ExpandedNodeId names a namespace URI or a server.");
            // This returns the inner instance, not a copy.
            return value.m_nodeId;
        }
        #endregion

        #region Private Methods
        private void SetNamespaceUri(string namespaceUri)
        {
            // An empty URI counts as none.
            m_namespaceUri = String.IsNullOrEmpty(namespaceUri) ? null : namespaceUri;

            // When a URI is set the index is cleared, so the namespace is named in one place only.
            if (m_namespaceUri != null && m_nodeId.NamespaceIndex != 0)
            {
                m_nodeId = new NodeId(m_nodeId.IdType, m_nodeId.Identifier, 0);
            }
        }
        #endregion

        #region Private Fields
        private NodeId m_nodeId;
        private string m_namespaceUri;
        private uint m_serverIndex;
        #endregion
    }
}
