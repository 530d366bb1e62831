/*
 * Gives the base ConfigProvider fixed answers for the Configuration and Platform names of a
 * TwinCAT project, drawn from hard-coded string constants.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.VisualStudio.Project;

namespace Privalix.TwinCAT.VS
{
    /// <summary>
    /// Provide Configuration and Platform constants
    /// </summary>
    public abstract class TcConfigProvider : ConfigProvider
    {
        protected internal const string Tc32Platform = "TwinCAT RT (x86)";
        protected internal const string Tc64Platform = "TwinCAT RT (x64)";
        protected internal const string TcArmPlatform = "TwinCAT CE7 (ARMV7)";
        protected internal const string TcArmT2Platform = "TwinCAT OS (ARMT2)";
        protected internal const string ReleaseConfig = "Release";
        protected internal const string DebugConfig = "Debug";

        protected TcConfigProvider(ProjectNode iecProject)
            : base(iecProject)
        {
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively. "Configuration" yields Release then
        /// Debug, and "Platform" yields the x86, x64, ARMV7 and ARMT2 names in that order. Any
        /// other name yields an empty array rather than null.
        /// </summary>
        protected override string[] GetPropertiesConditionedOn(string constant)
        {
            List<string> result = null;

            if (constant == "Configuration")
            {
                result = new List<string>(new string[] { ReleaseConfig, DebugConfig });
            }

            if (constant == "Platform")
            {
                result = new List<string>(new string[] { Tc32Platform, Tc64Platform, TcArmPlatform, TcArmT2Platform });
            }

            if (result != null)
                return result.ToArray();

            return new string[0];
        }
    }
}
