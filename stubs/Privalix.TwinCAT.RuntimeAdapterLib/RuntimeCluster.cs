// Stand-in for the runtime cluster of the user-mode TwinCAT runtime (Privalix.TwinCAT.RuntimeAdapterLib):
// the catalogue of module classes (the runtime's own and those described in the work folder), the log,
// and the runtimes made on it.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Privalix.TwinCAT.RuntimeProxyLib;

namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    public delegate void TcLogEventHandler(TC_LOGMSG_TYPE msgType, string msg);

    /// <summary>Asks for the file that describes a class; an empty path means the runtime's own classes.</summary>
    public class TcResolveTmcPathEventArgs : EventArgs
    {
        public TcResolveTmcPathEventArgs(Guid classId) { ClassId = classId; }
        public Guid ClassId { get; private set; }
        public string Path { get; private set; }
        public void SetPath(string path) { Path = path; }
    }

    public class TcRuntimeClusterAdapter
    {
        private readonly TcModuleClassManager classManager = new TcModuleClassManager();

        public TcRuntimeClusterAdapter()
        {
            foreach (var m in XElement.Parse(BuiltInClasses.Xml).Elements("Module"))
                classManager.ModuleInfos.Add(new TcModuleClass(m, null, null));
        }

        public event TcLogEventHandler Log;
        public event EventHandler<TcResolveTmcPathEventArgs> ResolveTmcPath;

        public object GlobalModuleClassManager => classManager;

        public string WorkDir { get; private set; }

        /// <summary>Reads the module classes described in the work folder's *.tmc files.</summary>
        public void Init(string workDir)
        {
            WorkDir = workDir;
            if (string.IsNullOrEmpty(workDir) || !Directory.Exists(workDir))
            {
                WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_WARN, "Work folder '" + workDir + "' not found.");
                return;
            }
            foreach (var file in Directory.GetFiles(workDir, "*.tmc").OrderBy(f => f))
            {
                var root = XElement.Load(file);
                foreach (var m in root.Elements("Module"))
                    classManager.ModuleInfos.Add(new TcModuleClass(m, root, Path.GetFullPath(file)));
            }
            WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_INFO, string.Format("{0} module classes known.", classManager.ModuleInfos.Count()));
        }

        public TcRuntimeAdapter CreateRuntime()
        {
            return new TcRuntimeAdapter(this);
        }

        public void WriteLog(TC_LOGMSG_TYPE type, string message)
        {
            Log?.Invoke(type, message);
        }

        /// <summary>The class of this id, read from the file that the cluster's user names for it, else
        /// one of the runtime's own classes; null if neither has it.</summary>
        internal TcModuleClass LoadClass(Guid clsid)
        {
            var args = new TcResolveTmcPathEventArgs(clsid);
            ResolveTmcPath?.Invoke(this, args);
            if (!string.IsNullOrEmpty(args.Path))
            {
                var root = XElement.Load(args.Path);
                var m = root.Elements("Module").FirstOrDefault(x => Guid.Parse(x.Element("CLSID").Value) == clsid);
                return m == null ? null : new TcModuleClass(m, root, args.Path);
            }
            var builtIn = classManager.ModuleInfos.LookupItemByClassId(clsid) as TcModuleClass;
            return builtIn != null && builtIn.Path == null ? builtIn : null;
        }
    }
}
