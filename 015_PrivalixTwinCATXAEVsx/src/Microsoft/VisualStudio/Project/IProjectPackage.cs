/*
 * COM-visible package contract whose only member is a read-only product user context string.
 */
using System;

using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true), CLSCompliant(false)]
    public interface IProjectPackage
    {
        string ProductUserContext { get; }

    }
}
