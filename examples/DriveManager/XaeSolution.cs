using System;
using System.Collections.Generic;
using System.IO;
using CalreTra.TcDriveManagerLib;
using TCatSysManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// The engineering host's part for the drive manager library: the solution that hands out the
    /// system manager of each TwinCAT project. A project path is opened as the XAE stand-in's
    /// configuration file (TcSmConfiguration XML) once, and the same manager is handed out after.
    /// </summary>
    public class XaeSolution : ITcDM2Solution
    {
        private readonly Dictionary<string, TcSysManagerClass> projects = new Dictionary<string, TcSysManagerClass>(StringComparer.OrdinalIgnoreCase);

        public ITcSmTreeItem5 CurrentTcSmTreeItem { get; set; }

        /// <summary>The XML that EnsureConsumeXml wrote, by item path, in order.</summary>
        public List<KeyValuePair<string, string>> Consumed { get; } = new List<KeyValuePair<string, string>>();

        public TcSysManagerClass Open(string tcPrjPath)
        {
            if (!projects.TryGetValue(tcPrjPath, out var sysman))
            {
                sysman = new TcSysManagerClass();
                if (File.Exists(tcPrjPath)) sysman.OpenConfiguration(tcPrjPath);
                projects.Add(tcPrjPath, sysman);
            }
            return sysman;
        }

        public ITcSysManager5 GetTcPrjSysMan5Object(string tcPrjPath) => Open(tcPrjPath);

        public ITcSysManager14 GetTcPrjSysMan14Object(string tcPrjPath) => Open(tcPrjPath);

        public ITcRemoteManager GetTcPrjRemoteManObject(string tcPrjPath) => Open(tcPrjPath);

        public List<string> GetTcPrjFullPathsInSolution() => new List<string>(projects.Keys);

        public List<string> GetTcMDPrjFullPathsInSolution() => new List<string>();

        public string GetVSShellVersion() => "15.0";

        public void EnsureConsumeXml(TcSysManager tcSysManager, TcSmTreeItem tcSmTreeItem, string xmlStr)
        {
            Consumed.Add(new KeyValuePair<string, string>(tcSmTreeItem.PathName, xmlStr));
            tcSmTreeItem.ConsumeXml(xmlStr);
        }
    }
}
