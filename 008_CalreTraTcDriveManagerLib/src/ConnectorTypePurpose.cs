namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum ConnectorTypePurpose {
        
        /// <remarks/>
        FeedbackEncoder,
        
        /// <remarks/>
        FeedbackResolver,
        
        /// <remarks/>
        OptionalSafty,
        
        /// <remarks/>
        OptionalFeedback,
        
        /// <remarks/>
        MotorSensor,
        
        /// <remarks/>
        MotorPower,
        
        /// <remarks/>
        CommunicationInput,
        
        /// <remarks/>
        CommunicationOuput,
        
        /// <remarks/>
        DigitalIOs,
    }
}
