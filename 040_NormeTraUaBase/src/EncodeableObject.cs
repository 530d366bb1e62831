using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The base of structures that encode themselves; it holds no fields of its own.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public abstract class EncodeableObject : IEncodeable
    {
        public abstract ExpandedNodeId TypeId { get; }

        public abstract ExpandedNodeId BinaryEncodingId { get; }

        public abstract ExpandedNodeId XmlEncodingId { get; }

        /// <summary>Writes the fields of the base (none).</summary>
        public virtual void Encode(IEncoder encoder)
        {
        }

        /// <summary>Reads the fields of the base (none).</summary>
        public virtual void Decode(IDecoder decoder)
        {
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            return Object.ReferenceEquals(this, encodeable);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            IEncodeable encodeable = obj as IEncodeable;
            return encodeable != null && IsEqual(encodeable);
        }

        public override int GetHashCode()
        {
            return TypeId != null ? TypeId.GetHashCode() : 0;
        }
    }
}
