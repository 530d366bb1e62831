/*
 * Stores icons as files named through a fixed key table, and adapts the Visual Studio automation
 * model to the drive manager library's solution interface. ImageFileManager turns an icon into
 * bytes with IconHelper and writes it to a file, or reads the file back into an icon.
 * TcDM2DTEAdapter walks the solution's projects to list project paths by extension and to find the
 * automation object behind a given project path. Its XML write first moves the Solution Explorer
 * selection away from the affected tree item and puts it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using EnvDTE;

namespace CalreTra.TcDriveManager
{
    public static class ImageFileManager
    {
        /// <summary>
        /// Maps each key to a file name. Any key not listed gives a null path, so writeIcon and
        /// readIcon then do nothing.
        /// </summary>
        private static readonly Dictionary<string, string> files = new Dictionary<string, string>() {
            { "AxisChn", "AxisChn.data" },
            { "AxisModule1Chn", "AxisModule1Chn.data" },
            { "AxisModule2Chns", "AxisModule2Chns.data" },
        };

        /// <summary>
        /// Writes nothing when the icon is null, the key is unknown, or iconToBytes returns null.
        /// Otherwise any existing file is deleted and a new one is created holding just the icon
        /// bytes.
        /// </summary>
        public static void writeIcon(string key, Icon icon)
        {
            if (icon != null)
            {
                byte[] buffer = IconHelper.iconToBytes(icon);
                string filePath = getFilePath(key);
                if (!string.IsNullOrEmpty(filePath) && buffer != null)
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);

                    using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                    {
                        BinaryWriter writer = new BinaryWriter(fs);
                        writer.Write(buffer);
                        writer.Close();
                        fs.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the key is unknown or the file does not exist. Otherwise it converts
        /// the whole file content back with bytesToIcon.
        /// </summary>
        public static Icon readIcon(string key)
        {
            Icon icon = null;
            string filePath = getFilePath(key);
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                List<byte> buffer = new List<byte>();
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // Reads one byte at a time until ReadByte throws at the end of the stream. Any
                    // other read error also ends the loop, so the buffer keeps whatever bytes were
                    // read before it.
                    while (true)
                    {
                        try
                        {
                            buffer.Add(reader.ReadByte());
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                }
                icon = IconHelper.bytesToIcon(buffer.ToArray());
            }
            return icon;
        }

        /// <summary>
        /// Joins the fixed resource directory with the mapped name, so "AxisChn" becomes that
        /// directory plus "AxisChn.data". A null name makes ContainsKey throw, and the catch turns
        /// that into a null path.
        /// </summary>
        private static string getFilePath(string name)
        {
            try
            {
                string resPath = "C:\\TFS\\Drive\\TcDriveManagerAll\\Dev3\\TcDriveManager\\TcDriveManager\\Resources\\";
                string key = name;
                if (!files.ContainsKey(key))
                {
                    return null;
                }
                return resPath + files[key];
            }
            catch (Exception)
            {

            }
            return null;
        }
    }

    /// <summary>
    /// Every lookup walks dte.Solution.Projects, an automation collection indexed from 1 to Count.
    /// </summary>
    internal class TcDM2DTEAdapter : CalreTra.TcDriveManagerLib.ITcDM2Solution
    {
        private EnvDTE.DTE dte;

        private TcDriveManagerPackage package;

        private readonly string TcPrjExtension = ".tsproj";

        private readonly string TcMDPrjExtension = ".tcmdproj";

        /// <summary>
        /// With a null package the global settings are not initialised from the DTE options.
        /// </summary>
        public TcDM2DTEAdapter(EnvDTE.DTE dte, TcDriveManagerPackage package)
        {
            this.dte = dte;
            this.package = package;
            package?.InitGlobalSettingsWithOptions(dte);
             
        }

        public List<string> GetTcMDPrjFullPathsInSolution()
        {
            return GetTagetPrjFullPathsInSolutionWithExtension(TcMDPrjExtension);
        }

        public List<string> GetTcPrjFullPathsInSolution()
        {
            return GetTagetPrjFullPathsInSolutionWithExtension(TcPrjExtension);
        }

        /// <summary>
        /// The extension must match exactly, dot and case included. Path.GetExtension of
        /// "...\\A.tsproj" is ".tsproj", so a file ending in ".TSPROJ" is not listed. A project
        /// whose FullName throws is skipped.
        /// </summary>
        private List<string> GetTagetPrjFullPathsInSolutionWithExtension(string extension)
        {
            List<string> fullpaths = new List<string>();
            // If dte, Solution or Projects is null, the lifted comparison with null is false, and
            // an empty list is returned.
            if (dte?.Solution?.Projects?.Count >= 1)
            {
                for (int i = 1; i <= dte.Solution.Projects.Count; i++)
                {
                    var project = dte.Solution.Projects.Item(i);
                    String fullName = null;
                    try
                    {
                        fullName = project.FullName;
                        if (!String.IsNullOrEmpty(fullName) && Path.GetExtension(fullName) == extension)
                            fullpaths.Add(project.FullName);
                    }
                    catch (Exception) { }
                }
            }
            return fullpaths;
        }

        /// <summary>
        /// Compares full paths ignoring case (the third argument is true). It returns the first
        /// project whose Object implements ITcSysManager5. A project with a matching path but
        /// another object type is passed over, and null is returned if nothing matches.
        /// </summary>
        public TCatSysManagerLib.ITcSysManager5 GetTcPrjSysMan5Object(string tcPrjPath)
        {
            if (dte?.Solution?.Projects?.Count >= 1)
            {
                String fullName = null;
                for (int i = 1; i <= dte.Solution.Projects.Count; i++)
                {
                    var project = dte.Solution.Projects.Item(i);
                    fullName = null;
                    try
                    {
                        // If this read throws, fullName stays null, so the project is skipped.
                        fullName = project.FullName;
                    }
                    catch (Exception) { }
                    if (!String.IsNullOrEmpty(fullName) &&
                       String.Compare(fullName, tcPrjPath, true) == 0 &&
                       project.Object is TCatSysManagerLib.ITcSysManager5)
                        return project.Object as TCatSysManagerLib.ITcSysManager5;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetTcPrjSysMan5Object, but it requires ITcSysManager14.
        /// </summary>
        public TCatSysManagerLib.ITcSysManager14 GetTcPrjSysMan14Object(string tcPrjPath)
        {
            if (dte?.Solution?.Projects?.Count >= 1)
            {
                String fullName = null;
                for (int i = 1; i <= dte.Solution.Projects.Count; i++)
                {
                    var project = dte.Solution.Projects.Item(i);
                    fullName = null;
                    try
                    {
                        fullName = project.FullName;
                    }
                    catch (Exception) { }
                    if (!String.IsNullOrEmpty(fullName) &&
                       String.Compare(fullName, tcPrjPath, true) == 0 &&
                       project.Object is TCatSysManagerLib.ITcSysManager14)
                        return project.Object as TCatSysManagerLib.ITcSysManager14;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search again, but it requires ITcRemoteManager.
        /// </summary>
        public TCatSysManagerLib.ITcRemoteManager GetTcPrjRemoteManObject(string tcPrjPath)
        {
            if (dte?.Solution?.Projects?.Count >= 1)
            {
                String fullName = null;
                for (int i = 1; i <= dte.Solution.Projects.Count; i++)
                {
                    var project = dte.Solution.Projects.Item(i);
                    fullName = null;
                    try
                    {
                        fullName = project.FullName;
                    }
                    catch (Exception) { }
                    if (!String.IsNullOrEmpty(fullName) &&
                       String.Compare(fullName, tcPrjPath, true) == 0 &&
                       project.Object is TCatSysManagerLib.ITcRemoteManager)
                        return project.Object as TCatSysManagerLib.ITcRemoteManager;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when no DTE was supplied.
        /// </summary>
        public string GetVSShellVersion()
        {
            return dte?.Version;
        }

        /// <summary>
        /// Set by callers. EnsureConsumeXml reads it to decide whether the selection must be moved
        /// before the XML is applied.
        /// </summary>
        public TCatSysManagerLib.ITcSmTreeItem5 CurrentTcSmTreeItem
        {
            get; set;
        }

        /// <summary>
        /// Writes XML into a tree item that may be restructured, so any Solution Explorer selection
        /// on or under it is first moved to the "TIIC" item. The restore in finally runs only if
        /// that move succeeded, and the selection monitor is re-enabled only if it was actually
        /// disabled. Exceptions of the selection handling are swallowed; one from ConsumeXml
        /// reaches the caller.
        /// </summary>
        public void EnsureConsumeXml(CalreTra.TcDriveManagerLib.TcSysManager tcSysManager, CalreTra.TcDriveManagerLib.TcSmTreeItem tcSmTreeItem, String xmlStr)
        {
            bool isDM2SelctionMonitorDisabled = false;
            // Takes a snapshot so the finally block restores the item that was current on entry,
            // even if the property changes during ConsumeXml.
            var tmpCurTcSmTreeItem = CurrentTcSmTreeItem;
            bool isNeedRestoreDM2TreeItem = false;
            // Stays null unless exactly one drive node is selected, and then the later restore of
            // that node is skipped.
            string backupDM2SelItemPrjName = null;
            uint backupDM2SelItemNodeId = 0;
            try
            {
                if (tcSmTreeItem != null && !String.IsNullOrEmpty(xmlStr))
                {
                    try
                    {
                        // Captures the selection before the monitor is disabled and before
                        // anything is reselected.
                        this.GetSelectedDM2Item(ref backupDM2SelItemPrjName, ref backupDM2SelItemNodeId);
                        isDM2SelctionMonitorDisabled = this.EnDisableDM2SelectionMonitor(false);
                        if (CurrentTcSmTreeItem != null)
                        {
                            // Treats the items as overlapping when either path name contains the
                            // other as a substring. For example, a target path "P" and a current
                            // path "P" followed by more text cause the move.
                            if (CurrentTcSmTreeItem.PathName.Contains(tcSmTreeItem.PathName) ||
                               (tcSmTreeItem.PathName.Contains(CurrentTcSmTreeItem.PathName)))
                            {
                                //text item structure may be modified, change selection to TIIC in the first
                                var tmpTcSmTreeItem = tcSysManager?.GetTc3SysMan()?.LookupTreeItem("TIIC") as TCatSysManagerLib.ITcSmTreeItem5;
                                // If the "TIIC" lookup fails, no move happens,
                                // isNeedRestoreDM2TreeItem stays false, and nothing is restored
                                // later.
                                if (tmpTcSmTreeItem != null)
                                    isNeedRestoreDM2TreeItem = DM2IVsHelper.SelectItemOnSolutionExplorer(this.dte, tcSysManager.TcPrjPath, tmpTcSmTreeItem.TreeItemId, false);
                            }
                        }
                    }
                    catch { }
                    // Runs even when the selection handling above threw, because that inner catch
                    // swallowed the exception.
                    tcSmTreeItem.ConsumeXml(xmlStr);
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace, and the finally block still runs
                // first.
                throw;
            }
            finally
            {
                // Restores the tree item first and the drive node second, so the drive node ends
                // up selected when both exist.
                if (isNeedRestoreDM2TreeItem)
                {
                    try
                    {
                        if (tmpCurTcSmTreeItem != null)
                            DM2IVsHelper.SelectItemOnSolutionExplorer(this.dte, tcSysManager?.TcPrjPath, tmpCurTcSmTreeItem.TreeItemId, false);
                    }
                    catch { }
                    // This call sits outside a try. An exception here leaves the finally block and
                    // replaces any exception from ConsumeXml.
                    if (!String.IsNullOrEmpty(backupDM2SelItemPrjName))
                        DM2IVsHelper.SelectItemOnSolutionExplorer(this.dte, backupDM2SelItemPrjName, backupDM2SelItemNodeId, false);
                }
                // Re-enables the monitor only when the earlier disable call reported at least one
                // project changed.
                if (isDM2SelctionMonitorDisabled)
                    this.EnDisableDM2SelectionMonitor(true);
            }
        }

        /// <summary>
        /// Leaves both ref arguments unchanged unless exactly one selected item is a drive node.
        /// The node id is set only when the item's object is a HierarchyNode, so the project name
        /// can be filled while the id keeps its old value.
        /// </summary>
        private void GetSelectedDM2Item(ref string dm2PrjFullName, ref uint dm2SelNodeId)
        {
            try
            {

                // If the DTE is not a DTE2, the cast throws, and the catch leaves the outputs
                // untouched.
                Array selectedItems = ((EnvDTE80.DTE2)dte).ToolWindows.SolutionExplorer.SelectedItems as Array;
                // only solution explorer node selection is enabled, don't consider the others first
                if (selectedItems != null && selectedItems.Length == 1)
                {
                    // An entry that is not a UIHierarchyItem gives null here, and reading .Object
                    // then throws, which the outer catch absorbs.
                    ProjectItem projectItem = (selectedItems.GetValue(0) as UIHierarchyItem).Object as ProjectItem;

                    if (projectItem != null && projectItem.Object is ITcDMDriveNode)
                    {
                        var prj = projectItem.ContainingProject;
                        dm2PrjFullName = prj.FullName;
                        if (projectItem.Object is Microsoft.VisualStudio.Project.HierarchyNode)
                        {
                            var hiNode = projectItem.Object as Microsoft.VisualStudio.Project.HierarchyNode;
                            dm2SelNodeId = hiNode.ID;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns true when at least one drive manager project node was toggled. For example, with
        /// two such projects where one throws, the count is 1 and the result is true.
        /// </summary>
        private bool EnDisableDM2SelectionMonitor(bool enable)
        {
            int successCnt = 0;
            try
            {
                if (dte?.Solution?.Projects?.Count >= 1)
                {
                    for (int i = 1; i <= dte.Solution.Projects.Count; i++)
                    {
                        var project = dte.Solution.Projects.Item(i);
                        try
                        {
                            if (project.Object is OADriveManagerProject)
                            {
                                // If the project's node is not a TcDriveManagerProjectNode, this
                                // cast throws, and only that project is skipped.
                                TcDriveManagerProjectNode prjNode = (TcDriveManagerProjectNode)((OADriveManagerProject)project.Object).Project;
                                if (prjNode != null)
                                {
                                    if (enable)
                                        prjNode.AdviseSelectionMonitor();
                                    else
                                        prjNode.UnadviseSelectionMonitor();
                                    successCnt++;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch
            {
            }
            return successCnt > 0;
        }
    }
}
