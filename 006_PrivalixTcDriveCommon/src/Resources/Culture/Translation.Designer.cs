namespace Privalix.TcDriveCommon.Resources.Culture {
    /// <summary>
    /// The string table of the common library (Translation.resx); its culture is set by the
    /// culture helper.
    /// </summary>
    public class Translation {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Translation() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Privalix.TcDriveCommon.Resources.Culture.Translation", typeof(Translation).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
