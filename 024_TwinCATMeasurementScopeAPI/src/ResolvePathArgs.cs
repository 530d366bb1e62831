using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Resolve path args.
    /// </summary>
    public class ResolvePathArgs : EventArgs
    {
        /// <summary>
        /// Resolve path args.
        /// </summary>
        /// <param name="path">The path to resolve</param>
        public ResolvePathArgs(string path)
        {
            // Path is read only; a handler reports the result through ResolvedPath, which stays
            // null when unresolved.
            Path = path;
        }

        /// <summary>
        /// The path to resolve.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The resolved path.
        /// </summary>
        public string ResolvedPath { get; set; }


    }
}
