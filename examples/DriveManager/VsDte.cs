using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays Visual Studio's automation object (DTE) for the drive manager package: one solution with its projects,
    /// each with the hierarchy that shows it in Solution Explorer; properties kept by category and page; the commands
    /// it is asked to run, kept in order. What the package does not reach answers null.
    /// </summary>
    public class VsDte : EnvDTE.DTE, EnvDTE80.DTE2
    {
        /// <summary>
        /// Keys are "category\page" compared ignoring case, so "environment\projectsandsolution"
        /// finds the same list.
        /// </summary>
        private readonly Dictionary<string, DteProperties> properties = new Dictionary<string, DteProperties>(StringComparer.OrdinalIgnoreCase);

        public VsDte()
        {
            Solution = new VsSolution(this);
            // This value is preset because reading a name that was never set makes
            // DteProperties.Item throw.
            Properties("Environment", "ProjectsAndSolution").Set("TrackFileSelectionInExplorer", false);
        }

        public VsSolution Solution { get; }

        /// <summary>The commands run (name and arguments), in order.</summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>
        /// The COM-style accessor goes through Properties, so both ways share the same lists.
        /// </summary>
        public EnvDTE.Properties get_Properties(string Category, string Page) => Properties(Category, Page);

        public DteProperties Properties(string category, string page)
        {
            // The first request for a category and page creates an empty list. Later requests
            // return that same object, so values set on it are kept.
            if (!properties.TryGetValue(category + "\\" + page, out var list)) properties.Add(category + "\\" + page, list = new DteProperties(this));
            return list;
        }

        /// <summary>
        /// Name and arguments are joined by a space and trimmed, so empty arguments record just the
        /// name.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs) => Commands.Add((CommandName + " " + CommandArgs).Trim());

        public string Version => "17.0";
        public string Name => "Microsoft Visual Studio";
        public EnvDTE.DTE DTE => this;
        public EnvDTE.DTE Application => this;
        public bool SuppressUI { get; set; }
        public bool UserControl { get; set; }
        public EnvDTE.vsDisplay DisplayMode { get; set; }
        EnvDTE.Solution EnvDTE.DTE.Solution => Solution;
        EnvDTE.Solution EnvDTE80.DTE2.Solution => Solution;

        public string FileName => null;
        public object CommandBars => null;
        public EnvDTE.Windows Windows => null;
        public EnvDTE.Events Events => null;
        public EnvDTE.AddIns AddIns => null;
        public EnvDTE.Window MainWindow => null;
        public EnvDTE.Window ActiveWindow => null;
        /// <summary>
        /// Both interfaces' command collections answer null. The public Commands property holds the
        /// commands that were run.
        /// </summary>
        EnvDTE.Commands EnvDTE.DTE.Commands => null;
        EnvDTE.Commands EnvDTE80.DTE2.Commands => null;
        public EnvDTE.SelectedItems SelectedItems => null;
        public string CommandLineArguments => string.Empty;
        public bool get_IsOpenFile(string ViewKind, string FileName) => false;
        public int LocaleID => 1033;
        public EnvDTE.WindowConfigurations WindowConfigurations => null;
        public EnvDTE.Documents Documents => null;
        public EnvDTE.Document ActiveDocument => null;
        public EnvDTE.Globals Globals => null;
        public EnvDTE.StatusBar StatusBar => null;
        public string FullName => null;
        public EnvDTE.ObjectExtenders ObjectExtenders => null;
        public EnvDTE.Find Find => null;
        public EnvDTE.vsIDEMode Mode => EnvDTE.vsIDEMode.vsIDEModeDesign;
        public EnvDTE.ItemOperations ItemOperations => null;
        public EnvDTE.UndoContext UndoContext => null;
        public EnvDTE.Macros Macros => null;
        public object ActiveSolutionProjects => null;
        public EnvDTE.DTE MacrosIDE => null;
        public string RegistryRoot => null;
        public EnvDTE.ContextAttributes ContextAttributes => null;
        public EnvDTE.SourceControl SourceControl => null;
        public EnvDTE.Debugger Debugger => null;
        public string Edition => null;
        public EnvDTE80.ToolWindows ToolWindows => null;
        public void Quit() { }
        public object GetObject(string Name) => null;
        public EnvDTE.Window OpenFile(string ViewKind, string FileName) => null;
        /// <summary>
        /// Wizards always report failure.
        /// </summary>
        public EnvDTE.wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) => EnvDTE.wizardResult.wizardResultFailure;
        public string SatelliteDllPath(string Path, string Name) => null;
        public uint GetThemeColor(EnvDTE80.vsThemeColors Element) => 0;
    }

    /// <summary>The solution and its projects (1-based, by index or by unique name), each with its hierarchy.</summary>
    public class VsSolution : EnvDTE.Solution, EnvDTE.Projects
    {
        private readonly VsDte dte;
        /// <summary>
        /// The list keeps the order projects were added, which Item's 1-based index follows.
        /// </summary>
        private readonly List<KeyValuePair<EnvDTE.Project, IVsHierarchy>> projects = new List<KeyValuePair<EnvDTE.Project, IVsHierarchy>>();

        public VsSolution(VsDte dte)
        {
            this.dte = dte;
            Properties = new DteProperties(dte);
        }

        public DteProperties Properties { get; }
        EnvDTE.Properties EnvDTE._Solution.Properties => Properties;
        EnvDTE.Properties EnvDTE.Projects.Properties => Properties;

        /// <summary>Opens a solution of this name (its projects are added after).</summary>
        public void Create(string Destination, string Name)
        {
            // Closing first drops the projects and the path of any earlier solution.
            Close(false);
            Properties.Set("Name", Name);
            // A null destination gives just "<Name>.sln". On Windows, "out" and "Axes" give
            // "out\Axes.sln".
            FullName = System.IO.Path.Combine(Destination ?? string.Empty, Name + ".sln");
        }

        public void Add(EnvDTE.Project project, IVsHierarchy hierarchy) => projects.Add(new KeyValuePair<EnvDTE.Project, IVsHierarchy>(project, hierarchy));

        /// <summary>The hierarchy of the project of this unique name, or null.</summary>
        public IVsHierarchy HierarchyOf(string uniqueName) => projects.FirstOrDefault(p => p.Key.UniqueName == uniqueName).Value;

        /// <summary>
        /// Nothing is saved. Closing empties the project list and clears FullName, so IsOpen turns
        /// false.
        /// </summary>
        public void Close(bool SaveFirst)
        {
            projects.Clear();
            FullName = null;
        }

        /// <summary>
        /// Every entry holding this same project object is removed.
        /// </summary>
        public void Remove(EnvDTE.Project proj) => projects.RemoveAll(p => p.Key == proj);

        /// <summary>
        /// An int index is 1-based, so 0 or anything above Count throws. A string matches the
        /// unique name or the name, and an unmatched string returns null. Any other index type
        /// fails the string cast.
        /// </summary>
        public EnvDTE.Project Item(object index) => index is int i ? projects[i - 1].Key : projects.FirstOrDefault(p => p.Key.UniqueName == (string)index || p.Key.Name == (string)index).Key;

        public int Count => projects.Count;
        public IEnumerator GetEnumerator() => projects.Select(p => p.Key).GetEnumerator();
        public EnvDTE.Projects Projects => this;
        public string FullName { get; private set; }
        public string FileName => FullName;
        /// <summary>
        /// Create and Open set FullName and Close clears it, so this follows them.
        /// </summary>
        public bool IsOpen => FullName != null;
        public EnvDTE.DTE DTE => dte;
        public EnvDTE.DTE Parent => dte;
        public string Kind => null;
        public bool IsDirty { get; set; }
        public bool Saved { get; set; } = true;

        public string get_TemplatePath(string ProjectType) => null;
        public EnvDTE.Globals Globals => null;
        public EnvDTE.AddIns AddIns => null;
        public object get_Extender(string ExtenderName) => null;
        public object ExtenderNames => new object[0];
        public string ExtenderCATID => string.Empty;
        public EnvDTE.SolutionBuild SolutionBuild => null;
        public void SaveAs(string FileName) { }
        public EnvDTE.Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) => null;
        public EnvDTE.Project AddFromFile(string FileName, bool Exclusive) => null;
        /// <summary>
        /// Only the path is recorded. No projects are loaded.
        /// </summary>
        public void Open(string FileName) => FullName = FileName;
        public EnvDTE.ProjectItem FindProjectItem(string FileName) => null;
        public string ProjectItemsTemplatePath(string ProjectKind) => null;
    }

    /// <summary>Named values, as a category of the DTE's properties or a solution's properties.</summary>
    public class DteProperties : EnvDTE.Properties
    {
        private readonly List<DteProperty> list = new List<DteProperty>();

        public DteProperties(EnvDTE.DTE dte)
        {
            DTE = dte;
        }

        public void Set(string name, object value)
        {
            // Names are compared ordinally and are case-sensitive, unlike the category keys.
            // Setting an existing name replaces its value and keeps its position.
            var property = list.FirstOrDefault(p => p.Name == name);
            if (property == null) list.Add(property = new DteProperty(this, name));
            property.Value = value;
        }

        /// <summary>
        /// An int index is 1-based. An unknown name throws ArgumentException instead of returning
        /// null.
        /// </summary>
        public EnvDTE.Property Item(object index) => index is int i ? list[i - 1] : list.FirstOrDefault(p => p.Name == (string)index) ?? throw new ArgumentException("no property " + index);

        public object Application => DTE;
        public object Parent => DTE;
        public int Count => list.Count;
        public EnvDTE.DTE DTE { get; }
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>
    /// A single named value. The indexed accessors ignore their indices and read or write that same
    /// value.
    /// </summary>
    public class DteProperty : EnvDTE.Property
    {
        private readonly DteProperties properties;

        public DteProperty(DteProperties properties, string name)
        {
            this.properties = properties;
            Name = name;
        }

        public string Name { get; }
        public object Value { get; set; }
        /// <summary>
        /// let_Value and Object are other ways to reach the same Value.
        /// </summary>
        public void let_Value(object lppvReturn) => Value = lppvReturn;
        public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) => Value;
        public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) => Value = Val;
        public short NumIndices => 0;
        public object Application => properties.DTE;
        public EnvDTE.Properties Parent => properties;
        public EnvDTE.Properties Collection => properties;
        public object Object { get => Value; set => Value = value; }
        public EnvDTE.DTE DTE => properties.DTE;
    }
}
