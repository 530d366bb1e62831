// Stand-in for the object adapters of the user-mode TwinCAT runtime (Privalix.TwinCAT.RuntimeAdapterLib):
// an object of a module class with its configuration, symbols (data areas and parameters), state and
// adapter extensions. Every module class behaves alike here: in each cycle of its task an object hands
// the value of each input on to the output of the same name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Privalix.TwinCAT.RuntimeProxyLib;
using Privalix.TwinCAT.TypeSystem;

namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    public delegate void TcObjectStateChangedEventHandler(uint oid, [ComAliasName("TcRuntimeProxyLib.TC_TCOM_STATE")] TC_TCOM_STATE prevState, [ComAliasName("TcRuntimeProxyLib.TC_TCOM_STATE")] TC_TCOM_STATE newState);

    /// <summary>An extension of an object, made from the type named in its class (&lt;Extension&gt;).</summary>
    public interface ITcAdapterExtension
    {
        void Attach(TcComObjectAdapter owner);
    }

    /// <summary>An extension that feeds its target object's process image in the cycles of the target's task.</summary>
    public interface ITcTaskSource : ITcAdapterExtension
    {
        uint TargetObjectId { get; }
        /// <summary>Time of the oldest sample not handed on yet, null if there is none.</summary>
        ulong? NextSampleTime { get; }
        /// <summary>Tells the source that the task needs its data up to this time.</summary>
        void Request(ulong time);
        /// <summary>Writes the newest sample up to this time into the target; false if there was none.</summary>
        bool Deliver(ulong time);
    }

    /// <summary>An extension that takes a sample of its target object's process image after each cycle.</summary>
    public interface ITcTaskSink : ITcAdapterExtension
    {
        uint TargetObjectId { get; }
        void Collect(ulong time);
    }

    public interface ITcComObjectAdapter
    {
        uint ObjectId { get; }
        string Name { get; set; }
        Guid ClassId { get; }
        TC_TCOM_STATE State { get; }
        void SetState(TC_TCOM_STATE state);
        TcComObjectConfiguration Configuration { get; }
        IEnumerable<object> AdapterExtensions { get; }
        void AssignTask(TcComObjectAdapter task, uint contextId, uint priority);
    }

    public class TcContext
    {
        public TcContext(uint id) { Id = id; }
        public uint Id { get; private set; }
        public TcComObjectAdapter Task { get; internal set; }
        public uint Priority { get; internal set; }
    }

    /// <summary>What describes an object: its class, instance name and properties, its symbols.</summary>
    public class TcComObjectConfiguration
    {
        private readonly TcComObjectAdapter obj;

        internal TcComObjectConfiguration(TcComObjectAdapter obj)
        {
            this.obj = obj;
            Contexts = new List<TcContext> { new TcContext(0) };
        }

        public TcPropertyCollection Properties { get; } = new TcPropertyCollection();
        public TcSymbolCollection Symbols => obj.Symbols;
        public IEnumerable<TcParameter> Parameters => obj.Symbols.OfType<TcParameter>();
        public string InstanceName => obj.Name;
        public ITcText DisplayName => obj.Class.DisplayName;
        public Guid Clsid => obj.Class.Clsid;
        public Guid Guid => obj.Class.Guid;
        public string ClassFactory => obj.Class.ClassFactory;
        public string Group => obj.Class.GroupInfo.Name;
        public bool IsHidden => obj.Class.IsHidden;
        public string TcSmClass => obj.Class.TcSmClass;
        public IList<TcContext> Contexts { get; private set; }
        public Array GetImageData(bool large) { return obj.Class.GetImageData(large); }
    }

    public class TcComObjectAdapter : ITcComObjectAdapter, ITcSymbolOwner
    {
        private readonly TcComObjectProxy proxy;
        private readonly List<object> extensions = new List<object>();

        internal TcComObjectAdapter(TcRuntimeAdapter runtime, TcModuleClass cls, uint objectId, string name, IEnumerable<TcSymbol> symbols)
        {
            RuntimeAdapter = runtime;
            Class = cls;
            proxy = new TcComObjectProxy(objectId, name, cls.Clsid);
            State = TC_TCOM_STATE.TC_TCOM_STATE_INIT;
            Symbols = new TcSymbolCollection(symbols);
            foreach (var s in Symbols)
                s.Owner = this;
            Configuration = new TcComObjectConfiguration(this);
        }

        public event TcObjectStateChangedEventHandler StateChanged;

        public TcRuntimeAdapter RuntimeAdapter { get; private set; }
        public TcModuleClass Class { get; private set; }
        public object Instance => proxy;
        public uint ObjectId => proxy.ObjectId;
        public string Name { get { return proxy.Name; } set { proxy.Name = value; } }
        public Guid ClassId => Class.Clsid;
        public TC_TCOM_STATE State { get; private set; }
        public TcComObjectConfiguration Configuration { get; private set; }
        public TcSymbolCollection Symbols { get; private set; }
        public IEnumerable<object> AdapterExtensions => extensions;
        public uint IndexGroup => 0x03000000 | (ObjectId & 0xFFFFFF);
        public IEnumerable<TcDataArea> DataAreas => Symbols.OfType<TcDataArea>();
        /// <summary>The task that runs the object (of its first context), null if none.</summary>
        public TcComObjectAdapter Task => Configuration.Contexts[0].Task;

        internal void AddExtension(object extension)
        {
            extensions.Add(extension);
            (extension as ITcAdapterExtension)?.Attach(this);
        }

        /// <summary>Goes step by step to the state (INIT, PREOP, SAFEOP, OP), reporting each step.</summary>
        public void SetState(TC_TCOM_STATE state)
        {
            while (State != state)
            {
                var prev = State;
                State = State < state ? State + 1 : State - 1;
                StateChanged?.Invoke(ObjectId, prev, State);
            }
        }

        public void AssignTask(TcComObjectAdapter task, uint contextId, uint priority)
        {
            var context = Configuration.Contexts.FirstOrDefault(c => c.Id == contextId);
            if (context == null)
                throw new COMException("No context " + contextId + " in object " + Name + ".", unchecked((int)0x98110701));
            context.Task = task;
            context.Priority = priority;
        }

        public TcParameter GetParameter(string shortName)
        {
            var p = Symbols.LookupItemByName(shortName) as TcParameter;
            if (p == null)
                throw new COMException("No parameter " + shortName + " in object " + Name + ".", unchecked((int)0x98110701));
            return p;
        }

        /// <summary>The online value of a 4-byte parameter.</summary>
        public uint GetParameterValue(string shortName)
        {
            return BitConverter.ToUInt32(GetParameter(shortName).GetValue().Data, 0);
        }

        /// <summary>Sets init and online value of a 4-byte parameter.</summary>
        public void SetParameterValue(string shortName, uint value)
        {
            var p = GetParameter(shortName);
            p.GetValue(tcVALUEINST.TCVALUEINST_INIT).Data = BitConverter.GetBytes(value);
            p.GetValue().Data = BitConverter.GetBytes(value);
        }

        /// <summary>One cycle of the module: each output takes the value of the input of the same name.</summary>
        internal void Execute()
        {
            var inputs = DataAreas.Where(a => a.AreaType == TcDataAreaType.TCDW_IN).SelectMany(a => a.Symbols).ToList();
            foreach (var output in DataAreas.Where(a => a.AreaType == TcDataAreaType.TCDW_OUT).SelectMany(a => a.Symbols))
            {
                var input = inputs.FirstOrDefault(i => i.ShortName == output.ShortName);
                if (input != null)
                    output.GetValue().Data = input.GetValue().Data;
            }
        }

        /// <summary>Clears the process image of the object.</summary>
        internal void ResetImage()
        {
            foreach (var area in DataAreas)
                Array.Clear(area.Image, 0, area.Image.Length);
        }

        public override string ToString() { return Name; }
    }
}
