namespace CalreTra.TcDriveManagerLib {
    
    
    /// <remarks/>
    public enum DriveModuloDataStorageMode {
        
        /// <remarks/>
        Disabled,
        
        /// <remarks/>
        Feedback1,
        
        /// <remarks/>
        Feedback2,
    }
}
