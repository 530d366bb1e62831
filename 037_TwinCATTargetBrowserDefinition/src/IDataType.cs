using System.Collections.ObjectModel;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A data type of a target: its category, sizes, base type and, depending on the category, its
    /// members, enum values, array dimensions and methods.
    /// </summary>
    public interface IDataType
    {
        int Id { get; }
        DataTypeCategory Category { get; }
        PrimitiveTypeFlags Flags { get; }
        string Name { get; }
        string Namespace { get; }
        string FullName { get; }
        string Comment { get; }
        int Size { get; }
        int BitSize { get; }
        int ByteSize { get; }
        string BaseTypeName { get; }
        IDataType BaseType { get; }
        ReadOnlyCollection<IMethodInfo> MethodInfos { get; }
        ReadOnlyCollection<ISubItemInfo> SubItemInfos { get; }
        ReadOnlyCollection<IEnumInfo> EnumInfos { get; }
        ReadOnlyCollection<IArrayInfo> ArrayInfos { get; }
        ReadOnlyCollection<IProperty> Properties { get; }
        bool IsPrimitive { get; }
        bool IsContainer { get; }
        bool IsPointer { get; }
        bool IsReference { get; }
        bool IsBitType { get; }
        bool IsByteAligned { get; }
    }

    /// <summary>
    /// A member of a struct or union data type.
    /// </summary>
    public interface ISubItemInfo
    {
        string Name { get; }
        string Comment { get; }
        int Size { get; }
        int BitSize { get; }
        int ByteSize { get; }
        string TypeName { get; }
        IDataType DataType { get; }
        ReadOnlyCollection<IProperty> Properties { get; }
        /// <summary>Offset in bits.</summary>
        int Offset { get; }
        int ByteOffset { get; }
        int BitOffset { get; }
        bool IsPointer { get; }
        bool IsReference { get; }
    }

    /// <summary>
    /// A method (RPC method) of a data type.
    /// </summary>
    public interface IMethodInfo
    {
        string Name { get; }
        string Comment { get; }
        string ReturnType { get; }
        /// <summary>Size of the return type in bytes.</summary>
        int ReturnTypeSize { get; }
        ReadOnlyCollection<IMethodParamInfo> ParameterInfos { get; }
    }

    /// <summary>
    /// A parameter of a method.
    /// </summary>
    public interface IMethodParamInfo
    {
        string Name { get; }
        string Comment { get; }
        string TypeName { get; }
        /// <summary>Size in bytes.</summary>
        int Size { get; }
    }

    /// <summary>
    /// One dimension of an array data type.
    /// </summary>
    public interface IArrayInfo
    {
        int ElementCount { get; }
        int LowerBound { get; }
    }

    /// <summary>
    /// One value of an enum data type.
    /// </summary>
    public interface IEnumInfo
    {
        string Name { get; }
        object Value { get; }
    }

    /// <summary>
    /// A named attribute of a symbol, data type or member.
    /// </summary>
    public interface IProperty
    {
        string Name { get; }
        string Value { get; }
    }
}
