using System;
using System.Xml.Serialization;

namespace NormeTra.UaSchema {
/// <summary>
/// The size of the server's thread pool (a configuration extension).
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class ThreadPoolSettings {

    public uint MinThreadCount { get; set; }

    public uint MaxRequestCount { get; set; }
}

/// <summary>
/// Where the certificate of an endpoint is kept (an element of its EndpointConfiguration).
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class CertificateConfiguration {
}
}
