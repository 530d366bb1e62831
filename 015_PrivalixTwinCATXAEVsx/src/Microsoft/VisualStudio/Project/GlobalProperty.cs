/*
 * Names global properties covering the solution's location, the configuration, the platform, code
 * analysis and flags for builds inside the IDE.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum GlobalProperty
    {
       BuildingInsideVisualStudio,
       DevEnvDir,
       SolutionName,
       SolutionFileName,
       SolutionPath,
       SolutionDir,
       SolutionExt,
       FxCopDir,
       VSIDEResolvedNonMSBuildProjectOutputs,
       Configuration,
       Platform,
       RunCodeAnalysisOnce,
       VisualStudioStyleErrors
    }
}
