using System;
using System.IO;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// A Guid on the wire: its 16 bytes as Guid.ToByteArray gives them.
    /// </summary>
    internal static class GuidExtension
    {
        internal static Guid ReadGuid(this BinaryReader reader)
        {
            return new Guid(reader.ReadBytes(16));
        }

        internal static void WriteGuid(this BinaryWriter writer, Guid value)
        {
            writer.Write(value.ToByteArray());
        }
    }
}
