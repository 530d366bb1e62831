using System;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.OpcBinary
{
    /// <summary>
    /// An OPC binary type dictionary (.bsd, OPC UA Part 3 Annex C): the types of one target
    /// namespace and the dictionaries it imports.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://opcfoundation.org/BinarySchema/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://opcfoundation.org/BinarySchema/", IsNullable = false)]
    public class TypeDictionary
    {
        public Documentation Documentation { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Import")]
        public ImportDirective[] Import { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("EnumeratedType", typeof(EnumeratedType))]
        [System.Xml.Serialization.XmlElementAttribute("OpaqueType", typeof(OpaqueType))]
        [System.Xml.Serialization.XmlElementAttribute("StructuredType", typeof(StructuredType))]
        public TypeDescription[] Items { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetNamespace { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ByteOrder DefaultByteOrder { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultByteOrderSpecified { get; set; }
    }

    /// <summary>
    /// The base of the type descriptions of a dictionary: a named type.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StructuredType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpaqueType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EnumeratedType))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class TypeDescription
    {
        public Documentation Documentation { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>
    /// A type whose encoding is a fixed number of bits (or an opaque byte sequence).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EnumeratedType))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class OpaqueType : TypeDescription
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LengthInBits { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LengthInBitsSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ByteOrderSignificant { get; set; }
    }

    /// <summary>
    /// A field of a structured type: its type, its array length (fixed or from another field),
    /// the switch that makes it optional and the terminator of a sequence.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class FieldType
    {
        public Documentation Documentation { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName TypeName { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Length { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LengthSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LengthField { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsLengthInBytes { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SwitchField { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint SwitchValue { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SwitchValueSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SwitchOperand SwitchOperand { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SwitchOperandSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "hexBinary")]
        public byte[] Terminator { get; set; }

        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>How a switch field is compared with the switch value.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public enum SwitchOperand
    {
        Equals,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        NotEqual
    }

    /// <summary>The byte order of multi-byte values.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public enum ByteOrder
    {
        BigEndian,
        LittleEndian
    }
}
