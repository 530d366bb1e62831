/*
 * Tags entries of the build property page; its only member names the output path setting.
 */
using System.Windows.Forms;

 
using VSLangProj;
using System.ComponentModel.Design;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;

namespace Microsoft.VisualStudio.Project
{
    internal enum BuildPropertyPageTag
    {
        OutputPath,
    }
}
