namespace NormeTra.UaBase
{
    /// <summary>
    /// The namespace URIs defined by the OPC UA specification.
    /// </summary>
    public static class Namespaces
    {
        /// <summary>The namespace of the nodes defined by the specification (index 0).</summary>
        public const string OpcUa = "http://opcfoundation.org/UA/";

        /// <summary>The XML namespace of the types defined by the specification.</summary>
        public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";

        /// <summary>The namespace of OPC binary type dictionaries.</summary>
        public const string OpcBinarySchema = "http://opcfoundation.org/BinarySchema/";

        /// <summary>The XML schema namespace.</summary>
        public const string XmlSchema = "http://www.w3.org/2001/XMLSchema";
    }
}
