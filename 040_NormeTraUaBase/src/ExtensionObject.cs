using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>How the body of an extension object is held.</summary>
    public enum ExtensionObjectEncoding
    {
        None = 0,
        Binary = 1,
        Xml = 2,
        EncodeableObject = 3
    }

    /// <summary>
    /// A structure in a Variant: either an IEncodeable, or its encoded body (byte[] or XmlElement)
    /// with the id of that encoding.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ExtensionObject : ICloneable, IFormattable
    {
        public ExtensionObject() { TypeId = ExpandedNodeId.Null; }

        public ExtensionObject(IEncodeable body)
        {
            Body = body;
            TypeId = body != null ? body.TypeId : ExpandedNodeId.Null;
        }

        public ExtensionObject(ExpandedNodeId typeId, object body)
        {
            TypeId = typeId ?? ExpandedNodeId.Null;
            Body = body;
        }

        /// <summary>The id of the data type, or of the encoding when the body is encoded.</summary>
        public ExpandedNodeId TypeId { get; set; }

        /// <summary>An IEncodeable, a byte[] (binary), an XmlElement (XML) or null.</summary>
        public object Body { get; set; }

        public ExtensionObjectEncoding Encoding
        {
            get
            {
                if (Body == null) return ExtensionObjectEncoding.None;
                if (Body is IEncodeable) return ExtensionObjectEncoding.EncodeableObject;
                if (Body is byte[]) return ExtensionObjectEncoding.Binary;
                if (Body is XmlElement) return ExtensionObjectEncoding.Xml;
                return ExtensionObjectEncoding.None;
            }
        }

        public static bool IsNull(ExtensionObject extension)
        {
            return extension == null || (NodeId.IsNull(extension.TypeId) && extension.Body == null);
        }

        /// <summary>Returns the body if it is an IEncodeable of the given type.</summary>
        public static IEncodeable ToEncodeable(ExtensionObject extension)
        {
            return extension != null ? extension.Body as IEncodeable : null;
        }

        public override bool Equals(object obj)
        {
            ExtensionObject other = obj as ExtensionObject;
            if (other == null) return false;
            if (!Object.Equals(TypeId, other.TypeId)) return false;
            return TypeUtils.IsEqual(Body, other.Body);
        }

        public override int GetHashCode() { return TypeId != null ? TypeId.GetHashCode() : 0; }

        public override string ToString() { return ToString(null, null); }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (Body is XmlElement) return ((XmlElement)Body).OuterXml;
            if (Body is byte[]) return "Byte[" + ((byte[])Body).Length + "]";
            return Body != null ? Body.ToString() : String.Empty;
        }

        public object Clone()
        {
            return new ExtensionObject((ExpandedNodeId)TypeUtils.Clone(TypeId), TypeUtils.Clone(Body));
        }
    }

    /// <summary>
    /// A collection of ExtensionObject objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfExtensionObject", Namespace = Namespaces.OpcUaXsd, ItemName = "ExtensionObject")]
    public class ExtensionObjectCollection : List<ExtensionObject>, ICloneable
    {
        public ExtensionObjectCollection() { }
        public ExtensionObjectCollection(int capacity) : base(capacity) { }
        public ExtensionObjectCollection(IEnumerable<ExtensionObject> collection) : base(collection) { }

        public static implicit operator ExtensionObjectCollection(ExtensionObject[] values) { return values != null ? new ExtensionObjectCollection(values) : new ExtensionObjectCollection(); }

        public object Clone()
        {
            ExtensionObjectCollection clone = new ExtensionObjectCollection(Count);
            foreach (ExtensionObject element in this) clone.Add((ExtensionObject)TypeUtils.Clone(element));
            return clone;
        }
    }
}
