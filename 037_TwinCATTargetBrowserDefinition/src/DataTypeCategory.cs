using System;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// Category of a data type or symbol. The values up to Interface are those of the ADS type
    /// system's category, so its values convert by a cast; the others are the browser's own.
    /// </summary>
    public enum DataTypeCategory
    {
        None = 0,
        Primitive = 1,
        Alias = 2,
        Enum = 3,
        Array = 4,
        Struct = 5,
        FunctionBlock = 6,
        Program = 7,
        Function = 8,
        SubRange = 9,
        String = 10,
        Bitset = 12,
        Pointer = 13,
        Union = 14,
        Reference = 15,
        Interface = 16,
        StringW = 100,
        AnyString = 101,
        Redefine = 102,
        Custom = 103,
        StaticFunctionBlock = 104
    }

    /// <summary>
    /// Properties of a primitive data type.
    /// </summary>
    [Flags]
    public enum PrimitiveTypeFlags
    {
        None = 0,
        Integer = 1,
        Unsigned = 2,
        Float = 4
    }
}
