using System.Collections.ObjectModel;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A symbol (variable instance) of a target as the browser shows it.
    /// </summary>
    public interface ISymbol
    {
        DataTypeCategory Category { get; }
        ISymbol Parent { get; }
        ReadOnlyCollection<ISymbol> SubSymbols { get; }
        bool IsContainerType { get; }
        bool IsPrimitiveType { get; }
        bool IsPersistent { get; }
        bool IsReadOnly { get; }
        bool IsRecursive { get; }
        IDataType DataType { get; }
        string TypeName { get; }
        string InstanceName { get; }
        string InstancePath { get; }
        bool IsReference { get; }
        bool IsPointer { get; }
        string Comment { get; }
        int Size { get; }
        bool IsBitType { get; }
        int BitSize { get; }
        int ByteSize { get; }
        bool IsByteAligned { get; }
        /// <summary>
        /// The attributes of the symbol instance.
        /// </summary>
        ReadOnlyCollection<IProperty> Properties { get; }
    }

    /// <summary>
    /// A symbol whose value can be previewed by the extension that provides it.
    /// </summary>
    public interface IValueSymbol : ISymbol
    {
    }
}
