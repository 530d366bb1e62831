namespace CalreTra.TcDriveBase
{
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The XML-DSig <c>Signature</c> element of a data sheet, carried through deserialization as it
    /// was read; the signature itself is checked on the raw file (<c>Pool.CheckSignature</c>).
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureType
    {
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>The type name of a group (xsd simple content: the element's text).</summary>
    [System.SerializableAttribute()]
    public class GroupTypeType
    {
        [XmlText]
        public string Value { get; set; }
    }
}
