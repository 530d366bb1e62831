using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Gives access to the TwinCAT automation interfaces of the projects in the open solution. Each
    /// project lookup is keyed by the full project path.
    /// </summary>
    public interface ITcDM2Solution
    {
        #region properties
        /// <summary>
        /// derived SystemManager interface, rather the TCatSysManagerLib interface which is provided by TwinCAT installation.
        /// This indirect interface provides access to TMC files ...
        /// </summary>
        TCatSysManagerLib.ITcSysManager5 GetTcPrjSysMan5Object(string tcPrjPath);

        /// <summary>
        /// Same lookup as GetTcPrjSysMan5Object, typed to the newer ITcSysManager14 interface, for
        /// members that ITcSysManager5 lacks.
        /// </summary>
        TCatSysManagerLib.ITcSysManager14 GetTcPrjSysMan14Object(string tcPrjPath);

        /// <summary>
        /// derived RemoteManager interface, rather the TCatSysManagerLib interface which is provided by TwinCAT installation.
        /// </summary>
        TCatSysManagerLib.ITcRemoteManager GetTcPrjRemoteManObject(string tcPrjPath);

        /// <summary>
        /// a list of full path of tcproj files in the current solution
        /// </summary>
        /// <returns></returns>
        List<string> GetTcPrjFullPathsInSolution();

        /// <summary>
        /// a list of full path of tcmaprj files in the current solution
        /// </summary>
        /// <returns></returns>
        List<string> GetTcMDPrjFullPathsInSolution();

        /// <summary>
        /// version of VSShell
        /// </summary>
        string GetVSShellVersion();

        /// <summary>
        /// ITcSmTreeItem Interface for Drive Manager
        /// </summary>
        TCatSysManagerLib.ITcSmTreeItem5 CurrentTcSmTreeItem { get; set; }


        /// <param name="tcSysManager"></param>
        /// <param name="tcSmTreeItem"></param>
        /// <param name="xmlStr"></param>
        void EnsureConsumeXml(TcSysManager tcSysManager, TcSmTreeItem tcSmTreeItem, string xmlStr);

        
        #endregion
    }
}
