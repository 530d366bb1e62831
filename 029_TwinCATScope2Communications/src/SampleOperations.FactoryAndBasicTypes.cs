/*
 * Supplies per-type sample helpers that create arrays, compare values with each other or with a
 * double, read and write values through BinaryReader and BinaryWriter, and convert between values
 * and raw byte buffers. SampleOperations.InitSampleOperations picks the implementation from the
 * generic argument, so callers work through ISampleOperations<T> without knowing the concrete
 * struct. The numeric types copy their in-memory bytes directly, while
 * boolReadSlimSampleOperations packs eight bools per byte for block reads, block writes and buffer
 * conversions. GetSize tells callers how many buffer bytes a number of samples occupies, and it
 * has to agree with ToAdsBuffer and FromAdsBuffer of the same struct.
 */
using System;
using System.IO;
using System.Text;

namespace TwinCAT.Scope2.Communications
{
    public struct SampleOperations
    {
        /// <summary>
        /// Tests T against each supported type in turn and boxes a new struct instance as the
        /// interface; any other T returns null, so callers must check the result.
        /// UseUTF8StringOperations and DefaultSize only affect StringVar and ByteImage, and for
        /// bool this factory returns boolSampleOperations, never the bit-packing variant.
        /// </summary>
        public static ISampleOperations<T> InitSampleOperations<T>(bool UseUTF8StringOperations = false, uint DefaultSize = 0)
        {
            if (typeof(T) == typeof(bool))
                return (new boolSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(sbyte))
                return (new sbyteSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(short))
                return (new shortSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(int))
                return (new intSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(long))
                return (new longSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(float))
                return (new floatSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(double))
                return (new doubleSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(byte))
                return (new byteSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(ushort))
                return (new ushortSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(uint))
                return (new uintSampleOperations()) as ISampleOperations<T>;
            if (typeof(T) == typeof(ulong))
                return (new ulongSampleOperations()) as ISampleOperations<T>;
            // For StringVar the flag chooses between two implementations, both given DefaultSize
            // through their constructor, whereas ByteImage receives it through an object
            // initializer.
            if (typeof(T) == typeof(StringVar))
            {
                if (UseUTF8StringOperations)
                    return (new utfStringSampleOperations(DefaultSize)) as ISampleOperations<T>;
                else
                    return (new stringSampleOperations(DefaultSize)) as ISampleOperations<T>;
            }
            if (typeof(T) == typeof(ByteImage))
                return new byteImageSampleOperations() { DefaultSize = DefaultSize } as ISampleOperations<T>;

            return null;
        }
    }

    /// <summary>
    /// Treats each bool as one byte, matching BinaryWriter.Write(bool) and BitConverter;
    /// ReadBitBlock is the one method here that reads packed bits.
    /// </summary>
    public struct boolSampleOperations : ISampleOperations<bool>
    {
        public bool[] CreateArray(uint length)
        {
            return new bool[length];
        }

        /// <summary>
        /// sizeof(bool) is 1 in C#, which is why GetSize returns the sample count unchanged.
        /// </summary>
        public static int SampleSize = sizeof(bool);

        #region Comparisons
        /// <summary>
        /// Orders false below true: Greater holds only for (true, false), and Smaller only for
        /// (false, true).
        /// </summary>
        public bool Greater(bool v1, bool v2)
        {
            return (v1 == true) && (v2 == false);
        }
        public bool Greater(bool v1, double v2)
        {
            // Convert.ToInt32 maps true to 1 and false to 0 before the double comparison, so
            // Greater(true, 0.5) is 1 > 0.5, true, and Equal(false, 0.0) is true.
            return Convert.ToInt32(v1) > v2;
        }
        public bool GreaterEqual(bool v1, bool v2)
        {
            // GreaterEqual is false only for (false, true); SmallerEqual below is false only for
            // (true, false).
            return (v1 == true) || (v2 == false);
        }
        public bool GreaterEqual(bool v1, double v2)
        {
            return Convert.ToInt32(v1) >= v2;
        }
        public bool Smaller(bool v1, bool v2)
        {
            return (v1 == false) && (v2 == true);
        }
        public bool Smaller(bool v1, double v2)
        {
            return Convert.ToInt32(v1) < v2;
        }
        public bool SmallerEqual(bool v1, bool v2)
        {
            return (v1 == false) || (v2 == true);
        }
        public bool SmallerEqual(bool v1, double v2)
        {
            return Convert.ToInt32(v1) <= v2;
        }
        public bool Equal(bool v1, bool v2)
        {
            return v1 == v2;
        }
        public bool Equal(bool v1, double v2)
        {
            return Convert.ToInt32(v1) == v2;
        }

        #endregion

        #region ValueManipulations
        public bool ReplaceInfinity(bool val)
        {
            return val;
        }


        #endregion

        #region AdsOperations
        public bool Read(BinaryReader adsReader)
        {
            // ReadBoolean consumes one byte and yields true for any non-zero byte.
            return adsReader.ReadBoolean();
        }
        public bool[] ReadBlock(BinaryReader adsReader, uint count)
        {
            bool[] t = new bool[count];
            for (int i = 0; i < count; i++)
                t[i] = adsReader.ReadBoolean();
            return t;
        }
        /// <summary>
        /// Casts count to uint without a check, so the count passed must not be negative.
        /// </summary>
        public bool[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }

        /// <summary>
        /// Reads ceil(count / 8) bytes and unpacks them least significant bit first. For count 10
        /// it reads two bytes, takes bits 0 to 7 of the first for entries 0 to 7 and bits 0 and 1
        /// of the second for entries 8 and 9, and ignores the remaining six bits.
        /// </summary>
        public bool[] ReadBitBlock(BinaryReader adsReader, uint count)
        {
            bool[] rt = new bool[count];
            uint bytes = (uint)(count / 8);

            //check for remainder
            if (count % 8 > 0)
                bytes++;

            for (int i = 0; i < bytes; i++)
            {
                byte tmp = adsReader.ReadByte();

                for (int j = 0; j < 8; j++)
                {
                    int target = i * 8 + j;
                    // Stops inside the last byte once all requested entries are filled, so padding
                    // bits never index past the array.
                    if (target >= count) break;

                    // Shift binds tighter than &, so this is (tmp >> j) & 1, the value of bit j.
                    rt[target] = ((tmp >> j & 1) == 1);
                }
            }
            return rt;
        }
        public bool[] ReadBitBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBitBlock(adsReader, (uint)count);
        }

        public void Write(BinaryWriter adsWriter, bool value)
        {
            adsWriter.Write(value);
        }
        /// <summary>
        /// Writes one byte per value, not packed bits, so data written here is read back with
        /// ReadBlock, not ReadBitBlock.
        /// </summary>
        public void WriteBlock(BinaryWriter adsWriter, bool[] values)
        {
            for (int i = 0; i < values.Length; i++)
                adsWriter.Write(values[i]);
        }
        #endregion

        #region ByteStore operations
        public bool FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            // Like ReadBoolean, BitConverter.ToBoolean is true for any non-zero byte at
            // startIndex.
            return BitConverter.ToBoolean(buffer, startIndex);
        }

        public bool[] FromAdsBuffer(byte[] buffer, int count, int offset = 0)
        {
            var rt = new bool[count];
            // Copies count raw bytes, starting at byte offset, into the bool array, one byte per
            // value.
            Buffer.BlockCopy(buffer, offset, rt, 0, count);
            return rt;
        }
        public byte[] ToAdsBuffer(bool value)
        {
            return BitConverter.GetBytes(value);
        }
        public byte[] ToAdsBuffer(bool[] value)
        {
            var rt = new byte[value.Length];
            Buffer.BlockCopy(value, 0, rt, 0, value.Length);
            return rt;
        }

        /// <summary>
        /// One byte per sample, consistent with the length of the array that ToAdsBuffer(bool[])
        /// returns.
        /// </summary>
        public int GetSize(int samples)
        {
            return samples;
        }
        #endregion
    }
    /// <summary>
    /// Shares the comparisons and single-value handling of boolSampleOperations, but block reads,
    /// block writes and buffer conversions pack eight bools into each byte, least significant bit
    /// first, so a block of n values occupies GetSize(n) bytes.
    /// </summary>
    public struct boolReadSlimSampleOperations : ISampleOperations<bool>
    {
        public bool[] CreateArray(uint length)
        {
            return new bool[length];
        }

        public static int SampleSize = sizeof(bool);

        #region Comparisons
        public bool Greater(bool v1, bool v2)
        {
            return (v1 == true) && (v2 == false);
        }
        public bool Greater(bool v1, double v2)
        {
            return Convert.ToInt32(v1) > v2;
        }
        public bool GreaterEqual(bool v1, bool v2)
        {
            return (v1 == true) || (v2 == false);
        }
        public bool GreaterEqual(bool v1, double v2)
        {
            return Convert.ToInt32(v1) >= v2;
        }
        public bool Smaller(bool v1, bool v2)
        {
            return (v1 == false) && (v2 == true);
        }
        public bool Smaller(bool v1, double v2)
        {
            return Convert.ToInt32(v1) < v2;
        }
        public bool SmallerEqual(bool v1, bool v2)
        {
            return (v1 == false) || (v2 == true);
        }
        public bool SmallerEqual(bool v1, double v2)
        {
            return Convert.ToInt32(v1) <= v2;
        }
        public bool Equal(bool v1, bool v2)
        {
            return v1 == v2;
        }
        public bool Equal(bool v1, double v2)
        {
            return Convert.ToInt32(v1) == v2;
        }

        #endregion

        #region ValueManipulations
        public bool ReplaceInfinity(bool val)
        {
            return val;
        }


        #endregion

        #region AdsOperations
        public bool Read(BinaryReader adsReader)
        {
            return adsReader.ReadBoolean();
        }
        /// <summary>
        /// Uses the same packed layout as ToAdsBuffer(bool[]), so a block written by WriteBlock
        /// reads back here when given the same count.
        /// </summary>
        public bool[] ReadBlock(BinaryReader adsReader, uint count)
        {
            bool[] rt = new bool[count];
            uint bytes = (uint)(count / 8);

            //check for remainder
            if (count % 8 > 0) bytes++;

            for (int i = 0; i < bytes; i++)
            {
                byte tmp = adsReader.ReadByte();

                for (int j = 0; j < 8; j++)
                {
                    int target = i * 8 + j;
                    if (target >= count) break;

                    rt[target] = ((tmp >> j & 1) == 1);
                }
            }


            return rt;
        }
        public bool[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }
        public void Write(BinaryWriter adsWriter, bool value)
        {
            adsWriter.Write(value);
        }
        public void WriteBlock(BinaryWriter adsWriter, bool[] values)
        {
            // GetSize(0) is 1 because (0 - 1) / 8 truncates toward zero to 0, so without this
            // guard an empty array would write one zero byte; with it nothing is written.
            if (values.Length > 0)
                adsWriter.Write(ToAdsBuffer(values));
        }
        #endregion

        #region ByteStore operations
        public bool FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return BitConverter.ToBoolean(buffer, startIndex);
        }

        public bool[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            // Number of packed bytes, the same formula as GetSize: count 10 gives 9 / 8 + 1 = 2,
            // and count 8 gives 7 / 8 + 1 = 1. For count 0 it still gives 1, so one byte at offset
            // is read even though nothing is stored.
            var length = (count - 1) / 8 + 1;
            var rt = new bool[count];

            for (int i = 0; i < length; i++)
            {
                //read byte containing up to 8 bits
                byte tmp = buffer[i + offset];

                //read 8 bits and add to bool list
                for (int j = 0; j < 8; j++)
                {
                    //read target index to consider count for last element
                    int target = (i * 8 + j);
                    if (target >= count) break;

                    rt[target] = ((tmp >> j & 1) == 1);
                }
            }

            return rt;
        }

        public byte[] ToAdsBuffer(bool value)
        {
            return BitConverter.GetBytes(value);
        }
        /// <summary>
        /// Packs eight bools per byte, least significant bit first, the way FromAdsBuffer and
        /// GetSize expect.
        /// </summary>
        public byte[] ToAdsBuffer(bool[] values)
        {
            var rt = new byte[GetSize(values.Length)];
            for (int i = 0; i < values.Length; i++)
                if (values[i]) rt[i / 8] |= (byte)(1 << (i % 8));
            return rt;
        }

        public int GetSize(int samples)
        {
            // Rounds up to whole bytes: 1 to 8 samples need one byte, 9 to 16 need two, and so on.
            return ((samples - 1) / 8 + 1);
        }
        #endregion
    }

    /// <summary>
    /// One byte per value; in the default unchecked context the casts between byte and sbyte keep
    /// the bit pattern, so 0xFF in a buffer reads back as -1 and -1 is stored as 0xFF.
    /// </summary>
    public struct sbyteSampleOperations : ISampleOperations<sbyte>
    {
        public sbyte[] CreateArray(uint length)
        {
            return new sbyte[length];
        }

        /// <summary>
        /// SampleSize is 1, so GetSize returns the sample count.
        /// </summary>
        public static int SampleSize = sizeof(sbyte);

        #region Comparisons
        public bool Greater(sbyte v1, sbyte v2)
        {
            return v1 > v2;
        }
        public bool Greater(sbyte v1, double v2)
        {
            return v1 > v2;
        }
        public bool GreaterEqual(sbyte v1, sbyte v2)
        {
            return v1 >= v2;
        }
        public bool GreaterEqual(sbyte v1, double v2)
        {
            return v1 >= v2;
        }
        public bool Smaller(sbyte v1, sbyte v2)
        {
            return v1 < v2;
        }
        public bool Smaller(sbyte v1, double v2)
        {
            return v1 < v2;
        }
        public bool SmallerEqual(sbyte v1, sbyte v2)
        {
            return v1 <= v2;
        }
        public bool SmallerEqual(sbyte v1, double v2)
        {
            return v1 <= v2;
        }
        public bool Equal(sbyte v1, sbyte v2)
        {
            return v1 == v2;
        }
        public bool Equal(sbyte v1, double v2)
        {
            return v1 == v2;
        }

        #endregion

        #region ValueManipulations
        public sbyte ReplaceInfinity(sbyte val)
        {
            return val;
        }


        #endregion

        #region AdsOperations
        public sbyte Read(BinaryReader adsReader)
        {
            // ReadSByte consumes one byte per sample.
            return adsReader.ReadSByte();
        }
        public sbyte[] ReadBlock(BinaryReader adsReader, uint count)
        {
            sbyte[] rt = new sbyte[count];
            for (int i = 0; i < count; i++)
                rt[i] = adsReader.ReadSByte();
            return rt;
        }
        public sbyte[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }
        public void Write(BinaryWriter adsWriter, sbyte value)
        {
            adsWriter.Write(value);
        }
        public void WriteBlock(BinaryWriter adsWriter, sbyte[] values)
        {
            for (int i = 0; i < values.Length; i++)
                adsWriter.Write(values[i]);
        }
        #endregion

        #region ByteStore operations
        public sbyte FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return (sbyte)buffer[startIndex];
        }


        public sbyte[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var rt = new sbyte[count];
            Buffer.BlockCopy(buffer, offset, rt, 0, count);
            return rt;
        }
        public byte[] ToAdsBuffer(sbyte value)
        {
            return new byte[] { (byte)value };
        }
        public byte[] ToAdsBuffer(sbyte[] values)
        {
            var rt = new byte[values.Length];
            Buffer.BlockCopy(values, 0, rt, 0, values.Length);
            return rt;
        }

        public int GetSize(int samples)
        {
            return samples * sbyteSampleOperations.SampleSize;
        }
        #endregion
    }

    /// <summary>
    /// Two bytes per value. BinaryReader and BinaryWriter always use little-endian order, while
    /// BitConverter and Buffer.BlockCopy use the machine's order, so both paths agree on
    /// little-endian machines.
    /// </summary>
    public struct shortSampleOperations : ISampleOperations<short>
    {
        public short[] CreateArray(uint length)
        {
            return new short[length];
        }

        public static int SampleSize = sizeof(short);

        #region Comparisons
        public bool Greater(short v1, short v2)
        {
            return v1 > v2;
        }
        /// <summary>
        /// A short converts exactly to double, so Greater(3, 2.5) is true and Equal(3, 3.0) is
        /// true.
        /// </summary>
        public bool Greater(short v1, double v2)
        {
            return v1 > v2;
        }
        public bool GreaterEqual(short v1, short v2)
        {
            return v1 >= v2;
        }
        public bool GreaterEqual(short v1, double v2)
        {
            return v1 >= v2;
        }
        public bool Smaller(short v1, short v2)
        {
            return v1 < v2;
        }
        public bool Smaller(short v1, double v2)
        {
            return v1 < v2;
        }
        public bool SmallerEqual(short v1, short v2)
        {
            return v1 <= v2;
        }
        public bool SmallerEqual(short v1, double v2)
        {
            return v1 <= v2;
        }
        public bool Equal(short v1, short v2)
        {
            return v1 == v2;
        }
        public bool Equal(short v1, double v2)
        {
            return v1 == v2;
        }

        #endregion

        #region ValueManipulations
        public short ReplaceInfinity(short val)
        {
            return val;
        }


        #endregion

        #region AdsOperations
        public short Read(BinaryReader adsReader)
        {
            return adsReader.ReadInt16();
        }
        public short[] ReadBlock(BinaryReader adsReader, uint count)
        {
            short[] rt = new short[count];
            for (int i = 0; i < count; i++)
                rt[i] = adsReader.ReadInt16();
            return rt;
        }
        public short[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }
        public void Write(BinaryWriter adsWriter, short value)
        {
            adsWriter.Write(value);
        }
        public void WriteBlock(BinaryWriter adsWriter, short[] values)
        {
            for (int i = 0; i < values.Length; i++)
                adsWriter.Write(values[i]);
        }
        #endregion

        #region ByteStore operations
        public short FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return BitConverter.ToInt16(buffer, startIndex);
        }


        public short[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var rt = new short[count];
            // offset is a byte position in buffer, not a sample index, and count * 2 bytes are
            // copied: count 3 at offset 4 takes buffer bytes 4 to 9.
            Buffer.BlockCopy(buffer, offset, rt, 0, count * 2);
            return rt;
        }
        public byte[] ToAdsBuffer(short value)
        {
            return BitConverter.GetBytes(value);
        }
        public byte[] ToAdsBuffer(short[] values)
        {
            // The byte array is sized from SampleSize, so its length is also the byte count
            // BlockCopy needs; three values give six bytes.
            var rt = new byte[values.Length * SampleSize];
            Buffer.BlockCopy(values, 0, rt, 0, rt.Length);
            return rt;
        }

        public int GetSize(int samples)
        {
            return samples * shortSampleOperations.SampleSize;
        }
        #endregion
    }

    public struct intSampleOperations : ISampleOperations<int>
    {
        public int[] CreateArray(uint length)
        {
            return new int[length];
        }

        /// <summary>
        /// SampleSize is 4, so GetSize(10) is 40 bytes, matching ToAdsBuffer of ten values and the
        /// count * 4 bytes copied by FromAdsBuffer.
        /// </summary>
        public static int SampleSize = sizeof(int);

        #region Comparisons
        public bool Greater(int v1, int v2)
        {
            return v1 > v2;
        }
        public bool Greater(int v1, double v2)
        {
            // Every int converts to double without rounding, so these double comparisons are
            // exact.
            return v1 > v2;
        }
        public bool GreaterEqual(int v1, int v2)
        {
            return v1 >= v2;
        }
        public bool GreaterEqual(int v1, double v2)
        {
            return v1 >= v2;
        }
        public bool Smaller(int v1, int v2)
        {
            return v1 < v2;
        }
        public bool Smaller(int v1, double v2)
        {
            return v1 < v2;
        }
        public bool SmallerEqual(int v1, int v2)
        {
            return v1 <= v2;
        }
        public bool SmallerEqual(int v1, double v2)
        {
            return v1 <= v2;
        }
        public bool Equal(int v1, int v2)
        {
            return v1 == v2;
        }
        public bool Equal(int v1, double v2)
        {
            return v1 == v2;
        }

        #endregion

        #region ValueManipulations
        public int ReplaceInfinity(int val)
        {
            return val;
        }


        #endregion

        #region AdsOperations
        public int Read(BinaryReader adsReader)
        {
            return adsReader.ReadInt32();
        }
        public int[] ReadBlock(BinaryReader adsReader, uint count)
        {
            int[] rt = new int[count];
            for (int i = 0; i < count; i++)
                rt[i] = adsReader.ReadInt32();
            return rt;
        }
        public int[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }
        public void Write(BinaryWriter adsWriter, int value)
        {
            adsWriter.Write(value);
        }
        public void WriteBlock(BinaryWriter adsWriter, int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                adsWriter.Write(values[i]);
        }
        #endregion

        #region ByteStore operations
        public int FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            // BitConverter.ToInt32 reads four bytes from startIndex, so startIndex + 4 must not
            // exceed the buffer length.
            return BitConverter.ToInt32(buffer, startIndex);
        }


        public int[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var rt = new int[count];
            // The byte count uses the literal 4 rather than SampleSize; both equal sizeof(int).
            Buffer.BlockCopy(buffer, offset, rt, 0, count * 4);
            return rt;
        }
        public byte[] ToAdsBuffer(int value)
        {
            return BitConverter.GetBytes(value);
        }
        public byte[] ToAdsBuffer(int[] values)
        {
            var rt = new byte[values.Length * SampleSize];
            Buffer.BlockCopy(values, 0, rt, 0, rt.Length);
            return rt;
        }

        public int GetSize(int samples)
        {
            return samples * intSampleOperations.SampleSize;
        }
        #endregion
    }

    public struct longSampleOperations : ISampleOperations<long>
    {
        public long[] CreateArray(uint length)
        {
            return new long[length];
        }

        public static int SampleSize = sizeof(long);

        #region Comparisons
        public bool Greater(long v1, long v2)
        {
            return v1 > v2;
        }
        public bool Greater(long v1, double v2)
        {
            // A long converts to double with rounding above 2^53, so large values can compare
            // equal to a nearby double: Equal(9007199254740993, 9007199254740992.0) is true.
            return v1 > v2;
        }
        public bool GreaterEqual(long v1, long v2)
        {
            return v1 >= v2;
        }
        public bool GreaterEqual(long v1, double v2)
        {
            return v1 >= v2;
        }
        public bool Smaller(long v1, long v2)
        {
            return v1 < v2;
        }
        public bool Smaller(long v1, double v2)
        {
            return v1 < v2;
        }
        public bool SmallerEqual(long v1, long v2)
        {
            return v1 <= v2;
        }
        public bool SmallerEqual(long v1, double v2)
        {
            return v1 <= v2;
        }
        public bool Equal(long v1, long v2)
        {
            return v1 == v2;
        }
        public bool Equal(long v1, double v2)
        {
            return v1 == v2;
        }

        #endregion

        #region ValueManipulations
        public long ReplaceInfinity(long val)
        {
            return val;
        }


        #endregion

        #region AdsOperations
        public long Read(BinaryReader adsReader)
        {
            // ReadInt64 consumes eight little-endian bytes per sample.
            return adsReader.ReadInt64();
        }
        public long[] ReadBlock(BinaryReader adsReader, uint count)
        {
            long[] rt = new long[count];
            for (int i = 0; i < count; i++)
                rt[i] = adsReader.ReadInt64();
            return rt;
        }
        public long[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }
        public void Write(BinaryWriter adsWriter, long value)
        {
            adsWriter.Write(value);
        }
        public void WriteBlock(BinaryWriter adsWriter, long[] values)
        {
            for (int i = 0; i < values.Length; i++)
                adsWriter.Write(values[i]);
        }
        #endregion

        #region ByteStore operations
        public long FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return BitConverter.ToInt64(buffer, startIndex);
        }


        public long[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var rt = new long[count];
            // Eight bytes per value: count 2 copies 16 bytes starting at byte offset.
            Buffer.BlockCopy(buffer, offset, rt, 0, count * 8);
            return rt;
        }
        public byte[] ToAdsBuffer(long value)
        {
            return BitConverter.GetBytes(value);
        }
        public byte[] ToAdsBuffer(long[] values)
        {
            var rt = new byte[values.Length * SampleSize];
            Buffer.BlockCopy(values, 0, rt, 0, rt.Length);
            return rt;
        }

        public int GetSize(int samples)
        {
            return samples * longSampleOperations.SampleSize;
        }
        #endregion
    }

    public struct floatSampleOperations : ISampleOperations<float>
    {
        public float[] CreateArray(uint length)
        {
            return new float[length];
        }

        public static int SampleSize = sizeof(float);

        #region Comparisons
        public bool Greater(float v1, float v2)
        {
            return v1 > v2;
        }
        public bool Greater(float v1, double v2)
        {
            // The float widens exactly to double, but the double operand keeps its full precision,
            // so Equal(0.1f, 0.1) is false, because 0.1f as a double is about 0.10000000149.
            return v1 > v2;
        }
        public bool GreaterEqual(float v1, float v2)
        {
            return v1 >= v2;
        }
        public bool GreaterEqual(float v1, double v2)
        {
            return v1 >= v2;
        }
        public bool Smaller(float v1, float v2)
        {
            return v1 < v2;
        }
        public bool Smaller(float v1, double v2)
        {
            return v1 < v2;
        }
        public bool SmallerEqual(float v1, float v2)
        {
            return v1 <= v2;
        }
        public bool SmallerEqual(float v1, double v2)
        {
            return v1 <= v2;
        }
        public bool Equal(float v1, float v2)
        {
            // Any comparison involving NaN is false, so Equal(NaN, NaN) returns false and NaN is
            // neither Greater nor Smaller than any value.
            return v1 == v2;
        }
        public bool Equal(float v1, double v2)
        {
            return v1 == v2;
        }

        #endregion

        #region ValueManipulations
        /// <summary>
        /// Maps positive and negative infinity and NaN to 0 and passes every finite value through;
        /// the integer and bool versions above return their input unchanged, since those types
        /// cannot hold infinity.
        /// </summary>
        public float ReplaceInfinity(float val)
        {
            if (float.IsInfinity(val)) return 0;
            if (float.IsNaN(val)) return 0;
            return val;
        }

        #endregion

        #region AdsOperations
        public float Read(BinaryReader adsReader)
        {
            // ReadSingle consumes four bytes per sample.
            return adsReader.ReadSingle();
        }
        public float[] ReadBlock(BinaryReader adsReader, uint count)
        {
            float[] rt = new float[count];
            for (int i = 0; i < count; i++)
                rt[i] = adsReader.ReadSingle();
            return rt;
        }
        public float[] ReadBlock(BinaryReader adsReader, int count)
        {
            return this.ReadBlock(adsReader, (uint)count);
        }
        public void Write(BinaryWriter adsWriter, float value)
        {
            adsWriter.Write(value);
        }
        public void WriteBlock(BinaryWriter adsWriter, float[] values)
        {
            for (int i = 0; i < values.Length; i++)
                adsWriter.Write(values[i]);
        }
        #endregion

        #region ByteStore operations
        public float FromAdsBuffer(byte[] buffer, int startIndex = 0)
        {
            return BitConverter.ToSingle(buffer, startIndex);
        }


        public float[] FromAdsBuffer(byte[] buffer, int count, int offset)
        {
            var rt = new float[count];
            Buffer.BlockCopy(buffer, offset, rt, 0, count * 4);
            return rt;
        }
        public byte[] ToAdsBuffer(float value)
        {
            return BitConverter.GetBytes(value);
        }
        public byte[] ToAdsBuffer(float[] values)
        {
            var rt = new byte[values.Length * SampleSize];
            Buffer.BlockCopy(values, 0, rt, 0, rt.Length);
            return rt;
        }
        public int GetSize(int samples)
        {
            return samples * floatSampleOperations.SampleSize;
        }
        #endregion
    }
}
