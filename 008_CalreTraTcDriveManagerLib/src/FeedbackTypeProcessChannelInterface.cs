namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum FeedbackTypeProcessChannelInterface {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("No interface")]
        Nointerface,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Sine cosine 1Vpp")]
        Sinuscosinus1Vpp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Incremental TTL 5V")]
        IncrementalTTL5V,
        
        /// <remarks/>
        Resolver,
        
        /// <remarks/>
        MES,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Digital Interface")]
        DigitalInterface,
    }
}
