namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum FeedbackTypeReferenceIndex {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("No reference index")]
        Noreferenceindex,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Rotation one reference index per rotation")]
        Rotationonereferenceindexperrotation,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Linear one reference index")]
        Linearonereferenceindex,
    }
}
