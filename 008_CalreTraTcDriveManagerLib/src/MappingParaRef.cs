namespace CalreTra.TcDriveManagerLib {
    using System;

    /// <summary>
    /// CoE parameter reference
    /// </summary>
    public class CoEMappingParaRef : IMappingParaRef {

        /// <summary>
        /// CoE index
        /// </summary>
        public int Index {get; set;}

        /// <summary>
        /// CoE sub index
        /// </summary>
        public int SubIndex {get; set;}

        /// <summary>
        /// Default constructor
        /// </summary>
        public CoEMappingParaRef() {
        }
    }

    /// <summary>
    /// SoE parameter reference
    /// </summary>
    public class SoEMappingParaRef : IMappingParaRef {

        /// <summary>
        /// Default constructor
        /// </summary>
        public SoEMappingParaRef() {
            // Starts the sub item path empty rather than null so callers can use it without a null
            // check.
            this.SubItemPath = string.Empty;
        }

        /// <summary>
        /// SoE index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// SoE sub index
        /// </summary>
        public string SubItemPath { get; set; }
    }
}
