using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaSchema {
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
public class EndpointConfiguration : ICloneable {
    
    [System.Xml.Serialization.XmlIgnore()]
    public NormeTra.UaBase.ICertificate Certificate;

    [System.Xml.Serialization.XmlIgnore()]
    public NormeTra.UaBase.ICertificateStore TrustedStore;

    [System.Xml.Serialization.XmlIgnore()]
    public NormeTra.UaBase.ICertificateStore IssuerStore;

    [System.Xml.Serialization.XmlIgnore()]
    public NormeTra.UaBase.CertificateValidator CertificateValidator;

    private string networkInterfaceField;
    
    private bool disableNoSecurityField;
    
    private bool enableSignOnlyField;
    
    private bool disableSignAndEncryptField;
    
    private bool enableXmlEncodingField;

    private string applicationCertificateStoreField;
    
    private string applicationCertificateSubjectNameField;
    
    private string applicationCertificateThumbprintField;
    
    private string trustedCertificateStoreField;

    private string issuerCertificateStoreField;
    
    private bool disableIncludeChainsField;
    
    private uint maxSecureChannelCountField;

    private CertificateConfiguration certificateConfigurationField;
    
    private string endpointUrlField;

    public EndpointConfiguration() {
        this.disableNoSecurityField = false;
        this.enableSignOnlyField = false;
        this.disableSignAndEncryptField = false;
        this.enableXmlEncodingField = false;
        this.disableIncludeChainsField = false;
        this.maxSecureChannelCountField = 0;
    }
    
    public string NetworkInterface {
        get {
            return this.networkInterfaceField;
        }
        set {
            this.networkInterfaceField = value;
        }
    }
    
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool DisableNoSecurity {
        get {
            return this.disableNoSecurityField;
        }
        set {
            this.disableNoSecurityField = value;
        }
    }
    
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool EnableSignOnly {
        get {
            return this.enableSignOnlyField;
        }
        set {
            this.enableSignOnlyField = value;
        }
    }
    
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool DisableSignAndEncrypt {
        get {
            return this.disableSignAndEncryptField;
        }
        set {
            this.disableSignAndEncryptField = value;
        }
    }
    
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool EnableXmlEncoding {
        get {
            return this.enableXmlEncodingField;
        }
        set {
            this.enableXmlEncodingField = value;
        }
    }

    public string ApplicationCertificateStore {
        get {
            return this.applicationCertificateStoreField;
        }
        set {
            this.applicationCertificateStoreField = value;
        }
    }
    
    public string ApplicationCertificateSubjectName {
        get {
            return this.applicationCertificateSubjectNameField;
        }
        set {
            this.applicationCertificateSubjectNameField = value;
        }
    }
    
    public string ApplicationCertificateThumbprint {
        get {
            return this.applicationCertificateThumbprintField;
        }
        set {
            this.applicationCertificateThumbprintField = value;
        }
    }
    
    public string TrustedCertificateStore {
        get {
            return this.trustedCertificateStoreField;
        }
        set {
            this.trustedCertificateStoreField = value;
        }
    }
    
    public string IssuerCertificateStore {
        get {
            return this.issuerCertificateStoreField;
        }
        set {
            this.issuerCertificateStoreField = value;
        }
    }
    
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool DisableIncludeChains {
        get {
            return this.disableIncludeChainsField;
        }
        set {
            this.disableIncludeChainsField = value;
        }
    }
    
    [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
    public uint MaxSecureChannelCount {
        get {
            return this.maxSecureChannelCountField;
        }
        set {
            this.maxSecureChannelCountField = value;
        }
    }

    public CertificateConfiguration CertificateConfiguration {
        get {
            return this.certificateConfigurationField;
        }
        set {
            this.certificateConfigurationField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string EndpointUrl {
        get {
            return this.endpointUrlField;
        }
        set {
            this.endpointUrlField = value;
        }
    }

    /// <summary>
    /// Returns a copy whose settings can be changed without changing this one.
    /// </summary>
    public object Clone() {
        return this.MemberwiseClone();
    }
}
}
