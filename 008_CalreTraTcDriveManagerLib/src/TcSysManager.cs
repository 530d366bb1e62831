/*
 * TcSysManager puts one set of operations over three backends: a version 2 system manager, a
 * version 3 system manager obtained from an ITcDM2Solution, and an XML ENI configuration reached
 * through a mailbox gateway. The project path's extension, or for ".xml" the root element name,
 * sets tcVersion, and Init then builds the matching backend. Each public operation branches on
 * tcVersion and checks that its backend exists; otherwise it does nothing or returns null or
 * false. For V3x, Init also picks an EtherCAT cache file and registers it with EtherCATDevicePool,
 * and Tc31BuildVersion reads two numbers from the "Build_" folder in that file's path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Privalix.TcDriveCommon;
using Privalix.TcMbxGateway;
using System.Xml.Serialization;
using CalreTra.TcBaseData;
using Tc2AIWrapper.SystemManager;
using TCatSysManagerLib;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Holds the first two dot-separated numbers of the nearest "Build_" folder in a cache file
    /// path. Both stay 0 when no such folder is found.
    /// </summary>
    public class Tc31BuildVersion
    {
        public int First { get; private set; }
        public int Second { get; private set; }

        /// <summary>
        /// Walks the path segments from last to first and stops at the first segment that starts
        /// with "Build_" (any case) and has at least two dot parts. For example,
        /// "C:\Cache\Build_4024.12\Cfg.xml" gives First 4024 and Second 12. A segment like
        /// "Build_5" is skipped and the search goes on. Any exception is swallowed: a null path
        /// leaves both values at 0, and "Build_4024.x" sets First to 4024 but leaves Second at 0.
        /// </summary>
        public Tc31BuildVersion(string sEtherCATCacheFullFilePath)
        {
            try
            {
                // Only backslashes separate segments, so a path written with forward slashes forms
                // one segment and only matches if the whole path starts with "Build_".
                string[] pftDirArray = sEtherCATCacheFullFilePath.Split('\\');
                if (pftDirArray != null && pftDirArray.Length != 0)
                {
                    string[] newStr = pftDirArray.Reverse().ToArray();
                    string curFlag = "Build_";
                    foreach (string subStr in newStr)
                    {
                        if (!string.IsNullOrEmpty(subStr) && subStr.StartsWith(curFlag, StringComparison.OrdinalIgnoreCase))
                        {
                            string[] verSplit = subStr.Remove(0, curFlag.Length).Split('.');
                            if (verSplit != null && verSplit.Length > 1)
                            {
                                First = int.Parse(verSplit[0]);
                                Second = int.Parse(verSplit[1]);
                                break;
                            }
                        }
                    }
                }
            }catch{}
        }
    }

    /// <summary>
    /// Reports errors through DMReportable instead of throwing from setup. The constructor runs
    /// detection and Init once, and the backend fields then serve every later call until Dispose.
    /// </summary>
    public class TcSysManager : DMReportable , IDisposable
    {
        /// <summary>
        /// Keeps its default value until SetTcPrjPath classifies the path. Unknown matches no
        /// branch anywhere, so every operation is a no-op.
        /// </summary>
        private TwinCATVersion tcVersion;
        private string tcPrjPath = null;

        /// <summary>
        /// dm2Solution has to be assigned before SetTcPrjPath, because the V3x path in Init asks it
        /// for the system manager and remote manager objects.
        /// </summary>
        public TcSysManager(ITcDM2Solution dm2Solution, string tcPrjPath, ITcDriveReporter reporter, MbxGatewaySettings mbxGatewaySettingsstring = null)
            : base(reporter)
        {
            this.dm2Solution = dm2Solution;
            SetTcPrjPath(tcPrjPath , mbxGatewaySettingsstring);
        }


        /// <summary>
        /// Returns null unless the project was classified as V3x and the solution supplied a
        /// manager.
        /// </summary>
        public TCatSysManagerLib.ITcSysManager GetTc3SysMan()
        {
            return sysManTc3;
        }
        /// <summary>
        /// Supplies the version 3 system manager and remote manager for a project path. When it is
        /// null, a V3x project never becomes ready.
        /// </summary>
        private ITcDM2Solution dm2Solution;
        /// <summary>
        /// Created only in the V2x branch of Init, so a non-null value means a version 2 project.
        /// </summary>
        private Tc2AIWrapper.SystemManager.SystemManagerAccess sysManTc2;
        /// <summary>
        /// Holds either an ITcSysManager14 or, as a fallback, an ITcSysManager5. Several methods
        /// test for these interfaces in that order.
        /// </summary>
        private TCatSysManagerLib.ITcSysManager sysManTc3;
        private ENIManager eniMan;
        /// <summary>
        /// Exists only for ENI projects opened with gateway settings. eniMan uses it, and Dispose
        /// disconnects it.
        /// </summary>
        private MbxGateway mbxGateway;

        public TwinCATVersion TcVersion { get { return tcVersion; } }
        public Tc31BuildVersion Tc31BuildVersion { get; private set; }
        public string TcPrjPath { get { return tcPrjPath; } }

        /// <summary>
        /// Forwards only when a solution, a path and a version 3 manager are all present, so for
        /// V2x, ENI or an unready project the XML is not consumed.
        /// </summary>
        public void EnsureConsumeXml(TcSmTreeItem tcSmTreeItem, string xmlStr)
        {
            if ((dm2Solution != null) && !string.IsNullOrEmpty(tcPrjPath) && (sysManTc3 != null))
            {
                dm2Solution.EnsureConsumeXml(this, tcSmTreeItem, xmlStr);
            }
        }

        /// <summary>
        /// Re-detects the version and re-runs Init when the path changed or the current backend is
        /// not ready. Exceptions from Init are reported and not rethrown.
        /// </summary>
        private void SetTcPrjPath(string prjPth, MbxGatewaySettings mbxGatewaySettingsstring = null)
        {
            try
            {
                if (tcPrjPath != prjPth || !IsReady)
                {
                    tcPrjPath = prjPth;

                    // The extension comparison is case-sensitive, so ".TSPROJ" or ".Xml" ends up
                    // as Unknown. A null path gives a null extension and also Unknown.
                    string ext = Path.GetExtension(tcPrjPath);
                    if (ext == ".tsproj")
                        tcVersion = TwinCATVersion.V3x;
                    else if (ext == ".tsm")
                        tcVersion = TwinCATVersion.V2x;
                    else
                    {
                        tcVersion = TwinCATVersion.Unknown;
                        if (ext == ".xml")
                        {
                            try
                            {
                                // A missing or malformed file throws here and is swallowed,
                                // leaving tcVersion Unknown. Only a root element named
                                // "EtherCATConfig" marks ENI.
                                string strXmlNodeName = XDocument.Load(tcPrjPath).Root.Name.LocalName;
                                if (strXmlNodeName == "EtherCATConfig")
                                    tcVersion = TwinCATVersion.ENI;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    // Runs even for Unknown, where Init takes no branch and no backend is created.
                    Init(mbxGatewaySettingsstring);
                }
            }
            catch (Exception err)
            {
                // The third argument false is passed for every error caught in this class.
                WriteReport(err, null, false);
            }
        }

        /// <summary>
        /// Unknown is never ready. An ENI project opened without gateway settings also stays not
        /// ready, because eniMan is only created when settings are given.
        /// </summary>
        public bool IsReady { get { return (tcVersion == TwinCATVersion.V2x && sysManTc2 != null) || (tcVersion == TwinCATVersion.V3x && sysManTc3 != null) || (tcVersion == TwinCATVersion.ENI && eniMan != null); } }

        /// <summary>
        /// V2x closes any previous manager before replacing it. V3x prefers the ITcSysManager14
        /// object and falls back to ITcSysManager5. ENI needs gateway settings and otherwise
        /// creates nothing.
        /// </summary>
        private void Init(MbxGatewaySettings mbxGatewaySettingsstring = null)
        {
            if (tcVersion == TwinCATVersion.V2x)
            {
                if (sysManTc2 != null)
                    sysManTc2.Close();
                sysManTc2 = new SystemManagerAccess();
                // The version 2 cache location comes from TcRegistry, not from the project.
                EtherCATDevicePool.Instance.SetEtherCATCacheTc2Path(TcRegistry.EtherCATCachePathTc2);
            }
            else if (tcVersion == TwinCATVersion.V3x)
            {
                if (dm2Solution != null)
                {
                    ITcSysManager14 sysman14 = dm2Solution.GetTcPrjSysMan14Object(tcPrjPath);
                    if (sysman14 != null)
                    {
                        sysManTc3 = sysman14;
                    }
                    else
                    {
                        ITcSysManager5 sysman5 = dm2Solution.GetTcPrjSysMan5Object(tcPrjPath);
                        sysManTc3 = sysman5;
                    }
                    if (sysManTc3 != null)
                    {
                        // Cache resolution needs sysManTc3, because one of its candidate paths is
                        // asked from the system manager.
                        TrySetRealEtherCATCacheFullPath();
                    }
                }
            }
            else if (tcVersion == TwinCATVersion.ENI && mbxGatewaySettingsstring != null)
            {
                // Disconnects an earlier gateway so that re-initialising does not leave two
                // connections open.
                if (mbxGateway != null)
                    mbxGateway.Disconnect();
                mbxGateway = new MbxGateway(mbxGatewaySettingsstring.LocalIP, mbxGatewaySettingsstring.GatewayIP);
                eniMan = new ENIManager(mbxGateway);

                // When the ESI folder exists, its cache file is named after the folder and placed
                // in the per-user application data folder. For example, a folder "D:\Esi" maps to
                // "Esi.xml". When the folder is missing, no ESI location is registered.
                DirectoryInfo esiFolder = new DirectoryInfo(mbxGatewaySettingsstring.ESIFilesFolder);
                if (esiFolder.Exists)
                {
                    string cacheFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ExampleVendor\TE5950-Drive-Manager-2\" + esiFolder.Name + ".xml";
                    EtherCATDevicePool.Instance.SetESIFilesLocation(esiFolder.FullName, cacheFile);
                }
            }
        }

        internal MbxGateway MailboxGateway
        {
            get { return mbxGateway; }
        }

        /// <summary>
        /// Collects up to two candidate cache files. versionFile comes from the remote manager's
        /// version under the registry cache directory, and accessFile from the system manager's own
        /// path. If both exist they must be the same file, compared without case, or an exception
        /// is reported and nothing is set. If only one exists, it is used. If neither exists, the
        /// most recently written cache file under any "Build_*" folder is used. Each chosen file
        /// also sets Tc31BuildVersion.
        /// </summary>
        private void TrySetRealEtherCATCacheFullPath()
        {
            try
            {
                FileInfo versionFile = null;
                FileInfo accessFile = null;
                ITcRemoteManager remoteMan = dm2Solution?.GetTcPrjRemoteManObject(tcPrjPath);
                if (remoteMan != null && !string.IsNullOrEmpty(remoteMan.Version))
                {
                    // The parts are joined by plain concatenation with no separator added, so
                    // TcRegistry's values must provide them.
                    string fullDir = TcRegistry.EtherCATCacheDirTc3 + "Build_" + remoteMan.Version;
                    if(Directory.Exists(fullDir))
                    {
                        string fullPth = fullDir + TcRegistry.EtherCATCacheFileName;
                        if (File.Exists(fullPth))
                            versionFile = new FileInfo(fullPth);
                    }
                }

                if (sysManTc3 is ITcSysManagerFileFolder)
                {
                    // The path comes from the system manager for the numeric folder id passed
                    // here, and it is used only if the file exists.
                    string ecCahcheFullPath = ((ITcSysManagerFileFolder)sysManTc3).GetSpecialFolderOrFilePath(201);
                    if (File.Exists(ecCahcheFullPath))
                        accessFile = new FileInfo(ecCahcheFullPath);
                }

                if (versionFile != null)
                {
                    if (accessFile != null)
                    {
                        if (string.Compare(versionFile.FullName, accessFile.FullName, true) == 0)
                        {
                            EtherCATDevicePool.Instance.SetEtherCATCacheTc3Path(versionFile.FullName);
                            Tc31BuildVersion = new Tc31BuildVersion(versionFile.FullName);
                        }
                        else
                        {
                            // Caught by the handler below and reported. The device pool cache path
                            // and Tc31BuildVersion keep their previous values.
                            throw new ApplicationException("RemoteManager and SystemManager accesses the different EtherCATCache file.");
                        }
                    }
                    else
                    {
                        EtherCATDevicePool.Instance.SetEtherCATCacheTc3Path(versionFile.FullName);
                        Tc31BuildVersion = new Tc31BuildVersion(versionFile.FullName);
                    }
                }
                else if (accessFile != null)
                {
                    EtherCATDevicePool.Instance.SetEtherCATCacheTc3Path(accessFile.FullName);
                    Tc31BuildVersion = new Tc31BuildVersion(accessFile.FullName);
                }
                else
                {
                    // Fallback when neither the remote manager nor the system manager points to an
                    // existing file.
                    DirectoryInfo dirMasterCacheDir = new DirectoryInfo(TcRegistry.EtherCATCacheDirTc3);
                    if (dirMasterCacheDir.Exists)
                    {
                        DirectoryInfo[] buildDirList = dirMasterCacheDir.GetDirectories("Build_*");
                        List<FileInfo> enicConfses = new List<FileInfo>();
                        if (buildDirList != null && buildDirList.Length != 0)
                        {
                            foreach (var subDir in buildDirList)
                            {
                                FileInfo[] versionFiles = subDir.GetFiles(TcRegistry.EtherCATCacheFileName);
                                if (versionFiles != null && versionFiles.Length > 0)
                                {
                                    // Takes at most one matching file per build folder.
                                    enicConfses.Add(versionFiles.FirstOrDefault());
                                }
                            }
                        }
                        //add sort;
                        if (enicConfses.Count > 0)
                        {
                            // Sorts by last write time, oldest first, so LastOrDefault picks the
                            // newest file. For example, with files written at 09:00 and 11:30, the
                            // 11:30 file wins.
                            enicConfses.Sort(delegate (FileInfo e1, FileInfo e2) { return e1.LastWriteTime.CompareTo(e2.LastWriteTime); });
                            var masterCache = enicConfses.LastOrDefault();
                            if (masterCache != null)
                            {
                                EtherCATDevicePool.Instance.SetEtherCATCacheTc3Path(masterCache.FullName);
                                Tc31BuildVersion = new Tc31BuildVersion(masterCache.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriteReport(err, null, false);
            }
        }


        #region System Functions

        /// <summary>
        /// sysManTc2 exists only for V2x, so this has no effect for other versions.
        /// </summary>
        public void NewConfiguration()
        {
            if (sysManTc2 != null)
            {
                sysManTc2.NewConfiguration(tcPrjPath);
            }
        }

        /// <summary>
        /// Loads the file at tcPrjPath for V2x and ENI. The V3x branch takes no action, so
        /// OpenConfiguration has no effect for such projects.
        /// </summary>
        public void OpenConfiguration()
        {
            if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
            {
                sysManTc2.OpenConfiguration(tcPrjPath);
            }
            else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
            {
            }
            else if (tcVersion == TwinCATVersion.ENI && eniMan != null)
            {
                eniMan.OpenConfiguration(tcPrjPath);
            }
        }
        /// <summary>
        /// Same branching as OpenConfiguration: V2x and ENI write to tcPrjPath, and V3x writes
        /// nothing.
        /// </summary>
        public void SaveConfigruation()
        {
            if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
            {
                sysManTc2.SaveConfiguration(tcPrjPath);
            }
            else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
            {
            }
            else if (tcVersion == TwinCATVersion.ENI && eniMan != null)
            {
                eniMan.SaveConfiguration(tcPrjPath);
            }
        }

        /// <summary>
        /// Activated the current project configurations
        /// </summary>
        public void ActivateConfiguration()
        {
            if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
            {
                sysManTc2.ActiveConfiguration();
            }
            else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
            {
                sysManTc3.ActivateConfiguration();
            }
        }
        /// <summary>
        /// V2x calls Start, V3x calls StartRestartTwinCAT, and ENI takes no action.
        /// </summary>
        public void Start()
        {
            if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
            {
                sysManTc2.Start();
            }
            else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
            {
                sysManTc3.StartRestartTwinCAT();
            }
        }

        /// <summary>
        /// Wraps whichever backend node is found in a TcSmTreeItem. It returns null for an empty
        /// path, an item that is not found, an unready backend, or any exception thrown by the
        /// lookup.
        /// </summary>
        public TcSmTreeItem LookupTreeItem(string itemPath)
        {
            if (!string.IsNullOrEmpty(itemPath))
            {
                try
                {
                    if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
                    {
                        SmTreeItemTc2 itemTc2 = sysManTc2.LookupSmTreeItemTc2(itemPath);
                        if (itemTc2 != null)
                        {
                            return new TcSmTreeItem(itemTc2);
                        }
                    }
                    else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
                    {
                        ITcSmTreeItem itemtc3 = sysManTc3.LookupTreeItem(itemPath);
                        if (itemtc3 != null)
                        {
                            return new TcSmTreeItem(itemtc3);
                        }
                    }
                    else if (tcVersion == TwinCATVersion.ENI && eniMan != null)
                    {
                        ENITreeItem itemeni = eniMan.LookupTreeItem(itemPath);
                        if (itemeni != null)
                        {
                            return new TcSmTreeItem(itemeni);
                        }
                    }
                }
                catch (Exception)
                { }
            }
            return null;
        }
        /// <summary>
        /// Supported only for V3x. Negative ids return null at once, and the ITcSysManager14
        /// interface is tried before ITcSysManager5.
        /// </summary>
        public TcSmTreeItem LookupTreeItemById(int itemId)
        {
            if (itemId > -1)
            {
                try
                {
                    if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
                    {
                        ITcSmTreeItem itemtc3 = null;

                        if (sysManTc3 is ITcSysManager14)
                            itemtc3 = ((ITcSysManager14)sysManTc3).LookupTreeItemById(0, itemId);
                        else if (sysManTc3 is ITcSysManager5)
                            itemtc3 = ((ITcSysManager5)sysManTc3).LookupTreeItemById(0, itemId);

                        if (itemtc3 != null)
                        {
                            return new TcSmTreeItem(itemtc3);
                        }
                    }

                }
                catch (Exception)
                { }
            }
            return null;
        }

        #endregion System Functions

        #region Link IO functions

        /// <summary>
        /// Offsets and size default to 0 and are passed through unchanged. ENI is not handled, and
        /// exceptions are swallowed, so the caller gets no signal when a link is not made.
        /// </summary>
        public void LinkVariables(string path1, string path2, int offs1 = 0, int offs2 = 0, int size = 0)
        {
            try
            {
                if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
                {
                    sysManTc2.LinkVariables(path1, path2, offs1, offs2, size);
                }
                else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
                {
                    sysManTc3.LinkVariables(path1, path2, offs1, offs2, size);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Mirrors LinkVariables: V2x and V3x only, with errors swallowed.
        /// </summary>
        public void UnLinkVariables(string path1, string path2)
        {
            try
            {
                if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
                {
                    sysManTc2.UnLinkVariables(path1, path2);
                }
                else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
                {
                    sysManTc3.UnlinkVariables(path1, path2);
                }
            }
            catch (Exception)
            { }
        }
        #endregion Link IO functions

        /// <summary>
        /// For ENI, readiness of the mailbox gateway stands in for the runtime being started. An
        /// unready backend or an exception gives false.
        /// </summary>
        public bool IsTwinCATStarted()
        {
            try
            {
                if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
                {
                    return sysManTc2.IsTwinCATStarted();
                }
                else if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
                {
                    return sysManTc3.IsTwinCATStarted();
                }
                else if (tcVersion == TwinCATVersion.ENI && eniMan != null)
                {
                    return eniMan.IsMailBoxGateWayReady();
                }
            }
            catch (Exception)
            { }
            return false;
        }

        #region Target Index, e.g. ams net id

        /// <summary>
        /// Returns null for ENI, for Unknown, for a V3x manager that implements neither interface,
        /// and when the call throws.
        /// </summary>
        public string GetTargetNetId()
        {
            try
            {
                if (tcVersion == TwinCATVersion.V2x && sysManTc2 != null)
                {
                    return sysManTc2.GetTargetNetId();
                }
                if (tcVersion == TwinCATVersion.V3x && sysManTc3 != null)
                {
                    if (sysManTc3 is ITcSysManager14)
                        return ((ITcSysManager14)sysManTc3).GetTargetNetId();
                    else if (sysManTc3 is ITcSysManager5)
                        return ((ITcSysManager5)sysManTc3).GetTargetNetId();
                }
            }
            catch (Exception)
            { }
            return null;
        }

        #endregion Target Index, e.g. ams net id

        #region ProjectVariants

        /// <summary>
        /// XML shape of one variant group; each member name is a repeated "Member" element.
        /// </summary>
        [Serializable]
        public class ProjectVariantsGroup
        {
            [XmlElement("Member")]
            public string[] Members { get; set; }
            public string Name { get; set; }
            public string Desc { get; set; }
        }

        [Serializable]
        public class Variant
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Root type deserialized from ProjectVariantConfig; groups and variants appear as repeated
        /// "Group" and "Variant" elements.
        /// </summary>
        [Serializable]
        public class ProjectVariants
        {
            [XmlElement("Group")]
            public ProjectVariantsGroup[] Groups { get; set; }
            [XmlElement("Variant")]
            public Variant[] Variants { get; set; }
        }

        /// <summary>
        /// Works only with an ITcSysManager14 manager that has a config string that deserializes. A
        /// current variant written in brackets, such as "[LineA]", returns the members of group
        /// "LineA". A plain name returns a one-element array if that variant is defined. An empty
        /// current variant returns every defined variant name. Every other case returns null.
        /// </summary>
        public string[] GetCurrentProjectVariant()
        {
            if (sysManTc3 != null)
            {
                if (sysManTc3 is ITcSysManager14)
                {
                    var sysMan14 = (ITcSysManager14)sysManTc3;
                    string prjVar = sysMan14.ProjectVariantConfig;
                    if (!string.IsNullOrEmpty(prjVar))
                    {
                        ProjectVariants prjVariants = null;
                        try
                        {
                            // A config that fails to deserialize is swallowed and leads to a null
                            // result.
                            prjVariants = ObjSerializer.XmlDeserializeFromString<ProjectVariants>(prjVar);
                        }
                        catch { }
                        if (prjVariants != null)
                        {
                            string curPrjVariant = sysMan14.CurrentProjectVariant;
                            if (!string.IsNullOrEmpty(curPrjVariant))
                            {
                                if (curPrjVariant.StartsWith("[") && curPrjVariant.EndsWith("]"))
                                {
                                    //remove "[" and "]"
                                    string grpName = curPrjVariant.TrimStart('[').TrimEnd(']');
                                    if (!string.IsNullOrEmpty(prjVar))
                                    {
                                        var varGrp = prjVariants.Groups?.FirstOrDefault(g => g.Name == grpName);
                                        if (varGrp != null)
                                            return varGrp.Members;
                                    }
                                }
                                else
                                {
                                    // Names are compared case-sensitively, and a name that is not
                                    // defined gives null rather than the raw name.
                                    var vari = prjVariants.Variants?.FirstOrDefault(v => v.Name == (curPrjVariant));
                                    if (vari != null)
                                        return new[] { curPrjVariant };
                                }
                            }
                            else
                            {
                                if (prjVariants.Variants != null)
                                    return prjVariants.Variants.Select(v => v.Name).ToArray();
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion ProjectVariants

        /// <summary>
        /// Does the managed cleanup once and skips finalization, since the class declares no
        /// finalizer work of its own.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the version 2 manager, releases the version 3 COM reference and clears it, and
        /// disconnects the gateway. With disposing false, nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (sysManTc2 != null)
                {
                    sysManTc2.Close();
                }
               
                if (sysManTc3 != null)
                {
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(sysManTc3) < 0) ;
                    sysManTc3 = null;
                }

                if (mbxGateway != null)
                {
                    mbxGateway.Disconnect();
                    mbxGateway = null;
                }
            }
        }
    }

}
