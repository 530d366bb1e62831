namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum HardwareEnableTypeDisableReaction {
        
        /// <remarks/>
        TorqueOff,
        
        /// <remarks/>
        SlowDownToConfigedValue,
        
        /// <remarks/>
        EmergencyRamp,
        
        /// <remarks/>
        HaltRamp,
        
        /// <remarks/>
        ClosedLoopRamp,
        // Names of the drive manager's pages that no member above stands for.
        None,
    }
}
