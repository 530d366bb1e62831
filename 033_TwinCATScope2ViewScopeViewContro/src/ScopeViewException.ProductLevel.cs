/*
 * Both exceptions derive from ScopeViewException and hold no state of their own; each constructor
 * builds a fixed English message with string.Format and passes it to the base constructor.
 */
namespace TwinCAT.Scope2.View.ScopeViewControlLib {
    public class ScopeInvalidProductLevel : ScopeViewException {
        
        /// <summary>
        /// The enum values are formatted by their names; the message puts the required level before
        /// the current one, though the parameters arrive current first.
        /// </summary>
        public ScopeInvalidProductLevel(TwinCAT.Scope2.Communications.Scope2ProductLevel actual, TwinCAT.Scope2.Communications.Scope2ProductLevel requiered, string requestedFeature) : 
                base(string.Format("A feature is denied: \'{0}\'. A level of \'{1}\' is required; current level is \'{2}\'. Activate a " +
                            "TE130X-license in the current TwinCAT project.", requestedFeature, requiered, actual)) {
        }
        
        /// <summary>
        /// Builds the same message text from level names the caller already holds as strings.
        /// </summary>
        public ScopeInvalidProductLevel(string actual, string requiered, string requestedFeature) : 
                base(string.Format("A feature is denied: \'{0}\'. A level of \'{1}\' is required; current level is \'{2}\'. Activate a " +
                            "TE130X-license in the current TwinCAT project.", requestedFeature, requiered, actual)) {
        }
    }
    
    
    public class ScopeUnkownProductVersionException : ScopeViewException {
        
        /// <summary>
        /// Takes no arguments, so every instance carries the same message.
        /// </summary>
        public ScopeUnkownProductVersionException() : 
                base(string.Format("It is not possible to determine a product-level for {0}. Please try to reinstall and try " +
                            "again.", "TwinCAT Scope2")) {
        }
    }
}
