using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A 16-byte globally unique identifier (the Guid built-in type).
    /// </summary>
    [DataContract(Name = "Guid", Namespace = Namespaces.OpcUaXsd)]
    public struct Uuid : IComparable, IFormattable
    {
        public Uuid(Guid guid) { m_guid = guid; }

        /// <summary>
        /// Text not in a Guid format throws FormatException.
        /// </summary>
        public Uuid(string text) { m_guid = new Guid(text); }

        public static readonly Uuid Empty = new Uuid(Guid.Empty);

        /// <summary>
        /// Serialized as a "String" child, the form XmlDecoder.ReadGuid looks for.
        /// </summary>
        [DataMember(Name = "String", Order = 1)]
        internal string GuidString { get { return m_guid.ToString(); } set { m_guid = new Guid(value); } }

        public int CompareTo(object obj)
        {
            if (obj is Uuid) return m_guid.CompareTo(((Uuid)obj).m_guid);
            if (obj is Guid) return m_guid.CompareTo((Guid)obj);
            // Any other type, null included, sorts before this value and so never equals it.
            return -1;
        }

        /// <summary>
        /// Equal to a Uuid or a Guid holding the same value.
        /// </summary>
        public override bool Equals(object obj) { return CompareTo(obj) == 0; }
        public override int GetHashCode() { return m_guid.GetHashCode(); }
        public override string ToString() { return m_guid.ToString(); }
        public string ToString(string format, IFormatProvider formatProvider) { return m_guid.ToString(format, formatProvider); }
        public byte[] ToByteArray() { return m_guid.ToByteArray(); }

        /// <summary>
        /// Converting to Guid loses nothing, so it is implicit.
        /// </summary>
        public static implicit operator Guid(Uuid value) { return value.m_guid; }
        public static explicit operator Uuid(Guid value) { return new Uuid(value); }
        public static bool operator ==(Uuid a, Uuid b) { return a.m_guid == b.m_guid; }
        public static bool operator !=(Uuid a, Uuid b) { return a.m_guid != b.m_guid; }

        private Guid m_guid;
    }
}
