// Stand-in for the XAE project package's automation interface (TCatSysManagerPkgLib): the system
// manager project as the project's own wrapper implements and forwards it.
using System;
using TCatSysManagerLib;

namespace TCatSysManagerPkgLib
{
    public enum AUTOMATION_MODE
    {
    }

    public interface ITCatSysManagerProject
    {
        AUTOMATION_MODE AutomationMode { get; set; }

        void GetDocument(ref IntPtr ppIoConfigDoc);

        void SetDocument(IntPtr pIoConfigDoc);

        TcSmCommands GetSystemManagerCommandInterface();

        int HasLoggerOutput();

        void RescanApplication(string appName, string symFileName, uint pSymbolBuffer);
    }
}
