namespace TwinCAT.Scope2.Communications
{
    using System.IO;

    public struct ulongSampleOperations : ISampleOperations<ulong>
    {
        /// <summary>
        /// Bytes per sample, used by GetSize: 10 samples give 10 * 8 = 80 bytes.
        /// </summary>
        public static int SampleSize = 8;

        public ulong[] CreateArray(uint length)
        {
            return new ulong[length];
        }

        public ulong Read(BinaryReader adsReader)
        {
            return adsReader.ReadUInt64();
        }

        /// <summary>
        /// Reads exactly count values in stream order. A count of zero returns an empty array
        /// without touching the reader.
        /// </summary>
        public ulong[] ReadBlock(BinaryReader adsReader, uint count)
        {
            ulong[] values = CreateArray(count);
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = adsReader.ReadUInt64();
            }
            return values;
        }

        public void Write(BinaryWriter adsWriter, ulong value)
        {
            adsWriter.Write(value);
        }

        public void WriteBlock(BinaryWriter adsWriter, ulong[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                adsWriter.Write(values[i]);
            }
        }

        /// <summary>
        /// Byte length of a sample block, for example 3 samples are 24 bytes.
        /// </summary>
        public int GetSize(int samples)
        {
            return samples * SampleSize;
        }
    }
}
