/*
 * Declares four plain enumerations. Each starts at zero with its first member, so Undefined,
 * Unknown and VariableName are the default values.
 */
namespace TwinCAT.Analytics.DataScout
{
    public enum ElementDisplay
    {
        VariableName,
        ValuePreview,
        Nothing
    }      

    public enum ArrayClass
    {
        Undefined,
        SinglePrimitive,
        SingleStruct,
        MultiPrimitive,
        MultiStruct
    }

    public enum ContainerTypes
    {
        Struct, Array
    }

    public enum ExportState
    {
        Unknown,
        Started,
        Finished,
        Canceled,
        Error
    }
}
