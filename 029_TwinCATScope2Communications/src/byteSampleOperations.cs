/*
 * Supplies the byte-specific sample operations behind ISampleOperations<byte>: creating arrays,
 * comparing samples against byte or double thresholds, reading and writing through BinaryReader
 * and BinaryWriter, and copying to and from raw buffers. The struct holds no instance state. Its
 * only shared value is the static SampleSize, which GetSize multiplies by. A byte sample is a
 * single byte, so buffer conversions are plain copies with no byte-order handling.
 */
namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.IO;

    /// <summary>
    /// Specialized implementation of <see cref="ISampleOperations{T}"/> for bytes.
    /// </summary>
    public struct byteSampleOperations : ISampleOperations<byte>
    {
        public byte[] CreateArray(uint length)
        {
            return new byte[length];
        }

        /// <summary>
        /// Base size of a byte sample.
        /// </summary>
        public static int SampleSize = 1;

        public bool Greater(byte v1, byte v2)
        {
            return v1 > v2;
        }

        /// <summary>
        /// The byte is widened to double before comparing, so 200 against 199.5 gives true. A NaN
        /// threshold makes this and every other double overload return false.
        /// </summary>
        public bool Greater(byte v1, double v2)
        {
            return v1 > v2;
        }

        public bool GreaterEqual(byte v1, byte v2)
        {
            return v1 >= v2;
        }

        public bool GreaterEqual(byte v1, double v2)
        {
            return v1 >= v2;
        }

        public bool Smaller(byte v1, byte v2)
        {
            return v1 < v2;
        }

        public bool Smaller(byte v1, double v2)
        {
            return v1 < v2;
        }

        public bool SmallerEqual(byte v1, byte v2)
        {
            return v1 <= v2;
        }

        public bool SmallerEqual(byte v1, double v2)
        {
            return v1 <= v2;
        }

        public bool Equal(byte v1, byte v2)
        {
            return v1 == v2;
        }

        public bool Equal(byte v1, double v2)
        {
            return v1 == v2;
        }

        /// <summary>
        /// A byte cannot hold infinity or NaN, so the value is returned unchanged.
        /// </summary>
        public byte ReplaceInfinity(byte val)
        {
            return val;
        }

        public byte Read(BinaryReader adsReader)
        {
            return adsReader.ReadByte();
        }

        /// <summary>
        /// ReadBytes returns fewer than count bytes if the stream ends early, so the length of the
        /// result can be smaller than requested.
        /// </summary>
        public byte[] ReadBlock(BinaryReader adsReader, uint count)
        {
            return adsReader.ReadBytes((int)count);
        }

        public byte[] ReadBlock(BinaryReader adsReader, int count)
        {
            return ReadBlock(adsReader, (uint)count);
        }

        public void Write(BinaryWriter adsWriter, byte value)
        {
            adsWriter.Write(value);
        }

        public void WriteBlock(BinaryWriter adsWriter, byte[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                adsWriter.Write(values[i]);
            }
        }

        public byte FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return buffer[startIndex];
        }

        /// <summary>
        /// Here offset and count are both in bytes, which for this type equals samples. For
        /// example, count 4 with offset 2 copies buffer[2] through buffer[5] into a new array.
        /// </summary>
        public byte[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var realSamples = new byte[count];
            Buffer.BlockCopy(buffer, offset, realSamples, 0, count);
            return realSamples;
        }

        public byte[] ToAdsBuffer(byte value)
        {
            return new byte[1] { value };
        }

        /// <summary>
        /// Returns a fresh copy, so later changes to values do not show up in the returned buffer.
        /// </summary>
        public byte[] ToAdsBuffer(byte[] values)
        {
            var buff = new byte[values.Length];
            Buffer.BlockCopy(values, 0, buff, 0, buff.Length);
            return buff;
        }

        /// <summary>
        /// Reads the mutable static SampleSize at call time. With its initial value of 1,
        /// GetSize(10) returns 10.
        /// </summary>
        public int GetSize(int samples)
        {
            return samples * SampleSize;
        }
    }
}
