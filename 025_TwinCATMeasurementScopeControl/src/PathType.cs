using System.Runtime.InteropServices;


namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Kinds of paths
    /// </summary>
    public enum PathType
    {
        /// <summary>
        /// None 
        /// </summary>
        None = 0,
        /// <summary>
        /// The ALY file
        /// </summary>
        [ComVisible(false)]
        AlyFile,
        /// <summary>
        /// The ALY Filedirectory
        /// </summary>
        [ComVisible(false)]
        AlyFileDirectory,
        /// <summary>
        /// The SVDX
        /// </summary>
        [ComVisible(false)]
        SVDX,
        /// <summary>
        /// The CSV file
        /// </summary>
        [ComVisible(false)]
        CSV,
    }
}
