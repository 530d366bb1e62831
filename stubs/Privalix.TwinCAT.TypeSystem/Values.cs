// Stand-in for the values of the user-mode TwinCAT runtime (Privalix.TwinCAT.TypeSystem): a value is a
// view of the bytes that a symbol's value instance takes in its buffer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TwinCAT.TypeSystem
{
    public interface ITcValue
    {
        byte[] Data { get; set; }
        ITcValueCollection SubValues { get; }
        ITcType Type { get; }
        TcValueAccessMode AccessMode { get; }
        void SetValueString(string text);
    }

    public interface ITcValueCollection : IEnumerable<ITcValue>
    {
        ITcValue this[int index] { get; }
        int Count { get; }
    }

    public class TcValue : ITcValue, ITcValueCollection
    {
        private readonly TcTypedBuffer buffer;
        private readonly int offset;
        private readonly TcDataType type;
        private List<ITcValue> subValues;

        public TcValue(TcTypedBuffer buffer, int offset, TcDataType type, TcValueAccessMode accessMode)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.type = type;
            AccessMode = accessMode;
        }

        public ITcType Type => type;
        public TcValueAccessMode AccessMode { get; private set; }

        /// <summary>A copy of the value's bytes; set writes them back (as many as the value takes).</summary>
        public byte[] Data
        {
            get
            {
                var d = new byte[type.GetByteSize()];
                Array.Copy(buffer.Data, offset, d, 0, Math.Max(0, Math.Min(d.Length, buffer.Data.Length - offset)));
                return d;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                Array.Copy(value, 0, buffer.Data, offset, Math.Min(value.Length, Math.Min(type.GetByteSize(), buffer.Data.Length - offset)));
            }
        }

        public void SetValueString(string text) { Data = type.Encode(text); }

        /// <summary>Elements of an array, members of a structure.</summary>
        public ITcValueCollection SubValues
        {
            get
            {
                if (subValues == null)
                {
                    var t = type.TypeCategory == TcTypeCategory.Alias ? type.BaseType : type;
                    subValues = t.TypeCategory == TcTypeCategory.Array
                        ? Enumerable.Range(0, t.ElementCount).Select(i => (ITcValue)new TcValue(buffer, offset + i * (int)t.BaseType.GetByteSize(), t.BaseType, AccessMode)).ToList()
                        : t.Members.Select(m => (ITcValue)new TcValue(buffer, offset + (int)m.Offset, m.Type, AccessMode)).ToList();
                }
                return this;
            }
        }

        ITcValue ITcValueCollection.this[int index] => subValues[index];
        int ITcValueCollection.Count => subValues.Count;
        IEnumerator<ITcValue> IEnumerable<ITcValue>.GetEnumerator() { return subValues.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return subValues.GetEnumerator(); }
    }
}
