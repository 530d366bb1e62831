// Stand-in for the configurations of Microsoft's MPF for projects (Microsoft.VisualStudio.Project):
// the configuration provider offers the configuration and platform names of the project file's
// '$(Configuration)|$(Platform)' conditions and one ProjectConfig per pair; a configuration's
// properties are those of its condition group.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class ConfigProvider : IVsCfgProvider2, IVsProjectCfgProvider
    {
        private readonly Dictionary<string, ProjectConfig> configs = new Dictionary<string, ProjectConfig>(StringComparer.OrdinalIgnoreCase);

        public ConfigProvider(ProjectNode manager)
        {
            ProjectMgr = manager;
        }

        public ProjectNode ProjectMgr { get; }

        protected virtual ProjectConfig CreateProjectConfiguration(string configName, string platName) =>
            new ProjectConfig(ProjectMgr, configName, platName);

        /// <summary>The values that the project's condition groups give the constant ("Configuration"
        /// or "Platform"), in file order.</summary>
        protected virtual string[] GetPropertiesConditionedOn(string constant)
        {
            int part = constant == "Configuration" ? 0 : constant == "Platform" ? 1 : -1;
            if (part < 0) return new string[0];
            return ProjectMgr.ConfigurationGroups.Keys.Select(k => k.Split('|')).Where(k => k.Length > part)
                .Select(k => k[part]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public int GetCfgNames(uint celt, string[] names, uint[] actual) => Fill(GetPropertiesConditionedOn("Configuration"), celt, names, actual);

        public int GetPlatformNames(uint celt, string[] names, uint[] actual) => Fill(GetPropertiesConditionedOn("Platform"), celt, names, actual);

        public int GetSupportedPlatformNames(uint celt, string[] names, uint[] actual) => GetPlatformNames(celt, names, actual);

        /// <summary>The configuration of the pair, made once.</summary>
        public int GetCfgOfName(string cfgName, string platformName, out IVsCfg cfg)
        {
            string key = cfgName + "|" + platformName;
            if (!configs.TryGetValue(key, out var config))
                configs[key] = config = CreateProjectConfiguration(cfgName, platformName);
            cfg = config;
            return VSConstants.S_OK;
        }

        /// <summary>Every configuration name with every platform name.</summary>
        public int GetCfgs(uint celt, IVsCfg[] cfgs, uint[] actual, uint[] flags)
        {
            var all = new List<IVsCfg>();
            foreach (var c in GetPropertiesConditionedOn("Configuration"))
                foreach (var p in GetPropertiesConditionedOn("Platform"))
                {
                    GetCfgOfName(c, p, out var cfg);
                    all.Add(cfg);
                }
            return Fill(all.ToArray(), celt, cfgs, actual);
        }

        /// <summary>
        /// Adding, deleting and renaming configurations and platforms answer E_NOTIMPL in this
        /// stub; MPF edits the project file's condition groups for them.
        /// </summary>
        public int AddCfgsOfCfgName(string cfgName, string cloneCfgName, int fPrivate) => VSConstants.E_NOTIMPL;

        public int DeleteCfgsOfCfgName(string cfgName) => VSConstants.E_NOTIMPL;

        public int RenameCfgsOfCfgName(string oldName, string newName) => VSConstants.E_NOTIMPL;

        public int AddCfgsOfPlatformName(string platformName, string clonePlatformName) => VSConstants.E_NOTIMPL;

        public int DeleteCfgsOfPlatformName(string platformName) => VSConstants.E_NOTIMPL;

        public int GetCfgProviderProperty(int propid, out object value)
        {
            value = null;
            return VSConstants.E_NOTIMPL;
        }

        public int AdviseCfgProviderEvents(IVsCfgProviderEvents events, out uint cookie)
        {
            cookie = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int UnadviseCfgProviderEvents(uint cookie) => VSConstants.E_NOTIMPL;

        public int OpenProjectCfg(string canonicalName, out IVsProjectCfg cfg)
        {
            var parts = canonicalName.Split('|');
            int hr = GetCfgOfName(parts[0], parts.Length > 1 ? parts[1] : string.Empty, out var c);
            cfg = (IVsProjectCfg)c;
            return hr;
        }

        public int get_UsesIndependentConfigurations(out int uses)
        {
            uses = 1;
            return VSConstants.S_OK;
        }

        /// <summary>With celt 0 only the count is given (COM enumeration).</summary>
        private static int Fill<T>(T[] values, uint celt, T[] target, uint[] actual)
        {
            if (celt == 0 || target == null)
            {
                if (actual != null && actual.Length > 0) actual[0] = (uint)values.Length;
                return VSConstants.S_OK;
            }
            int n = Math.Min(values.Length, (int)Math.Min(celt, (uint)target.Length));
            Array.Copy(values, target, n);
            if (actual != null && actual.Length > 0) actual[0] = (uint)n;
            return VSConstants.S_OK;
        }
    }

    public class ProjectConfig : IVsCfg, IVsProjectCfg
    {
        public ProjectConfig(ProjectNode project, string configuration, string platform)
        {
            ProjectMgr = project;
            ConfigName = configuration;
            PlatformName = platform;
        }

        public ProjectNode ProjectMgr { get; }

        public string ConfigName { get; }

        public string PlatformName { get; }

        public string DisplayName => ConfigName + "|" + PlatformName;

        /// <summary>The property of this configuration's condition group, or null.</summary>
        public virtual string GetConfigurationProperty(string propertyName, bool resetCache) =>
            ProjectMgr.Group(DisplayName).TryGetValue(propertyName, out var value) ? ProjectMgr.Expand(value) : null;

        /// <summary>
        /// Reading a property looks only in this configuration's condition group, unlike MPF, which
        /// evaluates the whole project for the configuration and so also sees values set outside
        /// the group.
        /// </summary>
        public virtual void SetConfigurationProperty(string propertyName, string propertyValue)
        {
            ProjectMgr.Group(DisplayName)[propertyName] = propertyValue;
            ProjectMgr.IsDirty = true;
        }

        public int get_DisplayName(out string name)
        {
            name = DisplayName;
            return VSConstants.S_OK;
        }

        public int get_IsDebugOnly(out int debugOnly)
        {
            debugOnly = 0;
            return VSConstants.S_OK;
        }

        public int get_IsReleaseOnly(out int releaseOnly)
        {
            releaseOnly = 0;
            return VSConstants.S_OK;
        }

        public int EnumOutputs(out IVsEnumOutputs outputs)
        {
            outputs = null;
            return VSConstants.E_NOTIMPL;
        }

        public int OpenOutput(string outputCanonicalName, out IVsOutput output)
        {
            output = null;
            return VSConstants.E_NOTIMPL;
        }

        public int get_ProjectCfgProvider(out IVsProjectCfgProvider provider)
        {
            provider = ProjectMgr.ConfigProvider;
            return VSConstants.S_OK;
        }

        /// <summary>No build engine stands behind this stand-in, so a project has nothing to build.</summary>
        public virtual int get_BuildableProjectCfg(out IVsBuildableProjectCfg pb)
        {
            pb = null;
            return VSConstants.E_NOTIMPL;
        }

        public int get_CanonicalName(out string name) => get_DisplayName(out name);

        public int get_Platform(out Guid platform)
        {
            platform = Guid.Empty;
            return VSConstants.E_NOTIMPL;
        }

        public int get_IsPackaged(out int packaged)
        {
            packaged = 0;
            return VSConstants.S_OK;
        }

        public int get_IsSpecifyingOutputSupported(out int supported)
        {
            supported = 0;
            return VSConstants.S_OK;
        }

        public int get_TargetCodePage(out uint codePage)
        {
            codePage = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int get_UpdateSequenceNumber(OLE.Interop.ULARGE_INTEGER[] usn) => VSConstants.E_NOTIMPL;

        public int get_RootURL(out string rootUrl)
        {
            rootUrl = ProjectMgr.ProjectFolder;
            return VSConstants.S_OK;
        }
    }
}
