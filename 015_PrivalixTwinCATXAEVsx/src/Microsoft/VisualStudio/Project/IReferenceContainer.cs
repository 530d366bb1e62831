/*
 * COM-visible container of ReferenceNode items: it lists them, adds one from component selector
 * data, and loads them from an MSBuild evaluation project.
 */
using System.Collections.Generic;

using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell.Interop;

using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public interface IReferenceContainer
    {
        IList<ReferenceNode> EnumReferences();
        ReferenceNode AddReferenceFromSelectorData(VSCOMPONENTSELECTORDATA selectorData);
        void LoadReferencesFromBuildProject(Microsoft.Build.Evaluation.Project buildProject);
    }
}
