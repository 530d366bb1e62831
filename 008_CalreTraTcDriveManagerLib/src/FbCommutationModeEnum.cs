namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    public enum FbCommutationModeEnum {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0: Unknown")]
        Item0Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1: Feedback commutation offset")]
        Item1Feedbackcommutationoffset,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2: Commutation offset 0 deg")]
        Item2Commutationoffset0deg,
    }
}
