namespace CalreTra.TcDriveManagerLib {
    
    
    /// <remarks/>
    public enum DisplayMode {
        
        /// <remarks/>
        DictDefined = 0,
        
        /// <remarks/>
        Dec = 1,
        
        /// <remarks/>
        Hex = 2,
        
        /// <remarks/>
        DecAndHex = 3,
    }
}
