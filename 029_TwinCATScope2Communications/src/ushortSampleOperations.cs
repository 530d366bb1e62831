/*
 * Supplies the ushort-specific sample operations behind ISampleOperations<ushort>: comparisons
 * against ushort or double thresholds, reading and writing 2-byte samples through BinaryReader and
 * BinaryWriter, and converting to and from raw byte buffers. The struct keeps no instance state,
 * and GetSize relies only on the static SampleSize. The buffer methods copy with Buffer.BlockCopy,
 * which counts bytes, so sample counts are doubled there. The array overloads allocate new arrays
 * and never alias the caller's data.
 */
namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.IO;

    /// <summary>
    /// Specialized implementation of <see cref="ISampleOperations{T}"/> for ushorts.
    /// </summary>
    public struct ushortSampleOperations : ISampleOperations<ushort>
    {
        public ushort[] CreateArray(uint length)
        {
            return new ushort[length];
        }

        /// <summary>
        /// Base size of an ushort sample.
        /// </summary>
        public static int SampleSize = 2;

        public bool Greater(ushort v1, ushort v2)
        {
            return v1 > v2;
        }

        /// <summary>
        /// The ushort is widened to double before comparing, so 100 against 99.5 gives true, and a
        /// NaN threshold gives false.
        /// </summary>
        public bool Greater(ushort v1, double v2)
        {
            return v1 > v2;
        }

        public bool GreaterEqual(ushort v1, ushort v2)
        {
            return v1 >= v2;
        }

        public bool GreaterEqual(ushort v1, double v2)
        {
            return v1 >= v2;
        }

        public bool Smaller(ushort v1, ushort v2)
        {
            return v1 < v2;
        }

        public bool Smaller(ushort v1, double v2)
        {
            return v1 < v2;
        }

        public bool SmallerEqual(ushort v1, ushort v2)
        {
            return v1 <= v2;
        }

        public bool SmallerEqual(ushort v1, double v2)
        {
            return v1 <= v2;
        }

        public bool Equal(ushort v1, ushort v2)
        {
            return v1 == v2;
        }

        public bool Equal(ushort v1, double v2)
        {
            return v1 == v2;
        }

        /// <summary>
        /// Integer samples cannot be infinite or NaN, so the value is returned unchanged.
        /// </summary>
        public ushort ReplaceInfinity(ushort val)
        {
            return val;
        }

        public ushort Read(BinaryReader adsReader)
        {
            return adsReader.ReadUInt16();
        }

        /// <summary>
        /// Reads count samples of two little-endian bytes each. If the stream ends first,
        /// ReadUInt16 throws EndOfStreamException.
        /// </summary>
        public ushort[] ReadBlock(BinaryReader adsReader, uint count)
        {
            var result = new ushort[count];

            for (int i = 0; i < count; i++)
            {
                result[i] = adsReader.ReadUInt16();
            }

            return result;
        }

        /// <summary>
        /// The int is reinterpreted as uint, so only a non-negative count gives the intended
        /// length.
        /// </summary>
        public ushort[] ReadBlock(BinaryReader adsReader, int count)
        {
            return ReadBlock(adsReader, (uint)count);
        }

        public void Write(BinaryWriter adsWriter, ushort value)
        {
            adsWriter.Write(value);
        }

        public void WriteBlock(BinaryWriter adsWriter, ushort[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                adsWriter.Write(values[i]);
            }
        }

        /// <summary>
        /// Decodes the two bytes at startIndex in the machine's byte order, so startIndex must
        /// leave at least two bytes in the buffer.
        /// </summary>
        public ushort FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return BitConverter.ToUInt16(buffer, startIndex);
        }

        /// <summary>
        /// The byte length is count * 2, and offset is in bytes. For example, count 5 with offset 4
        /// copies bytes 4 to 13 into five ushorts.
        /// </summary>
        public ushort[] FromAdsBuffer(byte[] buffer,int count, int offset)
        {
            var realSamples = new ushort[count];
            Buffer.BlockCopy(buffer, offset, realSamples, 0, count * 2);
            return realSamples;
        }

        public byte[] ToAdsBuffer(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// The buffer is twice the sample count, so 3 values give 6 bytes in memory order.
        /// </summary>
        public byte[] ToAdsBuffer(ushort[] values)
        {
            var buff = new byte[values.Length * 2];
            Buffer.BlockCopy(values, 0, buff, 0, buff.Length);
            return buff;
        }

        /// <summary>
        /// With SampleSize at 2, GetSize(10) returns 20 bytes.
        /// </summary>
        public int GetSize(int samples)
        {
            return samples * SampleSize;
        }
    }
}
