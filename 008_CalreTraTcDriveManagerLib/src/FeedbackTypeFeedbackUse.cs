namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum FeedbackTypeFeedbackUse {
        
        /// <remarks/>
        Commutation,
        
        /// <remarks/>
        Feedback2,
        
        /// <remarks/>
        External,
        // Names of the drive manager's pages that no member above stands for.
        any_function,
        Feedback_UseAll,
    }
}
