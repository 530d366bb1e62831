using System;

using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Describes build dependency containers, e.g. References or Nested Project references
    /// </summary>
    [ComVisible(true), CLSCompliant(false)]
    public interface IBuildDependencyUpdate
    {
        /// <summary>
        /// Current dependencies come as an array. AddBuildDependency and RemoveBuildDependency are
        /// the members that change them.
        /// </summary>
        IVsBuildDependency[] BuildDependencies { get; }
        void AddBuildDependency(IVsBuildDependency dependency);
        void RemoveBuildDependency(IVsBuildDependency dependency);
    }
}
