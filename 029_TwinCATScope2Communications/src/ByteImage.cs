using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// An image sample: the bytes of an image file (e.g. PNG or BMP) as recorded.
    /// </summary>
    public class ByteImage
    {
        public ByteImage()
            : this(new byte[0])
        {
        }

        public ByteImage(byte[] imageData)
        {
            ImageData = imageData ?? new byte[0];
        }

        public byte[] ImageData { get; set; }

        /// <summary>
        /// Bytes of the sample on the wire: the Int64 length, then the image bytes.
        /// </summary>
        public int GetByteSize()
        {
            return sizeof(long) + ImageData.Length;
        }
    }

    /// <summary>
    /// Reads and writes image samples: an Int64 byte count (the eight header bytes), then the
    /// image bytes. DefaultSize is the image size assumed where only a sample count is known.
    /// </summary>
    public struct byteImageSampleOperations : IVariableSampleOperations<ByteImage>
    {
        public uint DefaultSize { get; set; }

        public ByteImage[] CreateArray(uint length)
        {
            return new ByteImage[length];
        }

        public ByteImage Read(BinaryReader reader)
        {
            long length = reader.ReadInt64();
            return new ByteImage(reader.ReadBytes((int)length));
        }

        public ByteImage[] ReadBlock(BinaryReader reader, uint length)
        {
            ByteImage[] images = CreateArray(length);
            for (int i = 0; i < images.Length; i++)
                images[i] = Read(reader);
            return images;
        }

        public void Write(BinaryWriter writer, ByteImage image)
        {
            byte[] data = image?.ImageData ?? new byte[0];
            writer.Write((long)data.Length);
            writer.Write(data);
        }

        public void WriteBlock(BinaryWriter writer, ByteImage[] images)
        {
            foreach (ByteImage image in images)
                Write(writer, image);
        }

        public int GetSize(int length)
        {
            return length * (sizeof(long) + (int)DefaultSize);
        }

        public int GetSize(ByteImage image)
        {
            return image?.GetByteSize() ?? sizeof(long);
        }

        public int GetSize(List<ByteImage> images)
        {
            int size = 0;
            foreach (ByteImage image in images)
                size += GetSize(image);
            return size;
        }
    }
}
