using System.IO;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// An object that writes itself to and reads itself from a binary stream; GetBufferSize is the
    /// number of bytes Write produces.
    /// </summary>
    public interface IBinarySerializable
    {
        void Read(BinaryReader reader);
        void Write(BinaryWriter writer);
        int GetBufferSize();
    }
}
