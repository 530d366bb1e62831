// Stand-in for the symbols of the user-mode TwinCAT runtime (Privalix.TwinCAT.TypeSystem): data areas
// with their symbols, parameters with their value instances, and the buffers that hold the values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TwinCAT.TypeSystem
{
    /// <summary>Value instances of a symbol: a parameter has all three, a data area symbol its value only.</summary>
    public enum tcVALUEINST { TCVALUEINST_DEFAULT = 1, TCVALUEINST_INIT = 2, TCVALUEINST_VALUE = 3 }

    public enum TcDataAccessMethod { Cached = 1 }

    public enum TcDataAreaType { TCDW_IN, TCDW_OUT }

    [Flags]
    public enum TcDataAreaFlags { None = 0, TCDFL_ARRAY_OF_BYTE = 1, TCDFL_NO_CODEGEN = 2 }

    [Flags]
    public enum TcDataAreaSymbolFlags { None = 0, TCSE_MAPPABLE = 1 }

    [Flags]
    public enum TcParameterFlags { None = 0, ReadOnly = 1, NoCodeGeneration = 32 }

    /// <summary>Who writes a parameter value besides the engine: a PLC reads or writes it.</summary>
    public enum TcValueAccessMode { ReadWrite, PlcRead, PlcWrite }

    /// <summary>The bytes behind one or more symbols.</summary>
    public class TcTypedBuffer
    {
        public TcTypedBuffer(uint size) { Data = new byte[size]; }
        public byte[] Data { get; private set; }

        public void Resize(uint size, bool keepData)
        {
            var d = new byte[size];
            if (keepData)
                Array.Copy(Data, d, Math.Min(d.Length, Data.Length));
            Data = d;
        }
    }

    /// <summary>The object that symbols belong to: their names start with its name; its index group
    /// addresses them.</summary>
    public interface ITcSymbolOwner
    {
        string Name { get; }
        uint IndexGroup { get; }
    }

    public interface ITcSymbol
    {
        string Name { get; }
        string ShortName { get; }
        ITcText DisplayName { get; }
        ITcText Comment { get; }
        ITcType Type { get; }
        ITcSymbol RootSymbol { get; }
        ITcSymbol ParentSymbol { get; }
        long BitOffset { get; }
        long BitSize { get; }
        TcSymbolCollection SubSymbols { get; }
        ITcValue GetValue(tcVALUEINST instance = tcVALUEINST.TCVALUEINST_VALUE);
        ITcValue GetValue(int instance);
        void AttachBuffer(int accessMethod, TcTypedBuffer buffer);
        TcTypedBuffer GetBuffer(TcDataAccessMethod accessMethod);
    }

    public interface ITcAdsSymbol : ITcSymbol
    {
        uint IndexGroup { get; }
        uint IndexOffset { get; }
    }

    public interface ITcDataAreaSymbol : ITcSymbol
    {
        ITcModulePropertyCollection DataAreaSymbolProperties { get; }
    }

    public interface ITcDataArea : ITcAdsSymbol
    {
        TcDataAreaType AreaType { get; }
        int AreaNo { get; }
        TcDataAreaFlags Flags { get; }
        string Xml { get; }
        uint ContextId { get; }
        TcDataAreaSymbolCollection Symbols { get; }
        TcTarget Target { get; }
        void UpdateSymbolBitOffsets();
        void UpdateDataType();
        uint GetByteSize(TcTarget target);
    }

    public interface ITcParameter : ITcAdsSymbol
    {
        uint Ptcid { get; }
        TcTypeCategory Category { get; }
        ITcModulePropertyCollection ParameterProperties { get; }
        bool IsReadOnly { get; }
        TcParameterFlags Flags { get; }
    }

    public interface ITcArrayParameter : ITcParameter
    {
        TcArrayDim GetDim(int dimension);
        void SetDim(int dimension, TcArrayDim dim);
    }

    public interface ITcInterfacePointer : ITcSymbol
    {
        Guid InterfaceId { get; }
    }

    public class TcSymbolCollection : IEnumerable<TcSymbol>
    {
        protected readonly List<TcSymbol> items = new List<TcSymbol>();

        public TcSymbolCollection() { }
        public TcSymbolCollection(IEnumerable<TcSymbol> symbols) { items.AddRange(symbols); }

        public TcSymbol this[int index] => items[index];
        public int Count => items.Count;

        public void Add(TcSymbol symbol) { items.Add(symbol); }

        /// <summary>The parameter with this id (PTCID), or null.</summary>
        public TcSymbol LookupItemByPid(uint ptcid)
        {
            return items.OfType<TcParameter>().FirstOrDefault(p => p.Ptcid == ptcid);
        }

        public TcSymbol LookupItemByName(string shortName)
        {
            return items.FirstOrDefault(s => s.ShortName == shortName);
        }

        public IEnumerator<TcSymbol> GetEnumerator() { return items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The symbols of a data area; created, removed and laid out by the module at run time.</summary>
    public class TcDataAreaSymbolCollection : TcSymbolCollection
    {
        private readonly TcDataArea area;
        internal TcDataAreaSymbolCollection(TcDataArea area) { this.area = area; }

        public TcSymbol CreateItem(string name, ITcTypeRef typeRef, int reserved, TcDataAreaSymbolFlags flags, long bitOffset, long bitOffsetX64, TcPropertyCollection properties)
        {
            var s = new TcSymbol(name, ((TcTypeRef)typeRef).DataType, area, bitOffset, null, null, properties ?? new TcPropertyCollection());
            items.Add(s);
            return s;
        }

        public void RemoveItem(ITcDataAreaSymbol symbol) { items.Remove((TcSymbol)symbol); }

        public void RemoveAll() { items.Clear(); }
    }

    /// <summary>A symbol of a data area, an element of a parameter or a member of a structure.</summary>
    public class TcSymbol : ITcDataAreaSymbol, ITcAdsSymbol
    {
        private readonly string displayName;
        private TcTypedBuffer attached;
        private TcSymbolCollection subSymbols;

        public TcSymbol(string shortName, TcDataType type, TcSymbol parent, long bitOffset, string displayName, string comment, TcPropertyCollection properties)
        {
            ShortName = shortName;
            DataType = type;
            Parent = parent;
            BitOffset = bitOffset;
            this.displayName = displayName;
            Comment = comment == null ? null : new TcText(comment);
            PropertyItems = properties ?? new TcPropertyCollection();
        }

        /// <summary>Set on the top symbols (data areas, parameters) by the object they belong to.</summary>
        public ITcSymbolOwner Owner { get; set; }
        public TcSymbol Parent { get; private set; }
        public TcDataType DataType { get; protected set; }
        public TcPropertyCollection PropertyItems { get; private set; }
        /// <summary>The display name as declared, null if none was.</summary>
        public string DeclaredDisplayName => displayName;
        /// <summary>The type's GUID as declared in the description the symbol was made from.</summary>
        public string DeclaredTypeGuid { get; set; }

        public string ShortName { get; private set; }
        public virtual string Name
        {
            get
            {
                if (Parent == null)
                    return Owner == null ? ShortName : Owner.Name + "." + ShortName;
                return Parent.Type.TypeCategory == TcTypeCategory.Array ? Parent.Name + ShortName.Substring(Parent.ShortName.Length) : Parent.Name + "." + ShortName;
            }
        }
        public ITcText DisplayName => new TcText(displayName ?? ShortName);
        public ITcText Comment { get; private set; }
        public ITcType Type => DataType;
        public ITcSymbol ParentSymbol => Parent;
        public ITcSymbol RootSymbol => Parent == null ? null : (Parent.RootSymbol ?? Parent);
        public long BitOffset { get; set; }
        public long BitSize => DataType.GetByteSize() * 8L;
        public ITcModulePropertyCollection DataAreaSymbolProperties => PropertyItems;

        public virtual uint IndexGroup => Parent != null ? Parent.IndexGroup : Owner == null ? 0 : Owner.IndexGroup;
        public virtual uint IndexOffset => Parent.IndexOffset + (uint)(BitOffset / 8);

        /// <summary>Byte offset of the value in the buffer of the top symbol.</summary>
        protected internal virtual int ValueOffset => Parent == null ? 0 : (Parent is TcDataArea ? 0 : Parent.ValueOffset) + (int)(BitOffset / 8);

        /// <summary>The buffer that holds a value instance, null where the symbol has none.</summary>
        protected internal virtual TcTypedBuffer SlotBuffer(int instance)
        {
            if (attached != null && instance == (int)tcVALUEINST.TCVALUEINST_VALUE)
                return attached;
            return Parent == null ? null : Parent.SlotBuffer(instance);
        }

        protected internal virtual TcValueAccessMode AccessMode => Parent == null ? TcValueAccessMode.ReadWrite : Parent.AccessMode;

        public ITcValue GetValue(tcVALUEINST instance = tcVALUEINST.TCVALUEINST_VALUE) { return GetValue((int)instance); }

        public ITcValue GetValue(int instance)
        {
            var buffer = SlotBuffer(instance);
            return buffer == null ? null : new TcValue(buffer, ValueOffset, DataType, AccessMode);
        }

        public void AttachBuffer(int accessMethod, TcTypedBuffer buffer) { attached = buffer; }

        public TcTypedBuffer GetBuffer(TcDataAccessMethod accessMethod) { return SlotBuffer((int)tcVALUEINST.TCVALUEINST_VALUE); }

        /// <summary>Elements of an array, members of a structure; made from the type.</summary>
        public virtual TcSymbolCollection SubSymbols
        {
            get
            {
                if (subSymbols == null)
                {
                    var t = DataType.TypeCategory == TcTypeCategory.Alias ? DataType.BaseType : DataType;
                    if (t.TypeCategory == TcTypeCategory.Array)
                    {
                        uint size = t.BaseType.GetByteSize();
                        int lower = t.Dimensions.Count > 0 ? t.Dimensions[0].LowerBound : 0;
                        subSymbols = new TcSymbolCollection(Enumerable.Range(0, t.ElementCount).Select(i =>
                            new TcSymbol(string.Format("{0}[{1}]", ShortName, lower + i), t.BaseType, this, i * size * 8L, null, null, null)));
                    }
                    else
                        subSymbols = new TcSymbolCollection(t.Members.Select(m => new TcSymbol(m.Name, m.Type, this, m.Offset * 8L, null, null, null)));
                }
                return subSymbols;
            }
        }

        protected void ResetSubSymbols() { subSymbols = null; }

        public override string ToString() { return Name; }
    }

    /// <summary>A data area: its symbols lie in one buffer (the process image of the area); index
    /// offsets of its symbols start at AreaNo * 0x10000.</summary>
    public class TcDataArea : TcSymbol, ITcDataArea
    {
        private TcTypedBuffer buffer = new TcTypedBuffer(0);

        public TcDataArea(string name, int areaNo, TcDataAreaType areaType, uint contextId, TcDataAreaFlags flags, string xml)
            : base(name, null, null, 0, null, null, null)
        {
            AreaNo = areaNo;
            AreaType = areaType;
            ContextId = contextId;
            Flags = flags;
            Xml = xml;
            Symbols = new TcDataAreaSymbolCollection(this);
            UpdateDataType();
        }

        public TcDataAreaType AreaType { get; private set; }
        public int AreaNo { get; private set; }
        public TcDataAreaFlags Flags { get; private set; }
        public string Xml { get; private set; }
        public uint ContextId { get; private set; }
        public TcDataAreaSymbolCollection Symbols { get; private set; }
        public override TcSymbolCollection SubSymbols => Symbols;
        public TcTarget Target => TcTarget.Native;
        public override uint IndexOffset => (uint)AreaNo * 0x10000;

        /// <summary>Lays the symbols out one after the other in their order.</summary>
        public void UpdateSymbolBitOffsets()
        {
            long offset = 0;
            foreach (var s in Symbols)
            {
                s.BitOffset = offset;
                offset += s.BitSize;
            }
        }

        /// <summary>Makes the area's type (and its buffer) fit its symbols; the values are kept.</summary>
        public void UpdateDataType()
        {
            uint size = Symbols.Count == 0 ? 0 : (uint)Symbols.Max(s => (s.BitOffset + s.BitSize + 7) / 8);
            DataType = new TcDataType(ShortName, Guid.Empty, TcTypeCategory.Struct, size);
            if (buffer.Data.Length != size)
                buffer.Resize(size, true);
        }

        public uint GetByteSize(TcTarget target) { return DataType.GetByteSize(target); }

        protected internal override TcTypedBuffer SlotBuffer(int instance)
        {
            return instance == (int)tcVALUEINST.TCVALUEINST_VALUE ? buffer : null;
        }

        public byte[] Image => buffer.Data;
    }

    /// <summary>A parameter with its default, init and online value.</summary>
    public class TcParameter : TcSymbol, ITcArrayParameter
    {
        private readonly TcTypedBuffer[] slots = new TcTypedBuffer[4];
        private TcTypedBuffer online;
        private readonly TcValueAccessMode accessMode;

        public TcParameter(string name, uint ptcid, TcDataType type, string displayName, string comment, TcPropertyCollection properties,
            TcParameterFlags flags, TcValueAccessMode accessMode)
            : base(name, type, null, 0, displayName, comment, properties)
        {
            Ptcid = ptcid;
            Flags = flags;
            this.accessMode = accessMode;
            for (int i = 1; i < slots.Length; i++)
                slots[i] = new TcTypedBuffer(type.GetByteSize());
            online = slots[(int)tcVALUEINST.TCVALUEINST_VALUE];
        }

        public uint Ptcid { get; private set; }
        public TcParameterFlags Flags { get; private set; }
        public bool IsReadOnly => (Flags & TcParameterFlags.ReadOnly) != 0;
        public ITcModulePropertyCollection ParameterProperties => PropertyItems;
        public override uint IndexOffset => Ptcid;
        protected internal override TcValueAccessMode AccessMode => accessMode;

        /// <summary>Arrays and structures are combined parameters: each element is a symbol of its own.</summary>
        public TcTypeCategory Category
        {
            get
            {
                var t = DataType.TypeCategory == TcTypeCategory.Alias ? DataType.BaseType : DataType;
                return t.TypeCategory == TcTypeCategory.Array || t.TypeCategory == TcTypeCategory.Struct ? TcTypeCategory.CombinedType : t.TypeCategory;
            }
        }

        protected internal override TcTypedBuffer SlotBuffer(int instance)
        {
            if (instance == (int)tcVALUEINST.TCVALUEINST_VALUE)
                return base.SlotBuffer(instance) ?? online;
            return instance > 0 && instance < slots.Length ? slots[instance] : null;
        }

        public TcArrayDim GetDim(int dimension)
        {
            var d = DataType.Dimensions[dimension];
            return new TcArrayDim(d.LowerBound, d.Elements);
        }

        /// <summary>Gives the array another bound: a new array type; the values are kept as far as they fit.</summary>
        public void SetDim(int dimension, TcArrayDim dim)
        {
            var dims = DataType.Dimensions.Select((d, i) => i == dimension ? dim : d);
            string name = string.Format("ARRAY [{0}] OF {1}", string.Join(",", dims.Select(d => d.LowerBound + ".." + (d.LowerBound + d.Elements - 1))), DataType.BaseType.Name);
            var t = new TcDataType(name, Guid.NewGuid(), TcTypeCategory.Array, 0, DataType.BaseType);
            t.Dimensions.AddRange(dims.Select(d => new TcArrayDim(d.LowerBound, d.Elements)));
            DataType = t;
            foreach (var s in slots.Where(s => s != null))
                s.Resize(t.GetByteSize(), true);
            ResetSubSymbols();
        }
    }
}
