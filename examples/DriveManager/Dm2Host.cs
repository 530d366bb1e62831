using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon;
using TCatSysManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays Visual Studio's solution for the drive manager engine (008): each TwinCAT 3 project
    /// (.tsproj) is a configuration of the XAE stand-in, opened from its file the first time the
    /// engine asks for it; the XML that the engine stores into an item is consumed by the item.
    /// </summary>
    public class Dm2Host : ITcDM2Solution, ITcDriveReporter
    {
        private readonly Dictionary<string, TcSysManagerClass> projects = new Dictionary<string, TcSysManagerClass>(StringComparer.OrdinalIgnoreCase);

        public ITcSysManager5 GetTcPrjSysMan5Object(string tcPrjPath) => GetTcPrjSysMan14Object(tcPrjPath);

        public ITcSysManager14 GetTcPrjSysMan14Object(string tcPrjPath)
        {
            if (!projects.TryGetValue(tcPrjPath, out var sysman))
            {
                sysman = new TcSysManagerClass();
                sysman.OpenConfiguration(tcPrjPath);
                if (EtherCATCache != null)
                    sysman.SetSpecialFolderOrFilePath(201, EtherCATCache);
                projects[tcPrjPath] = sysman;
            }
            return sysman;
        }

        /// <summary>The EtherCAT cache that XAE reports for the projects opened from now on (its special file 201).</summary>
        public string EtherCATCache { get; private set; }

        /// <summary>Builds the EtherCAT cache of a folder of device descriptions in the out folder, as XAE keeps one.</summary>
        public void UseDescriptions(string esiFolder, string outDir)
        {
            Directory.CreateDirectory(outDir);
            EtherCATCache = Path.Combine(Path.GetFullPath(outDir), "EtherCATCache.xml");
            EtherCATDevicePool.Instance.SetESIFilesLocation(Path.GetFullPath(esiFolder), EtherCATCache);
        }

        public ITcRemoteManager GetTcPrjRemoteManObject(string tcPrjPath) => GetTcPrjSysMan14Object(tcPrjPath) as ITcRemoteManager;

        public List<string> GetTcPrjFullPathsInSolution() => projects.Keys.ToList();

        public List<string> GetTcMDPrjFullPathsInSolution() => new List<string>();

        public string GetVSShellVersion() => "17.0";

        public ITcSmTreeItem5 CurrentTcSmTreeItem { get; set; }

        public void EnsureConsumeXml(TcSysManager tcSysManager, TcSmTreeItem tcSmTreeItem, string xmlStr) => tcSmTreeItem.ConsumeXml(xmlStr);

        /// <summary>
        /// A drive manager project in the folder with the drives of the project's (first) EtherCAT
        /// master, as the package makes it when the drive manager is added to a TwinCAT project.
        /// </summary>
        public DriveLogic OpenProject(string tsproj, string dir, Privalix.TcMbxGateway.MbxGatewaySettings gateway = null)
        {
            var logic = new DriveLogic(this, dir, this) { MbxGatewaySettings = gateway };
            logic.DMProj.DriveRefs.AddRange(logic.GetDriveRefsFromTwinCATEtherCATMaster(tsproj, logic.GetEtherCATMasters(tsproj).First(), false));
            return logic;
        }

        /// <summary>
        /// Closes each drive's TwinCAT logic as the engine closes one (ResetTwinCATLogic), so that their ADS
        /// workers stop and the host's process can end.
        /// </summary>
        public static void CloseProject(DriveLogic logic)
        {
            foreach (var drvRef in logic.DMProj.DriveRefs)
                logic.ResetTwinCATLogic(drvRef.Data);
        }

        /// <summary>The drive's logic made from its tree item alone, without ADS.</summary>
        public TwinCATLogic Offline(DriveLogic logic, string tsproj, TcDMDrive drive)
        {
            var sysman = logic.GetTcSysManager(tsproj);
            return TwinCATLogic.CreateInstanceWithoutAds(sysman.LookupTreeItem(drive.TcLink.IoItemPathName).GetTreeItem(), drive, sysman.TcVersion, this);
        }

        /// <summary>The reports of the engine, printed as they come.</summary>
        public List<string> Reports { get; } = new List<string>();

        public void OutputError(string error, string src = null) => Report("error", error, src);

        public void OutputMessage(string message, string src = null) => Report("message", message, src);

        public void OutputWarning(string warning, string src = null) => Report("warning", warning, src);

        public void AddPopupMessage(string message) => Report("popup", message, null);

        public void ClearPopupMessages()
        {
        }

        public string GetPopupMessages() => string.Empty;

        private void Report(string kind, string text, string src)
        {
            string line = kind + ": " + text + (string.IsNullOrEmpty(src) ? "" : " (" + src + ")");
            Reports.Add(line);
            Console.Error.WriteLine(line);
        }
    }
}
