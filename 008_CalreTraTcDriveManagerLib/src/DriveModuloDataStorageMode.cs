namespace CalreTra.TcDriveManagerLib {
    
    
    /// <remarks/>
    public enum DriveModuloDataStorageMode {
        
        /// <remarks/>
        Disabled,
        
        /// <remarks/>
        Feedback1,
        
        /// <remarks/>
        Feedback2,
        // Names of the drive manager's pages that no member above stands for.
        Function,
        Function_without_It_required,
        any_Function,
    }
}
