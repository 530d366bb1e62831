using System;
using System.Xml.Serialization;

namespace NormeTra.UaSchema {
/// <summary>
/// The checks that are switched off for one certificate (by thumbprint), or for all
/// certificates when used as the default.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class SingleCertificateCheckSettings {

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Thumbprint { get; set; }

    public bool DisableCertificateTimeInvalid { get; set; }

    public bool DisableCertificateIssuerTimeInvalid { get; set; }

    public bool DisableCertificateRevocationUnknown { get; set; }

    public bool DisableCertificateIssuerRevocationUnknown { get; set; }

    public bool DisableApplicationUriCheck { get; set; }

    public bool DisableDomainCheck { get; set; }
}
}
