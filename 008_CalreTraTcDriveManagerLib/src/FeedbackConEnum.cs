namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    public enum FeedbackConEnum {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0: Motor wire")]
        Item0Motorwire,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1: Feedback wire")]
        Item1Feedbackwire,
    }
}
