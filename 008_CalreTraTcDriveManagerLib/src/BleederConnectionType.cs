namespace CalreTra.TcDriveManagerLib {
    
    
    /// <remarks/>
    public enum BleederConnectionType {
        
        /// <remarks/>
        Unknown = 0,
        
        /// <remarks/>
        NoBleeder = 1,
        
        /// <remarks/>
        InternalBleederOnly = 2,
        
        /// <remarks/>
        ExternalBleederOnly = 4,
        
        /// <remarks/>
        InternalAndExternalBleeder = 6,
        
        /// <remarks/>
        InternalOrExternalBleeder = 8,
    }
}
