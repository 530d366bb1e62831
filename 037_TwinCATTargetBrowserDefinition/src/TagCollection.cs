using System.Collections.Generic;
using System.IO;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// The tags of a record. Binary form: an Int32 count, then the tags.
    /// </summary>
    public class TagCollection : List<ITag>, ITagCollection
    {
        public void Read(BinaryReader reader)
        {
            // Replaces the contents rather than appending.
            this.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Tag tag = new Tag();
                tag.Read(reader);
                this.Add(tag);
            }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(this.Count);
            foreach (ITag tag in this)
                tag.Write(writer);
        }

        public int GetBufferSize()
        {
            // 4 bytes for the Int32 count that Write puts first. For example, tags of 10 and 6
            // bytes give 20.
            int size = 4;
            foreach (ITag tag in this)
                size += tag.GetBufferSize();
            return size;
        }
    }
}
