// Stand-in for the ADS library's type system contract (TwinCAT.TypeSystem): the symbols and data
// types of a device as its symbol loader reads them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace TwinCAT.TypeSystem
{
    /// <summary>
    /// The ADS library's DataTypeCategory has more categories than these; FunctionBlock, for
    /// example, is not defined in this stub.
    /// </summary>
    public enum DataTypeCategory
    {
        None = -1,
        Unknown = 0,
        Primitive = 1,
        Alias = 2,
        Enum = 3,
        Array = 4,
        Struct = 5,
        String = 10,
        Pointer = 13,
        Reference = 15,
    }

    [System.Flags]
    public enum PrimitiveTypeFlags
    {
        None = 0,
        Signed = 1,
        Unsigned = 2,
        Float = 4,
        Bool = 8,
    }

    /// <summary>
    /// This stub has only Flat, while the ADS library also offers VirtualTree and DynamicTree.
    /// </summary>
    public enum SymbolsLoadMode
    {
        /// <summary>The device's symbols as a list, each with its sub-symbols.</summary>
        Flat,
    }

    /// <summary>A name/value attribute of a type, member or symbol.</summary>
    public interface ITypeAttribute
    {
        string Name { get; }
        string Value { get; }
    }

    public interface IDataType
    {
        int Id { get; }
        string Name { get; }
        string Namespace { get; }
        string FullName { get; }
        string Comment { get; }
        DataTypeCategory Category { get; }
        int Size { get; }
        int BitSize { get; }
        int ByteSize { get; }
        bool IsBitType { get; }
        bool IsByteAligned { get; }
        bool IsContainer { get; }
        bool IsPointer { get; }
        bool IsPrimitive { get; }
        bool IsReference { get; }
        ReadOnlyCollection<ITypeAttribute> Attributes { get; }
    }

    public interface IPrimitiveType : IDataType
    {
        PrimitiveTypeFlags PrimitiveFlags { get; }
    }

    public interface IStringType : IDataType
    {
        Encoding Encoding { get; }
    }

    public interface IAliasType : IDataType
    {
        IDataType BaseType { get; }
    }

    public interface IEnumType : IDataType
    {
        IDataType BaseType { get; }
        string[] GetNames();
        object[] GetValues();
    }

    public interface IDimension
    {
        int LowerBound { get; }
        int ElementCount { get; }
    }

    public interface IArrayType : IDataType
    {
        IDataType ElementType { get; }
        ReadOnlyCollection<IDimension> Dimensions { get; }
    }

    public interface IMember
    {
        string InstanceName { get; }
        string TypeName { get; }
        IDataType DataType { get; }
        string Comment { get; }
        int Offset { get; }
        int ByteOffset { get; }
        int BitOffset { get; }
        int Size { get; }
        int BitSize { get; }
        int ByteSize { get; }
        bool IsPointer { get; }
        bool IsReference { get; }
        ReadOnlyCollection<ITypeAttribute> Attributes { get; }
    }

    public interface IStructType : IDataType
    {
        IDataType BaseType { get; }
        ReadOnlyCollection<IMember> Members { get; }
    }

    public interface IPointerType : IDataType
    {
        IDataType ReferencedType { get; }
    }

    public interface IReferenceType : IDataType
    {
        IDataType ReferencedType { get; }
    }

    public interface IRpcMethodParameter
    {
        string Name { get; }
        string TypeName { get; }
        string Comment { get; }
        int Size { get; }
    }

    public interface IRpcMethod
    {
        string Name { get; }
        string Comment { get; }
        string ReturnType { get; }
        int ReturnTypeSize { get; }
        ReadOnlyCollection<IRpcMethodParameter> Parameters { get; }
    }

    public interface IRpcCallableType : IDataType
    {
        ReadOnlyCollection<IRpcMethod> RpcMethods { get; }
    }

    public interface ISymbol
    {
        string InstanceName { get; }
        string InstancePath { get; }
        string TypeName { get; }
        IDataType DataType { get; }
        DataTypeCategory Category { get; }
        string Comment { get; }
        ISymbol Parent { get; }
        ReadOnlySymbolCollection SubSymbols { get; }
        ReadOnlyCollection<ITypeAttribute> Attributes { get; }
        int Size { get; }
        int BitSize { get; }
        int ByteSize { get; }
        bool IsBitType { get; }
        bool IsByteAligned { get; }
        bool IsContainerType { get; }
        bool IsPrimitiveType { get; }
        bool IsPointer { get; }
        bool IsReference { get; }
        bool IsPersistent { get; }
        bool IsReadOnly { get; }
        bool IsRecursive { get; }
    }

    /// <summary>A symbol whose value can be read from its device.</summary>
    public interface IValueSymbol : ISymbol
    {
    }

    /// <summary>
    /// This stub cannot look up a symbol by its instance path, unlike the ADS library's collection,
    /// which can (for example Symbols["MAIN.x"]).
    /// </summary>
    public class ReadOnlySymbolCollection : ReadOnlyCollection<ISymbol>
    {
        public ReadOnlySymbolCollection(IList<ISymbol> symbols) : base(symbols) { }
    }

    public interface ISymbolLoader
    {
        ReadOnlySymbolCollection Symbols { get; }
    }
}
