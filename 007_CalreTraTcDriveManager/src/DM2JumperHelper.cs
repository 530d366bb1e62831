/*
 * Builds and queries cross-links between drive nodes of .tcdmproj projects and the I/O and NC/CNC
 * tree items of .tsproj projects in the same solution, so the user can jump between them in the
 * solution hierarchy window. The controller constructor collects both project kinds through DTE
 * and walks every drive project tree once, recording a JumperLink for each linked drive node; Init
 * is private and runs only there, so the map is built once. Setting SelectedVsHierarchy to a
 * different item classifies it and fills JumperStartType and JumperDesinations. GotoNode then uses
 * the remembered selDefaultJumperlink to pick the target project and selects the destination item.
 */
using EnvDTE;
using EnvDTE80;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using TCatSysManagerLib;
using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManager
{
    #region Jumper Cmd Helper Class

    /// <summary>
    /// One recorded association between a drive node and the .tsproj its TcLink points to.
    /// IoItemPathName is the tree path of the I/O item, and ChnNcItemPathNameDict maps channel id
    /// to NC item path; it is null when the drive is neither a channel node nor has inverter
    /// channels.
    /// </summary>
    internal class JumperLink
    {
        public Project DM2Prj = null;
        public Project TC3Prj = null;
        public ITcDMDriveNode DM2Node = null;
        public string DM2NodePath = null;
        public uint DM2ItemId = 0;
        public string IoItemPathName = null;
        public Dictionary<int, String> ChnNcItemPathNameDict = null;

        /// <summary>
        /// Reads TC3Prj.Object on every call rather than caching it, and yields null when no
        /// .tsproj is set or its automation object is not ITcSysManager5.
        /// </summary>
        public ITcSysManager5 TcSysMan
        {
            get
            {
                ITcSysManager5 ITcSysMan = null;
                if (this.TC3Prj != null)
                {
                    if (this.TC3Prj.Object is ITcSysManager5)
                    {
                        ITcSysMan = (ITcSysManager5)this.TC3Prj.Object;
                    }
                }
                return ITcSysMan;
            }
        }
    }
    
    /// <summary>
    /// A place a jump can go: its kind, a display path rooted at the solution name, and the
    /// hierarchy item id that GotoNode expands and selects.
    /// </summary>
    internal class JumperDestination
    {
        public JumperItemType JumperEnd;
        public string NodePath;
        public uint ItemId;
    }

    /// <summary>
    /// Identifies a selection by item id plus the hierarchy object, so SelectedVsHierarchy can skip
    /// re-querying an item that is already selected.
    /// </summary>
    internal class VsHierarchyWraper
    {
        public uint ItemId;
        public IVsHierarchy VsHierarchy;
        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }
            if (!(obj is VsHierarchyWraper))
            {
                return false;
            }
           var tmpObj = obj as VsHierarchyWraper;

            // The hierarchy is compared by reference, so two wrappers around different hierarchy
            // objects are unequal even with the same item id.
            return (tmpObj.ItemId == this.ItemId) && (System.Object.ReferenceEquals(tmpObj.VsHierarchy, this.VsHierarchy));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Holds the link map built at construction and the results for the current selection.
    /// QuerySelectedNodeJumperType writes selDefaultJumperlink, which GotoNode later reads to
    /// choose between the .tsproj and the .tcdmproj project.
    /// </summary>
    internal class DM2JumperCmdController
    {
        private DTE2 dte2;
        private IVsSolution solutionService;
        private IVsUIHierarchyWindow solutionVsUiWnd;
        ITcDriveReporter reporter;
        private string solutionName = null;
        private List<Project> tc3Prjs = new List<Project>();
        private List<Project> dm2Prjs = new List<Project>();
        /// <summary>
        /// Filled only by Init, with one entry per drive node whose TcLink project path resolves to
        /// a .tsproj loaded in the solution.
        /// </summary>
        List< JumperLink> JumperLinkMap = new List<JumperLink>();
        /// <summary>
        /// Not reset at the start of a new query, so it can still hold the link of an earlier
        /// selection when the new query assigns nothing.
        /// </summary>
        JumperLink selDefaultJumperlink = null;

        public DM2JumperCmdController(IVsSolution solutionService, IVsUIHierarchyWindow solutionVsUiWnd, ITcDriveReporter reporter)
        {
            this.solutionService = solutionService;
            this.solutionVsUiWnd = solutionVsUiWnd;
            this.reporter = reporter;
            // The direct cast turns a null DTE into a null dte2, and Init then returns early with
            // both project lists empty.
            var dte = Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;

            dte2 = (DTE2)dte;
            
            Init();
        }

        private void Init()
        {
            tc3Prjs.Clear();
            dm2Prjs.Clear();

            if (this.dte2 == null || this.dte2.Solution == null || this.dte2.Solution.Projects.Count < 1)
            {
                return;
            }
            this.solutionName = this.dte2.Solution.Properties.Item("Name").Value.ToString();
            // DTE project collections are indexed from 1, hence the loop from 1 to Count
            // inclusive.
            for (int i = 1; i <= this.dte2.Solution.Projects.Count; i++)
            {
                Project project = this.dte2.Solution.Projects.Item(i);

                string path = null;          
                // A project whose FullName throws is skipped without a report.
                try
                {
                    path = project.FullName;
                    if (!string.IsNullOrEmpty(path))
                    {

                        // Extensions are compared with ==, which is case-sensitive, so only
                        // exactly ".tsproj" and ".tcdmproj" are sorted into the lists.
                        if (Path.GetExtension(path) == ".tsproj")
                        {                           
                            tc3Prjs.Add(project);                            
                        }
                        else if(Path.GetExtension(path) == ".tcdmproj")
                        {                           
                            dm2Prjs.Add(project);
                        }
                    }
               }
                catch (Exception)
                {

                }
            }
            if(tc3Prjs.Count >= 0&& dm2Prjs.Count >= 0)
            {
                foreach(Project dm2Prj in dm2Prjs)
                {
                   var name = dm2Prj.FullName;
                    var dm2PrjDirectory = Path.GetDirectoryName(dm2Prj.FullName);
                    // Only drive projects whose automation object exposes one of the two project
                    // interfaces are walked.
                    if (dm2Prj.Object is ITcDriveManagerProjectNode || dm2Prj.Object is TwinCAT.DriveManager2.Automation.ITcDriveManagerProj)
                    {
                        var tmpItems = dm2Prj.ProjectItems;
                        // Example: solution "Line1" and project "Drives" give the root path
                        // Line1\Drives.
                        string parentNodePath = Path.Combine(solutionName, dm2Prj.Name);

                        FillJumperLinkMap(dm2Prj, dm2Prj.ProjectItems, dm2PrjDirectory, ref parentNodePath);
                    }

                }
            }
           
        }

        /// <summary>
        /// Recurses depth-first through the project items. For a drive node that is also a
        /// HierarchyNode it records the node's ID and a path made of parentNodePath plus the node's
        /// Caption. Children receive that path, or parentNodePath plus the item's Name when no path
        /// was built, so the paths follow the tree. The ref parameter is only read.
        /// </summary>
        private void FillJumperLinkMap(Project dm2Prj, ProjectItems projItems, string dm2PrjDirectory, ref string parentNodePath)
        {
            if(projItems !=null && projItems.Count > 0)
            {
                foreach (ProjectItem projitem in projItems)
                {
                    string nodePath = null;

                    if (projitem.Object is ITcDMDriveNode)
                    {
                        uint itemId = 0;

                        if (projitem.Object is HierarchyNode)
                        {
                            itemId = ((HierarchyNode)projitem.Object).ID;
                            nodePath = Path.Combine(parentNodePath, ((HierarchyNode)projitem.Object).Caption);
                        }


                        ITcDMDriveNode dmNode = (ITcDMDriveNode)projitem.Object;
                        TcDMDrive dmDrv = dmNode.DrvRef.Data;

                        if (dmDrv.TcLink != null)
                        {
                            // TcPrjPath is resolved against the drive project's directory and
                            // matched to a .tsproj by case-insensitive full path; a link to a
                            // project that is not in the solution records nothing.
                            string tcFullPath = DMUtil.GetAbsolutePath(dmNode.DrvRef.Data.TcLink.TcPrjPath, dm2PrjDirectory);

                            Project tmpTc3Prj = tc3Prjs.FirstOrDefault(t => string.Compare(tcFullPath, t.FullName, true) == 0);

                            if (tmpTc3Prj != null)
                            {
                                Dictionary<int, string> ChnNcItemPathNameDict = null;

                                var ncItemPathName = dmDrv.TcLink.NcItemPathName?.Value;

                                //To get NC (and CNC) item path name from TC Link of inverter chanle, at this time, we just need the CNC item path name
                                if (dmNode.IDrvTree is DMInverterChannelType)
                                {
                                    // A channel node gets a one-entry dictionary keyed by its own
                                    // ChnId, and the entry uses the channel's TcLink rather than
                                    // the drive's.
                                    ChnNcItemPathNameDict = new Dictionary<int, string>();
                                    var chnId = ((DMInverterChannelType)dmNode.IDrvTree).ChnId;
                                    ncItemPathName = ((DMInverterChannelType)dmNode.IDrvTree).TcLink.NcItemPathName?.Value;
                                    ChnNcItemPathNameDict.Add(chnId, ncItemPathName);
                                }

                                //To get NC (and CNC) item path name from TC Link of inverter, at this time, we just need the CNC item path name
                                else if (dmDrv.Inverter != null && dmDrv.Inverter.Channels != null && dmDrv.Inverter.Channels.Count > 0)
                                {
                                   
                                    // A whole inverter maps each channel id that has a TcLink;
                                    // Dictionary.Add throws on a repeated ChnId.
                                    ChnNcItemPathNameDict = new Dictionary<int, string>();
                                    foreach (DMInverterChannelType iChnType in dmDrv.Inverter.Channels)
                                    {
                                        if (iChnType.TcLink != null)
                                        {                                            
                                            ChnNcItemPathNameDict.Add(iChnType.ChnId, iChnType.TcLink.NcItemPathName?.Value);
                                        }
                                    }
                                }

                                // IoItemPathName always comes from the drive's TcLink, so channel
                                // nodes of one inverter share their drive's I/O path. DM2NodePath
                                // stays null and DM2ItemId stays 0 when the item is not a
                                // HierarchyNode.
                                JumperLink tmpLink = new JumperLink { TC3Prj = tmpTc3Prj,
                                                                      DM2Prj = dm2Prj,
                                                                      DM2Node = dmNode,
                                                                      DM2NodePath = nodePath,
                                                                      DM2ItemId = itemId,                                                                      
                                                                      IoItemPathName = dmNode.DrvRef.Data.TcLink.IoItemPathName,                                                                      
                                                                      ChnNcItemPathNameDict = ChnNcItemPathNameDict
                                                                    };
                                JumperLinkMap.Add(tmpLink);
                            }
                        }
                    }
                    if (projitem.ProjectItems != null && projitem.ProjectItems.Count > 0)
                    {
                        // string.Copy gives the recursion its own variable to pass by ref.
                        // Example: a folder item "Axes" under Line1\Drives passes
                        // Line1\Drives\Axes to its children.
                        string tmpParentNodePath = string.Copy(nodePath ?? Path.Combine(parentNodePath, projitem.Name));
                        FillJumperLinkMap(dm2Prj, projitem.ProjectItems, dm2PrjDirectory, ref tmpParentNodePath);
                    }
                }
            }
        }
        //Check the jumper type for the selected node
        private void QuerySelectedNodeJumperType(IVsHierarchy selVsHierarchy, uint itemId, out JumperItemType jumperStartType, out List<JumperDestination> jumperEnds)
        {

            // Outputs Unknown and null when nothing matches. Three checks run in order: a .tsproj
            // I/O item, a .tsproj NC/CNC item, and a drive node. Ends found are appended to one
            // list, and each later match overwrites the start type.
            jumperStartType = JumperItemType.Unknown;
            jumperEnds = null;
            if (selVsHierarchy != null && JumperLinkMap.Count > 0)
            {
                // VSHPROPID_ExtObject yields the item's automation object, and anything other than
                // a ProjectItem leaves the outputs at Unknown and null.
                selVsHierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out object projElemObj);
                if (projElemObj is EnvDTE.ProjectItem)
                {
                    var tmpProjItem = projElemObj as EnvDTE.ProjectItem;
                    if (tmpProjItem.Object is ITcSmTreeItem5)
                    {
                        TCatSysManagerLib.ITcSmTreeItem5 tctreeitem = tmpProjItem.Object as ITcSmTreeItem5;
                        if (tctreeitem.PathName.StartsWith("TIID"))   //EtherCAT
                        {
                            // Only items of tree item type 5 are matched, by exact path against
                            // IoItemPathName. Several links can share that path when a drive and
                            // its channel nodes were all recorded.
                            if (tctreeitem.ItemType == 5)
                            {
                                var tmpJumperLinks = this.JumperLinkMap.FindAll(j => j.IoItemPathName == tctreeitem.PathName);
                                if (tmpJumperLinks != null && tmpJumperLinks.Count > 0)
                                {
                                    jumperStartType = JumperItemType.IO_Device;
                                    foreach (JumperLink tmpLink in tmpJumperLinks)
                                    {
                                        if (tmpLink.DM2Node.IDrvTree is DMInverterChannelType)
                                        {
                                            var tmpInverterChnType = tmpLink.DM2Node.IDrvTree as DMInverterChannelType;
                                            if (jumperEnds == null)
                                            {
                                                jumperEnds = new List<JumperDestination>();
                                            }
                                            // ChnId 0 maps to DM2_CH0 and NC axis channel A, and
                                            // every other id maps to DM2_CH1 and channel B.
                                            jumperEnds.Add(new JumperDestination { JumperEnd = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.DM2_CH0) : (JumperItemType.DM2_CH1), NodePath = tmpLink.DM2NodePath, ItemId = tmpLink.DM2ItemId });
                                            string tmpNcItemPathName = null;

                                            // The NC end is added after the drive-channel end, and
                                            // only when the channel's NC path is non-empty and the
                                            // .tsproj system manager finds the item.
                                            if (tmpLink.ChnNcItemPathNameDict.TryGetValue(tmpInverterChnType.ChnId, out tmpNcItemPathName) && !string.IsNullOrEmpty(tmpNcItemPathName))
                                            {
                                                ITcSmTreeItem ncSmItem = tmpLink.TcSysMan.LookupTreeItem(tmpNcItemPathName);
                                                if (ncSmItem != null)
                                                {
                                                    // Example: solution Line1 and .tsproj Machine give
                                                    // Line1\Machine followed by the display path from
                                                    // GetNodePath.
                                                    jumperEnds.Add(new JumperDestination { JumperEnd = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.NC_AxisChnA) : (JumperItemType.NC_AxisChnB), NodePath = Path.Combine(this.solutionName, tmpLink.TC3Prj.Name, GetNodePath(tmpLink.TcSysMan, ncSmItem)), ItemId = (uint)((ITcSmTreeItem5)ncSmItem).TreeItemId });
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Only a drive-level link becomes the default link
                                            // here, so when only channel links match,
                                            // selDefaultJumperlink keeps its earlier value.
                                            selDefaultJumperlink = tmpLink;
                                            if (jumperEnds == null)
                                            {
                                                jumperEnds = new List<JumperDestination>();
                                            }
                                            jumperEnds.Add(new JumperDestination { JumperEnd = JumperItemType.DM2_Device, NodePath = tmpLink.DM2NodePath, ItemId = tmpLink.DM2ItemId });
                                        }
                                    }
                                }
                            }
                        }
                        else if (tctreeitem.PathName.StartsWith(NcCncMcConfig.NcCncRootName_NC) || tctreeitem.PathName.StartsWith(NcCncMcConfig.NcCncRootName_CNC))
                        {
                            // NC/CNC items of type 22 or 403 match any link whose channel
                            // dictionary holds the item's path as a value.
                            if (tctreeitem.ItemType == 22 || tctreeitem.ItemType == 403)
                            {
                                var tmpJumperLinks = this.JumperLinkMap.FindAll(j => j.ChnNcItemPathNameDict != null && j.ChnNcItemPathNameDict.ContainsValue(tctreeitem.PathName));
                                if (tmpJumperLinks != null && tmpJumperLinks.Count > 0)
                                {
                                    foreach (JumperLink tmpLink in tmpJumperLinks)
                                    {
                                        if(tmpLink.DM2Node.IDrvTree is DMInverterChannelType)
                                        {
                                            selDefaultJumperlink = tmpLink;
                                            var tmpInverterChnType = tmpLink.DM2Node.IDrvTree as DMInverterChannelType;
                                            // With several matching links, the start type follows
                                            // the last one.
                                            jumperStartType = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.NC_AxisChnA) : (JumperItemType.NC_AxisChnB);
                                            if (jumperEnds == null)
                                            {
                                                jumperEnds = new List<JumperDestination>();
                                            }
                                            jumperEnds.Add(new JumperDestination { JumperEnd = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.DM2_CH0) : (JumperItemType.DM2_CH1), NodePath = tmpLink.DM2NodePath, ItemId = tmpLink.DM2ItemId });
                                          
                                        }
                                        else
                                        {

                                            // A drive-level link finds the channel by a reverse
                                            // lookup on the dictionary values, and the FindAll
                                            // filter guarantees that a value matches.
                                            // selDefaultJumperlink is not changed in this branch.
                                            var tmpChnNcItemDictKv = tmpLink.ChnNcItemPathNameDict.FirstOrDefault(l => l.Value == tctreeitem.PathName);

                                            jumperStartType = (tmpChnNcItemDictKv.Key == 0) ? (JumperItemType.NC_AxisChnA) : (JumperItemType.NC_AxisChnB);

                                            // From the NC axis, the jump goes back to the drive's
                                            // I/O device in the same .tsproj.
                                            ITcSmTreeItem ioSmItem = tmpLink.TcSysMan.LookupTreeItem(tmpLink.IoItemPathName);
                                            if (ioSmItem != null && ioSmItem is ITcSmTreeItem5)
                                            {
                                                if (jumperEnds == null)
                                                {
                                                    jumperEnds = new List<JumperDestination>();
                                                }
                                                jumperEnds.Add(new JumperDestination { JumperEnd = JumperItemType.IO_Device, NodePath = Path.Combine(this.solutionName, tmpLink.TC3Prj.Name, GetNodePath(tmpLink.TcSysMan, ioSmItem)), ItemId = (uint)((ITcSmTreeItem5)ioSmItem).TreeItemId});
                                            }
                                        }

                                    }
                                }
                            }
                        }
                       
                    }
                    if (tmpProjItem.Object is ITcDMDriveNode)
                    {
                        ITcDMDriveNode dmNode = (ITcDMDriveNode)tmpProjItem.Object;
                        // The selected drive node is matched by reference against the recorded
                        // DM2Node objects. A miss sets selDefaultJumperlink to null and leaves the
                        // outputs unchanged.
                        selDefaultJumperlink = this.JumperLinkMap.FirstOrDefault(j => j.DM2Node == dmNode);
                        if (selDefaultJumperlink != null)
                        {
                            if (dmNode.IDrvTree is DMInverterChannelType)
                            {
                                var tmpInverterChnType = dmNode.IDrvTree as DMInverterChannelType;
                                // A channel node starts as DM2_Device with an I/O end. If its NC
                                // item resolves, the start becomes DM2_CH0 or DM2_CH1, the NC end
                                // is added, and the method returns.
                                jumperStartType = JumperItemType.DM2_Device;

                                ITcSmTreeItem ioSmItem = selDefaultJumperlink.TcSysMan.LookupTreeItem(selDefaultJumperlink.IoItemPathName);
                                if (ioSmItem != null && ioSmItem is ITcSmTreeItem5)
                                {
                                    if (jumperEnds == null)
                                    {
                                        jumperEnds = new List<JumperDestination>();
                                    }
                                    jumperEnds.Add(new JumperDestination { JumperEnd = JumperItemType.IO_Device, NodePath = Path.Combine(this.solutionName, selDefaultJumperlink.TC3Prj.Name, GetNodePath(selDefaultJumperlink.TcSysMan, ioSmItem)), ItemId = (uint)((ITcSmTreeItem5)ioSmItem).TreeItemId });
                                }
                                string tmpNcItemPathName = null;

                                if (selDefaultJumperlink.ChnNcItemPathNameDict != null && selDefaultJumperlink.ChnNcItemPathNameDict.TryGetValue(tmpInverterChnType.ChnId, out tmpNcItemPathName) && !string.IsNullOrEmpty(tmpNcItemPathName))
                                {
                                    ITcSmTreeItem ncSmItem = selDefaultJumperlink.TcSysMan.LookupTreeItem(tmpNcItemPathName);
                                    if (ncSmItem != null && ncSmItem is ITcSmTreeItem5)
                                    {                                           
                                        jumperStartType = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.DM2_CH0) : (JumperItemType.DM2_CH1);
                                        if (jumperEnds == null)
                                        {
                                            jumperEnds = new List<JumperDestination>();
                                        }
                                        jumperEnds.Add(new JumperDestination { JumperEnd = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.NC_AxisChnA) : (JumperItemType.NC_AxisChnB), NodePath = Path.Combine(this.solutionName, selDefaultJumperlink.TC3Prj.Name, GetNodePath(selDefaultJumperlink.TcSysMan, ncSmItem)), ItemId = (uint)((ITcSmTreeItem5)ncSmItem).TreeItemId });
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // For a drive-level node, every link sharing its I/O path is
                                // gathered, which also picks up channel nodes recorded from the
                                // same drive. Channel links add NC ends and set the start to
                                // CH0/CH1, drive links add the I/O end and set DM2_Device, so the
                                // final start type depends on the order of JumperLinkMap.
                                var tmpJumperLinks = this.JumperLinkMap.FindAll(j => j.IoItemPathName == selDefaultJumperlink.IoItemPathName);
                                if (tmpJumperLinks != null && tmpJumperLinks.Count > 0)
                                {
                                    foreach (JumperLink tmpLink in tmpJumperLinks)
                                    {
                                        if (tmpLink.DM2Node.IDrvTree is DMInverterChannelType)
                                        {
                                            var tmpInverterChnType = tmpLink.DM2Node.IDrvTree as DMInverterChannelType;
                                           
                                            string tmpNcItemPathName = null;

                                            if (tmpLink.ChnNcItemPathNameDict != null && tmpLink.ChnNcItemPathNameDict.TryGetValue(tmpInverterChnType.ChnId, out tmpNcItemPathName) && !string.IsNullOrEmpty(tmpNcItemPathName))
                                            {
                                                ITcSmTreeItem ncSmItem = tmpLink.TcSysMan.LookupTreeItem(tmpNcItemPathName);
                                                if (ncSmItem != null && ncSmItem is ITcSmTreeItem5)
                                                {
                                                    jumperStartType = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.DM2_CH0) : (JumperItemType.DM2_CH1);
                                                    if (jumperEnds == null)
                                                    {
                                                        jumperEnds = new List<JumperDestination>();
                                                    }
                                                    jumperEnds.Add(new JumperDestination { JumperEnd = (tmpInverterChnType.ChnId == 0) ? (JumperItemType.NC_AxisChnA) : (JumperItemType.NC_AxisChnB), NodePath = Path.Combine(this.solutionName, tmpLink.TC3Prj.Name, GetNodePath(tmpLink.TcSysMan, ncSmItem)), ItemId = (uint)((ITcSmTreeItem5)ncSmItem).TreeItemId });
                                                }
                                            }
                                        }
                                        else
                                        {
                                            jumperStartType = JumperItemType.DM2_Device;

                                            ITcSmTreeItem ioSmItem = tmpLink.TcSysMan.LookupTreeItem(tmpLink.IoItemPathName);
                                            if (ioSmItem != null && ioSmItem is ITcSmTreeItem5)
                                            {
                                                if (jumperEnds == null)
                                                {
                                                    jumperEnds = new List<JumperDestination>();
                                                }
                                                jumperEnds.Add(new JumperDestination { JumperEnd = JumperItemType.IO_Device, NodePath = Path.Combine(this.solutionName, tmpLink.TC3Prj.Name, GetNodePath(tmpLink.TcSysMan, ioSmItem)), ItemId = (uint)((ITcSmTreeItem5)ioSmItem).TreeItemId });
                                            }

                                        }

                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        //Get "<configuration name> + path name" 

        private string GetNodePath(ITcSysManager5 tcSysMan ,ITcSmTreeItem tctreeitem)
        {
            // Builds a display path: the root prefix of the tree path is replaced by root item
            // names and each "^" becomes a backslash. Example: TIID^Dev^Box, with the items looked
            // up as "TIIC" and "TIID" named A and B, gives A\B\Dev\Box. Missing arguments or an
            // unknown prefix return null, and any exception is reported and also returns null.
            string nodePath = null;
            try
            {
                if (tcSysMan != null && tctreeitem != null)
                {
                    if (tctreeitem.PathName.StartsWith("TIID"))   //EtherCAT
                    {
                        ITcSmTreeItem ecSmItem = tcSysMan.LookupTreeItem("TIIC");
                        if (ecSmItem != null)
                        {
                            string ecName = ecSmItem.Name;
                            ITcSmTreeItem deviceSmItem = tcSysMan.LookupTreeItem("TIID");
                            if (deviceSmItem != null)
                            {
                                string deviceName = deviceSmItem.Name;
                                nodePath = Path.Combine(ecName, deviceName) + tctreeitem.PathName.Replace("^", "\\" ).Remove(0, "TIID".Length);
                                return nodePath;
                            }
                        }
                    }
                    else if (tctreeitem.PathName.StartsWith (NcCncMcConfig.NcCncRootName_NC))
                    {
                        // For NC and CNC only the root item's Name replaces the prefix; a failed
                        // root lookup ends in the catch and returns null.
                        nodePath = tcSysMan.LookupTreeItem(NcCncMcConfig.NcCncRootName_NC).Name + tctreeitem.PathName.Replace("^", "\\").Remove (0, NcCncMcConfig.NcCncRootName_NC.Length);
                        return nodePath;
                    }
                    else if (tctreeitem.PathName.StartsWith(NcCncMcConfig.NcCncRootName_CNC))
                    {
                        nodePath = tcSysMan.LookupTreeItem(NcCncMcConfig.NcCncRootName_CNC).Name + tctreeitem.PathName.Replace("^", "\\").Remove(0, NcCncMcConfig.NcCncRootName_CNC.Length);
                        return nodePath;
                    }
                }
            }
            catch(Exception exp)
            {
                if(reporter != null)
                {
                    reporter.OutputError(exp.ToString());
                }
            }

            return nodePath;
        }
        /// <summary>
        /// Assigning a different wrapper re-runs the query and overwrites the start type and
        /// destinations directly through the out fields. An equal wrapper keeps the previous
        /// results without a new query.
        /// </summary>
        public VsHierarchyWraper SelectedVsHierarchy
        {
            get
            {
                return this.selVsHierarchy;

            }
            set
            {
                if (this.selVsHierarchy == null || !this.selVsHierarchy.Equals(value))
                {
                    this.selVsHierarchy = value;
                    this.QuerySelectedNodeJumperType(this.selVsHierarchy.VsHierarchy, this.selVsHierarchy.ItemId, out this.jumperStartType, out this.jumperEnds);
                }
            }
        }

        private VsHierarchyWraper selVsHierarchy = null;
        private JumperItemType jumperStartType = JumperItemType.Unknown;
        public JumperItemType JumperStartType
        {
            get
            {
                return jumperStartType;
            }
        }
        private List<JumperDestination> jumperEnds;
        /// <summary>
        /// Null rather than empty when the selection has no destinations.
        /// </summary>
        public List<JumperDestination> JumperDesinations
        {
            get
            {
                return jumperEnds;
            }
        }

        /// <summary>
        /// Needs an earlier query that set selDefaultJumperlink. I/O and NC ends are found in its
        /// .tsproj and drive ends in its .tcdmproj, looked up by UniqueName. The item is then
        /// expanded and selected in the hierarchy window, and command 0x2 of the hierarchy window
        /// command set is sent to it. Any exception is reported to the reporter and otherwise
        /// ignored.
        /// </summary>
        internal void GotoNode(JumperDestination jumperEnd)
        {
            try
            {
                if (jumperEnd != null && !string.IsNullOrEmpty(jumperEnd.NodePath)&& this.selDefaultJumperlink!= null)
                {
                    // When the DTE version string is exactly "10.0", the View.SolutionExplorer
                    // command is executed first.
                    if (this.dte2.Version.Equals("10.0"))
                    {
                        this.dte2.ExecuteCommand("View.SolutionExplorer", "");
                    }

                    var tmpUniqueName = (jumperEnd.JumperEnd == JumperItemType.IO_Device || jumperEnd.JumperEnd == JumperItemType.NC_AxisChnA || jumperEnd.JumperEnd == JumperItemType.NC_AxisChnB)?
                                        this.selDefaultJumperlink.TC3Prj.UniqueName : this.selDefaultJumperlink.DM2Prj.UniqueName;

                    IVsHierarchy tmpHierarchy = null;

                    // Any HRESULT other than S_OK, or a null hierarchy, ends the jump without a
                    // message.
                    if (this.solutionService.GetProjectOfUniqueName(tmpUniqueName, out tmpHierarchy) != VSConstants.S_OK)
                    {
                        return;
                    }
                    if (tmpHierarchy == null)
                    {
                        return;
                    }

                    IVsUIHierarchy tmpVsUiHier = tmpHierarchy as IVsUIHierarchy;

                    uint? neededItemId = jumperEnd.ItemId;

                    if (neededItemId == null || tmpVsUiHier == null || this.solutionVsUiWnd == null)
                    {
                        return;
                    }
                    this.solutionVsUiWnd.ExpandItem(tmpVsUiHier, neededItemId.Value, EXPANDFLAGS.EXPF_SelectItem);
                    Guid menuId = Microsoft.VisualStudio.Project.VsMenus.guidVsUIHierarchyWindowCmds;
                    uint cmdId = 0x2;
                    IntPtr vararg = IntPtr.Zero;
                    IntPtr vararg_out = IntPtr.Zero;
                    tmpVsUiHier.ExecCommand(neededItemId.Value, ref menuId, cmdId, 0, vararg, vararg_out);
                }
            }
            catch(Exception exp)
            {
                if(this.reporter != null)
                {
                    reporter.OutputError(exp.ToString());
                }
            }
        }

    }

    #endregion

}
