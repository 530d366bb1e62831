using System.IO;
using System.Text;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A name and value pair describing a record, e.g. the file a record was read from.
    /// Binary form: name and value as length-prefixed UTF-8 strings.
    /// </summary>
    public class Tag : ITag
    {
        public Tag()
            : this("", "")
        {
        }

        public Tag(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public void Read(BinaryReader reader)
        {
            this.Name = reader.ReadString();
            this.Value = reader.ReadString();
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(this.Name ?? "");
            writer.Write(this.Value ?? "");
        }

        public int GetBufferSize()
        {
            return StringSize(this.Name) + StringSize(this.Value);
        }

        public override string ToString()
        {
            return this.Name + "=" + this.Value;
        }

        /// <summary>
        /// Bytes BinaryWriter.Write(string) produces: a 7-bit encoded length, then the UTF-8 bytes.
        /// </summary>
        internal static int StringSize(string s)
        {
            int length = Encoding.UTF8.GetByteCount(s ?? "");
            int prefix = 1;
            for (int rest = length >> 7; rest != 0; rest >>= 7)
                prefix++;
            return prefix + length;
        }
    }
}
