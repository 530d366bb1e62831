using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// The data types a track can hold, one instance each, so that types compare by reference:
    /// the single (scalar) types, an array type per scalar type, the strings and the structure
    /// types. A type's id, written to project files, is its place in <see cref="Types"/>.
    /// </summary>
    public class TypeManager
    {
        /// <summary>
        /// A type's id is its index here and is saved in project files. Appending keeps existing
        /// ids; inserting or reordering changes them.
        /// </summary>
        private readonly List<DataType> _types = new List<DataType>();
        private readonly SimpleType _string, _wstring, _struct, _structArray;

        public static TypeManager Instance { get; } = new TypeManager();

        private TypeManager()
        {
            // The scalars come first, and the array types below are added in this same order.
            var scalars = new[]
            {
                new SimpleType("BOOL", Scope2DataType.BIT, TypeCode.Boolean, 0, 1),
                new SimpleType("SINT", Scope2DataType.INT8, TypeCode.SByte, sbyte.MinValue, sbyte.MaxValue),
                new SimpleType("USINT", Scope2DataType.UINT8, TypeCode.Byte, 0, byte.MaxValue),
                new SimpleType("INT", Scope2DataType.INT16, TypeCode.Int16, short.MinValue, short.MaxValue),
                new SimpleType("UINT", Scope2DataType.UINT16, TypeCode.UInt16, 0, ushort.MaxValue),
                new SimpleType("DINT", Scope2DataType.INT32, TypeCode.Int32, int.MinValue, int.MaxValue),
                new SimpleType("UDINT", Scope2DataType.UINT32, TypeCode.UInt32, 0, uint.MaxValue),
                new SimpleType("LINT", Scope2DataType.INT64, TypeCode.Int64, long.MinValue, long.MaxValue),
                new SimpleType("ULINT", Scope2DataType.UINT64, TypeCode.UInt64, 0, ulong.MaxValue),
                new SimpleType("REAL", Scope2DataType.REAL32, TypeCode.Single, -(1 << 24), 1 << 24),
                new SimpleType("LREAL", Scope2DataType.REAL64, TypeCode.Double, double.MinValue, double.MaxValue),
            };
            _types.AddRange(scalars);
            // The strings have no Scope2 type and are the only types of adjustable size.
            _string = new SimpleType("STRING", null, TypeCode.String, 0, 0, true);
            _wstring = new SimpleType("WSTRING", null, TypeCode.String, 0, 0, true);
            _types.Add(_string);
            _types.Add(_wstring);
            foreach (var s in scalars)
                _types.Add(new SimpleType("ARRAY OF " + s.Name, s.ScopeType, s.SystemType, s.Min, s.Max, false, s));
            _struct = new SimpleType("STRUCT", null, TypeCode.Object, 0, 0);
            _structArray = new SimpleType("ARRAY OF STRUCT", null, TypeCode.Object, 0, 0, false, _struct);
            _types.Add(_struct);
            _types.Add(_structArray);
            // This must run after every type is added, because each type's compatible list is
            // built from the full list at this point.
            foreach (SimpleType t in _types)
                t.SetCompatible(_types.Cast<SimpleType>());
        }

        public IEnumerable<DataType> Types => _types;
        /// <summary>
        /// The single types are the scalars and both strings. The container types are the arrays,
        /// the structure array and the structure.
        /// </summary>
        public IEnumerable<DataType> SingleTypes => _types.Cast<SimpleType>().Where(x => x.Element == null && x != _struct);
        public IEnumerable<DataType> ContainerTypes => _types.Cast<SimpleType>().Where(x => x.Element != null || x == _struct);

        public DataType GetStringType() => _string;
        public DataType GetWStringType() => _wstring;
        public DataType GetStructType() => _struct;
        public DataType GetStructArrayType() => _structArray;
        public DataType GetDoubleType() => GetSingleType(TypeCode.Double);
        public DataType GetLongType() => GetSingleType(TypeCode.Int64);

        public DataType GetSingleType(TypeCode code) =>
            SingleTypes.FirstOrDefault(x => x.SystemType == code && x != _wstring);

        /// <summary>The element type of an array type; a single type is returned as it is.</summary>
        public DataType GetSingleType(DataType type) => (type as SimpleType)?.Element ?? type;

        public DataType GetDataType(Scope2DataType type)
        {
            // Both string kinds map to STRING. WSTRING is only found through a symbol's type name.
            // A Scope2 type with no single type gives null.
            if (type == Scope2DataType.STRING_255 || type == Scope2DataType.STRING_VAR)
                return _string;
            return SingleTypes.FirstOrDefault(x => x.ScopeType == type);
        }

        /// <summary>The type of a browser symbol, the element type for an array.</summary>
        public DataType GetDataType(TwinCAT.Measurement.Scope.API.SymbolInfo symbol)
        {
            if (symbol.TypeInfo.Category == DataTypeCategory.Struct)
                return _struct;
            if (symbol.TypeInfo.Name != null && symbol.TypeInfo.Name.StartsWith("WSTRING", StringComparison.OrdinalIgnoreCase))
                return _wstring;
            return GetDataType(symbol.TypeInfo.ScopeType);
        }

        /// <summary>
        /// An id out of range gives null.
        /// </summary>
        public DataType GetDataType(int id) => id >= 0 && id < _types.Count ? _types[id] : null;

        /// <summary>
        /// A type not made here gives -1.
        /// </summary>
        public int GetTypeId(DataType type) => _types.IndexOf(type);

        public DataType GetArrayType(Scope2DataType type) =>
            _types.Cast<SimpleType>().FirstOrDefault(x => x.Element != null && x.ScopeType == type);

        public DataType GetArrayType(TwinCAT.Measurement.Scope.API.SymbolInfo symbol) =>
            GetDataType(symbol) == _struct ? _structArray : GetArrayType(symbol.TypeInfo.ScopeType);

        private sealed class SimpleType : DataType
        {
            private readonly Scope2DataType? _scopeType;
            private readonly TypeCode _systemType;
            private readonly string _name;
            private readonly bool _adjustable;

            public SimpleType(string name, Scope2DataType? scopeType, TypeCode systemType, double min, double max, bool adjustable = false, SimpleType element = null)
            {
                _name = name;
                _scopeType = scopeType;
                _systemType = systemType;
                Min = min;
                Max = max;
                _adjustable = adjustable;
                Element = element;
            }

            public double Min { get; }
            public double Max { get; }
            public SimpleType Element { get; }
            public override Scope2DataType? ScopeType => _scopeType;
            public override TypeCode SystemType => _systemType;
            public override string Name => _name;
            public override bool AdjustableSize => _adjustable;
            /// <summary>
            /// Numeric means a scalar: the strings and structures have no Scope2 type, and arrays
            /// have an Element.
            /// </summary>
            private bool Numeric => _scopeType != null && Element == null;

            private IEnumerable<SimpleType> _all;
            public void SetCompatible(IEnumerable<SimpleType> all)
            {
                _all = all;
                _setCompatibleTypes();
            }

            /// <summary>
            /// A numeric type takes every numeric type whose range it holds (REAL exactly up to 2^24);
            /// a string type takes both strings, an array type the arrays of the types its
            /// element takes, a structure type the structure types.
            /// </summary>
            protected override void _setCompatibleTypes()
            {
                // Example: LINT takes DINT, since -2^31..2^31-1 lies inside its range. ULINT does
                // not take SINT, because its minimum is 0. LREAL takes every numeric type.
                _compatibleTypes = _all.Where(t =>
                    t == this ||
                    (Numeric && t.Numeric && t.Min >= Min && t.Max <= Max) ||
                    (_systemType == TypeCode.String && t._systemType == TypeCode.String) ||
                    (_systemType == TypeCode.Object && t._systemType == TypeCode.Object) ||
                    (Element != null && t.Element != null && Element.Numeric && t.Element.Numeric && t.Element.Min >= Element.Min && t.Element.Max <= Element.Max))
                    .Cast<DataType>().ToList();
            }

            public override object Cast(object x)
            {
                // Null, structure types and arrays pass through unconverted.
                if (x == null || _systemType == TypeCode.Object || x is Array)
                    return x;
                // Convert.ChangeType throws OverflowException when the value is outside the type's
                // range, and InvalidCastException or FormatException when it cannot be converted.
                return Convert.ChangeType(x, _systemType, System.Globalization.CultureInfo.InvariantCulture);
            }

            public override string ToString() => _name;
        }
    }
}
