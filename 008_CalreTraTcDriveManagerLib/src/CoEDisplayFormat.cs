namespace CalreTra.TcDriveManagerLib {
    
    
    /// <remarks/>
    public enum CoEDisplayFormat {
        
        /// <remarks/>
        Bin = 0,
        
        /// <remarks/>
        Unsigned = 1,
        
        /// <remarks/>
        Signed = 2,
        
        /// <remarks/>
        Hex = 3,
        
        /// <remarks/>
        ASCII = 4,
        
        /// <remarks/>
        Float = 5,
        
        /// <remarks/>
        Bytearr = 6,
    }
}
