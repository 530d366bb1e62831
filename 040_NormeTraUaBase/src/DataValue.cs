using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A value with its status and the source and server timestamps.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DataValue : ICloneable
    {
        public DataValue() { }

        public DataValue(Variant value) { WrappedValue = value; }

        public DataValue(StatusCode statusCode) { StatusCode = statusCode; }

        public DataValue(Variant value, StatusCode statusCode) { WrappedValue = value; StatusCode = statusCode; }

        public DataValue(Variant value, StatusCode statusCode, DateTime sourceTimestamp, DateTime serverTimestamp)
        {
            WrappedValue = value;
            StatusCode = statusCode;
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
        }

        /// <summary>
        /// This is serialized under the name "Value". The Value property is not a data member, so
        /// only the variant goes on the wire.
        /// </summary>
        [DataMember(Name = "Value", Order = 1, IsRequired = false)]
        public Variant WrappedValue { get; set; }

        /// <summary>The value held by the variant.</summary>
        public object Value { get { return WrappedValue.Value; } set { WrappedValue = new Variant(value, null); } }

        [DataMember(Order = 2, IsRequired = false)] public StatusCode StatusCode { get; set; }
        [DataMember(Order = 3, IsRequired = false)] public DateTime SourceTimestamp { get; set; }
        [DataMember(Order = 4, IsRequired = false)] public ushort SourcePicoseconds { get; set; }
        [DataMember(Order = 5, IsRequired = false)] public DateTime ServerTimestamp { get; set; }
        [DataMember(Order = 6, IsRequired = false)] public ushort ServerPicoseconds { get; set; }

        public override bool Equals(object obj)
        {
            DataValue other = obj as DataValue;
            if (other == null) return false;
            // Values are compared through TypeUtils.IsEqual on the contained objects, not by
            // Variant equality.
            return StatusCode == other.StatusCode && SourceTimestamp == other.SourceTimestamp && ServerTimestamp == other.ServerTimestamp
                && SourcePicoseconds == other.SourcePicoseconds && ServerPicoseconds == other.ServerPicoseconds && TypeUtils.IsEqual(WrappedValue.Value, other.WrappedValue.Value);
        }

        /// <summary>
        /// Only fields that Equals also compares are used, so equal values hash alike.
        /// </summary>
        public override int GetHashCode() { return StatusCode.GetHashCode() ^ SourceTimestamp.GetHashCode(); }

        public override string ToString() { return WrappedValue.ToString(); }

        public object Clone()
        {
            // MemberwiseClone copies the status, timestamps and picoseconds. The contained value
            // is cloned through TypeUtils.Clone, and its type information is kept.
            DataValue clone = (DataValue)MemberwiseClone();
            clone.WrappedValue = new Variant(TypeUtils.Clone(WrappedValue.Value), WrappedValue.TypeInfo);
            return clone;
        }
    }
}
