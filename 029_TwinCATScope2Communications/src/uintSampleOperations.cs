namespace TwinCAT.Scope2.Communications
{
    using System.IO;

    public struct uintSampleOperations : ISampleOperations<uint>
    {
        /// <summary>
        /// Bytes per sample, used by GetSize: 10 samples give 10 * 4 = 40 bytes.
        /// </summary>
        public static int SampleSize = 4;

        public uint[] CreateArray(uint length)
        {
            return new uint[length];
        }

        public uint Read(BinaryReader adsReader)
        {
            return adsReader.ReadUInt32();
        }

        /// <summary>
        /// Reads exactly count values in stream order. A count of zero returns an empty array
        /// without touching the reader.
        /// </summary>
        public uint[] ReadBlock(BinaryReader adsReader, uint count)
        {
            uint[] values = CreateArray(count);
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = adsReader.ReadUInt32();
            }
            return values;
        }

        public void Write(BinaryWriter adsWriter, uint value)
        {
            adsWriter.Write(value);
        }

        public void WriteBlock(BinaryWriter adsWriter, uint[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                adsWriter.Write(values[i]);
            }
        }

        /// <summary>
        /// Byte length of a sample block, for example 3 samples are 12 bytes.
        /// </summary>
        public int GetSize(int samples)
        {
            return samples * SampleSize;
        }
    }
}
