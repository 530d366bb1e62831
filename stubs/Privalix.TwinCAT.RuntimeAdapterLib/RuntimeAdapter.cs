// Stand-in for the runtime adapter of the user-mode TwinCAT runtime (Privalix.TwinCAT.RuntimeAdapterLib):
// a runtime holding objects of module classes, tasks and mappings. A task runs in simulated time: its first
// cycle takes the time of the first sample its sources have, each further cycle is one cycle time later. In a
// cycle the sources write their newest sample up to that time into their targets, the task's objects run in
// the order they were made (each followed by the mappings from its outputs) and the sinks take their samples.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using Privalix.TwinCAT.RuntimeProxyLib;
using Privalix.TwinCAT.TypeSystem;

namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    public delegate void TcObjectEventHandler(uint oid);

    public class TcRuntimeAdapter : ITcRuntimeCore
    {
        private readonly List<TcComObjectAdapter> objects = new List<TcComObjectAdapter>();
        private readonly Dictionary<Guid, TcModuleClass> classes = new Dictionary<Guid, TcModuleClass>();
        private readonly List<Thread> tasks = new List<Thread>();
        private uint nextObjectId = 0x01010010;
        private volatile bool running;

        internal TcRuntimeAdapter(TcRuntimeClusterAdapter cluster)
        {
            Cluster = cluster;
            TypeSystem = new TcTypeSystemAdapter();
            Runtime = new TcRuntimeProxy(this);
        }

        public event TcObjectEventHandler ObjectRegistered;
        public event TcObjectEventHandler ObjectRemoved;

        public TcRuntimeClusterAdapter Cluster { get; private set; }
        public TcRuntimeProxy Runtime { get; private set; }
        public TcTypeSystemAdapter TypeSystem { get; private set; }
        public bool IsRunning => running;

        public IEnumerable<TcComObjectAdapter> Objects
        {
            get { lock (objects) return objects.ToList(); }
        }

        public TcComObjectAdapter GetObjectByOid(uint oid)
        {
            lock (objects) return objects.FirstOrDefault(o => o.ObjectId == oid);
        }

        public TcComObjectAdapter GetObjectByIndexGroup(uint indexGroup)
        {
            lock (objects) return objects.FirstOrDefault(o => o.IndexGroup == indexGroup);
        }

        /// <summary>Creates an object of the class; objectId uint.MaxValue gives it a new id.</summary>
        public TcComObjectAdapter CreateObjectFromClsid(Guid clsid, string name, TC_TCOM_STATE state, uint objectId)
        {
            return Create(clsid, name, state, objectId, null, null);
        }

        public void CreateTask(ref TcComObjectAdapter task, uint cycleTimeNs, uint priority, uint affinity, string name)
        {
            task = Create(Guid.Parse(BuiltInClasses.TaskClsid), name, TC_TCOM_STATE.TC_TCOM_STATE_PREOP, uint.MaxValue, null, t =>
            {
                t.SetParameterValue("CycleTime", cycleTimeNs);
                t.SetParameterValue("Priority", priority);
                t.SetParameterValue("Affinity", affinity);
            });
        }

        /// <summary>A mapping that copies size bytes from one process image to another (index group and offset).</summary>
        public void CreateMapping(ref TcComObjectAdapter mapping, uint srcIndexGroup, uint srcIndexOffset, uint dstIndexGroup, uint dstIndexOffset, uint size)
        {
            var src = AreaAt(srcIndexGroup, srcIndexOffset, size);
            var dst = AreaAt(dstIndexGroup, dstIndexOffset, size);
            mapping = Create(Guid.Parse(BuiltInClasses.MappingClsid), string.Format("Mapping {0}->{1}", src.Item1.Name, dst.Item1.Name), TC_TCOM_STATE.TC_TCOM_STATE_PREOP, uint.MaxValue, null, m =>
            {
                m.SetParameterValue("Source.PID", srcIndexOffset);
                m.SetParameterValue("Source.Context", src.Item2.ContextId);
                m.SetParameterValue("Target.PID", dstIndexOffset);
                m.SetParameterValue("Target.Context", dst.Item2.ContextId);
                m.SetParameterValue("ByteSize", size);
                m.SetParameterValue("Map.SrcADI", src.Item1.ObjectId);
                m.SetParameterValue("Map.DstADI", dst.Item1.ObjectId);
            });
        }

        internal TcComObjectAdapter Create(Guid clsid, string name, TC_TCOM_STATE state, uint objectId, XElement instance, Action<TcComObjectAdapter> setup)
        {
            TcModuleClass cls;
            if (!classes.TryGetValue(clsid, out cls))
            {
                cls = Cluster.LoadClass(clsid);
                if (cls == null)
                    throw new COMException("Class " + clsid.ToString("B") + " is not known.", unchecked((int)0x80040154));
                if (cls.File != null)
                    TcModuleClass.RegisterDataTypes(cls.File, TypeSystem);
                classes[clsid] = cls;
            }
            if (objectId == uint.MaxValue)
            {
                // a new object gets a new id and a name no other object has
                objectId = nextObjectId;
                var names = new HashSet<string>(Objects.Select(o => o.Name));
                for (int n = 1; names.Contains(name); n++)
                    name = string.Format("{0}_{1}", name.Split('_')[0], n);
            }
            if (GetObjectByOid(objectId) != null)
                throw new COMException(string.Format("Object id #x{0:X8} is in use.", objectId), unchecked((int)0x98110711));
            nextObjectId = Math.Max(nextObjectId, objectId + 1);

            var description = instance != null && (instance.Element("Parameters") != null || instance.Element("DataAreas") != null) ? instance : cls.Description;
            var obj = new TcComObjectAdapter(this, cls, objectId, name, TcConfigurationXml.CreateSymbols(description, TypeSystem));
            foreach (var p in TcModuleClass.PropertiesOf(instance ?? cls.Description))
                obj.Configuration.Properties.CreateItem(p.Name, p.Value, null);
            var extension = (string)cls.Description.Element("Extension");
            if (extension != null)
                obj.AddExtension(Activator.CreateInstance(System.Type.GetType(extension, true)));
            if (cls.Description.Element("ViewModel") != null)
                obj.AddExtension(new TcComObjectViewModel(obj));
            setup?.Invoke(obj);
            obj.SetState(state);
            lock (objects)
                objects.Add(obj);
            Cluster.WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_DEBUG, string.Format("Object '{0}' (#x{1:X8}) created.", name, objectId));
            ObjectRegistered?.Invoke(objectId);
            return obj;
        }

        public void RemoveObject(uint oid)
        {
            var obj = GetObjectByOid(oid);
            if (obj == null)
                throw new COMException(string.Format("Object #x{0:X8} not found.", oid), unchecked((int)0x98110701));
            obj.SetState(TC_TCOM_STATE.TC_TCOM_STATE_INIT);
            lock (objects)
                objects.Remove(obj);
            ObjectRemoved?.Invoke(oid);
        }

        public void SetObjectStates(TC_TCOM_STATE state)
        {
            foreach (var obj in Objects)
                obj.SetState(state);
        }

        public string ExportConfiguration()
        {
            return TcConfigurationXml.Export(Objects).ToString();
        }

        public void ExportConfigurationFile(string path)
        {
            TcConfigurationXml.Export(Objects).Save(path);
        }

        /// <summary>Replaces all objects by those of the configuration.</summary>
        public void LoadConfiguration(string xml)
        {
            Load(XElement.Parse(xml));
        }

        public void LoadConfigurationFile(string path)
        {
            Load(XElement.Load(path));
        }

        private void Load(XElement configuration)
        {
            var modules = configuration.Element("System")?.Element("Modules");
            if (modules == null)
                throw new COMException("No System/Modules in the configuration.", unchecked((int)0x98110706));
            foreach (var obj in Objects)
                RemoveObject(obj.ObjectId);
            foreach (var m in modules.Elements("Module"))
                Create(Guid.Parse(m.Element("CLSID").Value), (string)m.Element("InstanceName"), TC_TCOM_STATE.TC_TCOM_STATE_PREOP,
                    TcModuleClass.ParseId((string)m.Element("ObjectId")), m, null);
            Cluster.WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_INFO, "Configuration loaded.");
        }

        /// <summary>The object and data area that hold size bytes at this address.</summary>
        private Tuple<TcComObjectAdapter, TcDataArea> AreaAt(uint indexGroup, uint indexOffset, uint size)
        {
            var obj = GetObjectByIndexGroup(indexGroup);
            var area = obj?.DataAreas.FirstOrDefault(a => indexOffset >= a.IndexOffset && indexOffset - a.IndexOffset + size <= a.Image.Length);
            if (area == null)
                throw new COMException(string.Format("No data at #x{0:X8}:#x{1:X8} ({2} bytes).", indexGroup, indexOffset, size), unchecked((int)0x98110703));
            return Tuple.Create(obj, area);
        }

        public byte[] ReadImage(uint indexGroup, uint indexOffset, uint size)
        {
            var at = AreaAt(indexGroup, indexOffset, size);
            var data = new byte[size];
            Array.Copy(at.Item2.Image, indexOffset - at.Item2.IndexOffset, data, 0, size);
            return data;
        }

        public void WriteImage(uint indexGroup, uint indexOffset, byte[] data)
        {
            var at = AreaAt(indexGroup, indexOffset, (uint)data.Length);
            Array.Copy(data, 0, at.Item2.Image, indexOffset - at.Item2.IndexOffset, data.Length);
        }

        void ITcRuntimeCore.StartTasks()
        {
            running = true;
            foreach (var task in Objects.Where(o => o.ClassId == Guid.Parse(BuiltInClasses.TaskClsid) && o.State == TC_TCOM_STATE.TC_TCOM_STATE_OP))
            {
                var thread = new Thread(() => RunTask(task)) { IsBackground = true, Name = task.Name };
                tasks.Add(thread);
                thread.Start();
            }
            Cluster.WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_INFO, string.Format("Runtime started with {0} task(s).", tasks.Count));
        }

        void ITcRuntimeCore.SignalStop()
        {
            running = false;
        }

        void ITcRuntimeCore.JoinTasks()
        {
            foreach (var t in tasks)
                t.Join(30000);
            tasks.Clear();
            Cluster.WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_INFO, "Runtime stopped.");
        }

        private static bool IsOp(TcComObjectAdapter o) { return o.State == TC_TCOM_STATE.TC_TCOM_STATE_OP; }

        private void RunTask(TcComObjectAdapter task)
        {
            ulong? time = null;
            try
            {
                while (running)
                {
                    var all = Objects;
                    var members = all.Where(o => o.Task == task && IsOp(o)).ToList();
                    var ids = new HashSet<uint>(members.Select(o => o.ObjectId));
                    var extensions = all.Where(IsOp).SelectMany(o => o.AdapterExtensions).ToList();
                    var sources = extensions.OfType<ITcTaskSource>().Where(s => ids.Contains(s.TargetObjectId)).ToList();
                    var sinks = extensions.OfType<ITcTaskSink>().Where(s => ids.Contains(s.TargetObjectId)).ToList();
                    var mappings = all.Where(o => o.ClassId == Guid.Parse(BuiltInClasses.MappingClsid) && IsOp(o)).ToList();

                    foreach (var s in sources)
                        s.Request(time ?? 0);
                    if (!running)
                        break;
                    if (time == null)
                        time = sources.Select(s => s.NextSampleTime).Where(t => t != null).Min();
                    bool delivered = time != null && sources.Aggregate(false, (any, s) => s.Deliver(time.Value) | any);
                    if (!delivered && sources.All(s => s.NextSampleTime == null))
                    {
                        // nothing new to work on: the task waits at this time
                        Thread.Sleep(10);
                        continue;
                    }
                    foreach (var obj in members)
                    {
                        obj.Execute();
                        foreach (var m in mappings.Where(m => m.GetParameterValue("Map.SrcADI") == obj.ObjectId))
                        {
                            var src = obj.IndexGroup;
                            var dst = GetObjectByOid(m.GetParameterValue("Map.DstADI")).IndexGroup;
                            WriteImage(dst, m.GetParameterValue("Target.PID"), ReadImage(src, m.GetParameterValue("Source.PID"), m.GetParameterValue("ByteSize")));
                        }
                    }
                    foreach (var s in sinks)
                        s.Collect(time.Value);
                    time += Math.Max(1u, task.GetParameterValue("CycleTime"));
                }
            }
            catch (Exception ex)
            {
                Cluster.WriteLog(TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_ERROR, string.Format("Task '{0}': {1}", task.Name, ex.Message));
                running = false;
                Runtime.SetState(TC_ADS_STATE.TC_ADS_STATE_ERROR);
            }
        }
    }
}
