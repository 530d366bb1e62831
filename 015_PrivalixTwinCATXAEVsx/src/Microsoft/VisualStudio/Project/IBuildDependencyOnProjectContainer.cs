/*
 * COM-visible contract for a container of nested projects: a flag for building them as well, plus
 * their hierarchies for use as build dependencies.
 */
using System;

using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true), CLSCompliant(false)]
    public interface IBuildDependencyOnProjectContainer
    {
        bool BuildNestedProjectsOnBuild { get; set; }

        IVsHierarchy[] EnumNestedHierachiesForBuildDependency();
    }
}
