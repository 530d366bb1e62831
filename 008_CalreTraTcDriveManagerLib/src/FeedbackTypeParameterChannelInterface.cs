namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum FeedbackTypeParameterChannelInterface {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("No interface ")]
        Nointerface,
        
        /// <remarks/>
        BiSS,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("EnDat2.1")]
        EnDat21,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("EnDat2.2")]
        EnDat22,
        
        /// <remarks/>
        Hiperface,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("BiSS (C mode)")]
        BiSSCmode,
        
        /// <remarks/>
        Resolver,
        
        /// <remarks/>
        MES,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Electrical analog commutation channel (Sin Sin120degree)")]
        ElectricalanalogcommutationchannelSinSin120degree,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Digital commutation channel")]
        Digitalcommutationchannel,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Mechanical analog commutation channel (Cos Sin)")]
        MechanicalanalogcommutationchannelCosSinus,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Electrical analog  commutation channel (Cos Sin)")]
        ElectricalanalogcommutationchannelCosSin

    }
}
