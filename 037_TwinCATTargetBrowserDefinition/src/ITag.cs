/*
 * Declares a read-only name and value pair that is binary serialisable through
 * IBinarySerializable.
 */
namespace TwinCAT.TargetBrowser.Definition
{
    public interface ITag : IBinarySerializable
    {
        string Name { get; }
        string Value { get; }
    }
}
