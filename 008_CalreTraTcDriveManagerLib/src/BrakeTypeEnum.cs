namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    public enum BrakeTypeEnum {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0x00: no brake")]
        Item0x00nobrake,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0x01: holding brake")]
        Item0x01holdingbrake,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0x02: operating brake")]
        Item0x02operatingbrake,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0x03: Safety brake")]
        Item0x03Safetybrake,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0xff: inverted holding brake")]
        Item0xffinvertedholdingbrake,
    }
}
