// Stand-in for helpers of Microsoft's MPF for projects (Microsoft.VisualStudio.Project): the
// automation scope, the document tracker, the hierarchy window lookup, menu guids, project file
// event arguments, the converters of the page enums and the string resources of the build page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>Brackets an automation call: the host's extensibility service is told that an
    /// automation function runs until the scope is disposed (nothing when there is no such service).</summary>
    public class AutomationScope : IDisposable
    {
        private IVsExtensibility3 extensibility;

        public AutomationScope(IServiceProvider provider)
        {
            extensibility = provider?.GetService(typeof(EnvDTE.IVsExtensibility)) as IVsExtensibility3;
            extensibility?.EnterAutomationFunction();
        }

        public void Dispose()
        {
            extensibility?.ExitAutomationFunction();
            extensibility = null;
        }
    }

    /// <summary>Asks the host's document trackers (SVsTrackProjectDocuments) before a file is renamed
    /// and tells them after; without trackers every rename is allowed.</summary>
    public class TrackDocumentsHelper
    {
        private readonly ProjectNode project;

        public TrackDocumentsHelper(ProjectNode project)
        {
            this.project = project;
        }

        private IVsTrackProjectDocuments2 Trackers => project.Site?.GetService(typeof(SVsTrackProjectDocuments)) as IVsTrackProjectDocuments2;

        public bool CanRenameItem(string oldFileName, string newFileName, VSRENAMEFILEFLAGS flags)
        {
            var trackers = Trackers;
            if (trackers == null) return true;
            ErrorHandler.ThrowOnFailure(trackers.OnQueryRenameFile(project as IVsProject, oldFileName, newFileName, flags, out int ok));
            return ok != 0;
        }

        public void OnItemRenamed(string oldFileName, string newFileName, VSRENAMEFILEFLAGS flags)
        {
            Trackers?.OnAfterRenameFile(project as IVsProject, oldFileName, newFileName, flags);
        }
    }

    public static class UIHierarchyUtilities
    {
        /// <summary>The hierarchy window of the tool window (e.g. the solution explorer), found through the host's shell.</summary>
        public static IVsUIHierarchyWindow GetUIHierarchyWindow(IServiceProvider serviceProvider, Guid persistenceSlot)
        {
            var shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
            if (shell == null || ErrorHandler.Failed(shell.FindToolWindow(0, ref persistenceSlot, out IVsWindowFrame frame)) || frame == null)
                return null;
            ErrorHandler.ThrowOnFailure(frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out object view));
            return view as IVsUIHierarchyWindow;
        }
    }

    public static class VsMenus
    {
        public static readonly Guid guidVsUIHierarchyWindowCmds = VSConstants.GUID_VsUIHierarchyWindowCmds;
    }

    public class AfterProjectFileOpenedEventArgs : EventArgs
    {
        public AfterProjectFileOpenedEventArgs(bool added)
        {
            Added = added;
        }

        /// <summary>True when the project was added to the solution, false when the solution was opened.</summary>
        public bool Added { get; }
    }

    public class BeforeProjectFileClosedEventArgs : EventArgs
    {
        public BeforeProjectFileClosedEventArgs(bool removed)
        {
            Removed = removed;
        }

        /// <summary>True when the project is removed from the solution, false when the solution closes.</summary>
        public bool Removed { get; }
    }

    public class BuildActionConverter : EnumConverter
    {
        public BuildActionConverter() : base(typeof(BuildAction)) { }
    }

    public class DebugModeConverter : EnumConverter
    {
        public DebugModeConverter() : base(typeof(DebugMode)) { }
    }

    public class OutputTypeConverter : EnumConverter
    {
        public OutputTypeConverter() : base(typeof(OutputType)) { }
    }

    /// <summary>The strings of the build page, by name.</summary>
    public static class SR
    {
        public const string BuildCaption = "BuildCaption";
        public const string OutputPath = "OutputPath";
        public const string OutputPathDescription = "OutputPathDescription";

        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { BuildCaption, "Build" },
            { OutputPath, "Output Path" },
            { OutputPathDescription, "The folder of the build's output." },
        };

        /// <summary>The text of the name (the same in every culture here), or null.</summary>
        public static string GetString(string name, CultureInfo culture) => Texts.TryGetValue(name, out var text) ? text : null;
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string category) : base(category) { }

        protected override string GetLocalizedString(string value) => SR.GetString(value, CultureInfo.CurrentUICulture);
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        public SRDescriptionAttribute(string description) : base(description) { }

        public override string Description => SR.GetString(DescriptionValue, CultureInfo.CurrentUICulture) ?? DescriptionValue;
    }
}
