/*
 * COM-visible configuration properties with a fixed interface GUID, exposing an output path that
 * can be read and written.
 */
using System;

using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true), Guid("21f73a8f-91d7-4085-9d4f-c48ee235ee5b")]
    public interface IProjectConfigProperties
    {
        string OutputPath
        {
            get;
            set;
        }

    }
}
