/*
 * Supplies the double-specific sample operations behind ISampleOperations<double>: comparisons,
 * mapping non-finite values to zero, reading and writing 8-byte samples through BinaryReader and
 * BinaryWriter, and converting to and from raw byte buffers. The struct keeps no instance state.
 * GetSize depends only on the static SampleSize. Buffer conversions use BitConverter and
 * Buffer.BlockCopy, which work in bytes, so sample counts are scaled by 8.
 */
namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.IO;

    /// <summary>
    /// Specialized implementation of <see cref="ISampleOperations{T}"/> for double.
    /// </summary>
    public struct doubleSampleOperations : ISampleOperations<double>
    {
        public double[] CreateArray(uint length)
        {
            return new double[length];
        }

        /// <summary>
        /// Base size of a double sample.
        /// </summary>
        public static int SampleSize = 8;

        public bool Greater(double v1, double v2)
        {
            return v1 > v2;
        }

        public bool GreaterEqual(double v1, double v2)
        {
            return v1 >= v2;
        }

        public bool Smaller(double v1, double v2)
        {
            return v1 < v2;
        }

        public bool SmallerEqual(double v1, double v2)
        {
            return v1 <= v2;
        }

        public bool Equal(double v1, double v2)
        {
            return v1 == v2;
        }

        /// <summary>
        /// Both infinities and NaN map to 0. For example, 1.0/0.0 becomes 0, while 2.5 passes
        /// through unchanged.
        /// </summary>
        public double ReplaceInfinity(double val)
        {
            if (double.IsInfinity(val))
            {
                return 0;
            }
            else if (double.IsNaN(val))
            {
                return 0;
            }

            return val;
        }

        public double Read(BinaryReader adsReader)
        {
            return adsReader.ReadDouble();
        }

        /// <summary>
        /// Reads count consecutive doubles, each decoded by BinaryReader as 8 little-endian bytes.
        /// If the stream ends early, ReadDouble throws EndOfStreamException instead of returning a
        /// short array.
        /// </summary>
        public double[] ReadBlock(BinaryReader adsReader, uint count)
        {
            var result = new double[count];

            for (int i = 0; i < count; i++)
            {
                result[i] = adsReader.ReadDouble();
            }

            return result;
        }

        /// <summary>
        /// The int is reinterpreted as uint, so only a non-negative count gives the intended
        /// length.
        /// </summary>
        public double[] ReadBlock(BinaryReader adsReader, int count)
        {
            return ReadBlock(adsReader, (uint)count);
        }

        public void Write(BinaryWriter adsWriter, double value)
        {
            adsWriter.Write(value);
        }

        public void WriteBlock(BinaryWriter adsWriter, double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                adsWriter.Write(values[i]);
            }
        }

        /// <summary>
        /// Decodes the 8 bytes starting at startIndex in the machine's byte order, so startIndex
        /// must leave at least 8 bytes in the buffer.
        /// </summary>
        public double FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return BitConverter.ToDouble(buffer, startIndex);
        }

        /// <summary>
        /// Buffer.BlockCopy counts bytes, hence count * 8, and offset is a byte offset. For
        /// example, count 3 with offset 16 copies bytes 16 to 39 into three doubles.
        /// </summary>
        public double[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var realSamples = new double[count];
            Buffer.BlockCopy(buffer, offset, realSamples, 0, count * 8);
            return realSamples;
        }

        public byte[] ToAdsBuffer(double value)
        {
            return BitConverter.GetBytes(value);
        }

        public byte[] ToAdsBuffer(double[] values)
        {
            // Allocates 8 bytes per sample, so 4 values give a 32-byte buffer holding the doubles
            // in memory order.
            var buff = new byte[values.Length * 8];
            Buffer.BlockCopy(values, 0, buff, 0, buff.Length);
            return buff;
        }

        /// <summary>
        /// With SampleSize at 8, GetSize(10) returns 80 bytes.
        /// </summary>
        public int GetSize(int samples)
        {
            return samples * SampleSize;
        }
    }
}
