using System;
using System.Collections.Generic;
using System.IO;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Represents a data block from the scope. A data block is a collection of the collected samples in a specific period of time.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataArrayBlock<T>
    {
        /// <summary>
        /// Size of the serialized header of the datablock in byte.
        /// </summary>
        public int HeaderSize
        {
            // The header has six fixed fields (4+8+4+4+4+4 = 28 bytes) and then one max and one
            // min position of 4 bytes each per array element. For arrayLength 3 this gives 28 +
            // 3*4 + 3*4 = 52 bytes.
            get { return 28 + (int)this.arrayLength * 4 + (int)this.arrayLength * 4; }
        }

        /// <summary>
        /// Index is also the hash code and the only thing Equals compares.
        /// </summary>
        private uint index;

        /// <summary>
        /// Holds the index of the datablock as an internal counter of the scope server. Use this for your purposes.
        /// </summary>
        public uint Index
        {
            get { return index; }
            set { index = value; }
        }

        private Int64 startTime;

        /// <summary>
        /// Holds the start Timestamp of the datablock as an internal Timestamp of the scope server. Use this for your purposes.
        /// </summary>
        public long StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// Holds the length of time covered by the datablock.
        /// </summary>
        public UInt32 LengthTime
        {
            get { return lengthTime; }
            set { lengthTime = value; }
        }

        private UInt32 lengthTime;
        private Int32 sampleCount;

        /// <summary>
        /// Holds the amount of samples that are stored inside the <see cref="DataBlock&lt;T&gt;"/>.
        /// </summary>
        public Int32 SampleCount
        {
            get { return sampleCount; }
            set { sampleCount = value; }
        }

        private UInt32 sampleTime;

        /// <summary>
        /// Hold the time delta in once sample in the <see cref="DataBlock&lt;T&gt;"/>
        /// </summary>
        public UInt32 SampleTime
        {
            get { return sampleTime; }
            set { sampleTime = value; }
        }



        private int[] indexOfMaxValue;

        /// <summary>
        /// The Index number of the maximum sample value in the <see cref="Samples"/> list.
        /// </summary>
        public int[] IndexOfMaxValue
        {
            get { return indexOfMaxValue; }
            set { indexOfMaxValue = value; }
        }

        private int[] indexOfMinValue;

        /// <summary>
        /// The Index number of the minimum sample value in the <see cref="Samples"/> Lists.
        /// </summary>
        public int[] IndexOfMinValue
        {
            get { return indexOfMinValue; }
            set { indexOfMinValue = value; }
        }

        private List<DataArray<T>> samples;

        /// <summary>
        /// This is the actual collected data in a list of <see cref="DataPoint&lt;T&gt;"/>.
        /// </summary>
        public List<DataArray<T>> Samples
        {
            get { return samples; }
            set { samples = value; }
        }

        /// <summary>
        /// Sets the length of both position arrays and of the header. It also sets the per-sample
        /// size passed to DataArray.GetBufferSize.
        /// </summary>
        private UInt32 arrayLength;

        /// <summary>
        /// Holds the number of values in each sample array.
        /// </summary>
        public UInt32 ArrayLength
        {
            get { return arrayLength; }
            set { arrayLength = value; }
        }

        private ISampleOperations<T> ops;

        /// <summary>
        /// Each array element gets its own min and max position, taken across all samples
        /// independently of the other elements. T must implement IComparable.
        /// </summary>
        public DataArrayBlock(uint index, IEnumerable<DataArray<T>> data, long startTime, uint widthTime, uint sampleTime, ISampleOperations<T> ops, uint arrayLength)
        {
            this.ops = ops;
            this.index = index;
            this.samples = new List<DataArray<T>>(data);
            this.sampleCount = samples.Count;
            this.startTime = startTime;
            this.lengthTime = widthTime;
            this.sampleTime = sampleTime;
            this.arrayLength = (uint)arrayLength;
            // New int arrays start as zeros, so every element begins by pointing at the first
            // sample. An empty data list leaves them all 0.
            this.indexOfMaxValue = new int[arrayLength];
            this.IndexOfMinValue = new int[arrayLength];

            for (int i = 0; i < samples.Count; i++)
            {
                // The inner loop runs to each sample's own length. The position arrays are sized
                // by arrayLength, so the two lengths are expected to agree.
                for (int j = 0; j < samples[i].length; j++)
                {
                    // Strict comparisons keep the earliest sample on ties for each element.
                    if (((IComparable)samples[i].yValues[j]).CompareTo(samples[indexOfMinValue[j]].yValues[j]) < 0) indexOfMinValue[j] = i;
                    if (((IComparable)samples[i].yValues[j]).CompareTo(samples[indexOfMaxValue[j]].yValues[j]) > 0) indexOfMaxValue[j] = i;
                }
            }
        }

        /// <summary>
        /// Creates a new instance of the data block from a byte buffer.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="ops"></param>
        public DataArrayBlock(byte[] buffer, ISampleOperations<T> ops) : this(new BinaryReader(new AdsStream(buffer)), ops) { }

        /// <summary>
        /// Creates a new instance of the data block from a Binary Reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="ops"></param>
        public DataArrayBlock(BinaryReader reader, ISampleOperations<T> ops)
        {
            // The read order must match Write. arrayLength is read before the position arrays so
            // they can be allocated to the right size.
            this.ops = ops;
            index = reader.ReadUInt32();
            startTime = reader.ReadInt64();
            lengthTime = reader.ReadUInt32();
            sampleCount = reader.ReadInt32();
            sampleTime = reader.ReadUInt32();
            arrayLength = reader.ReadUInt32();

            indexOfMaxValue = new int[arrayLength];
            indexOfMinValue = new int[arrayLength];
            // Positions are stored as interleaved pairs per element (max, then min). This differs
            // from DataBlock, which stores max then min once.
            for (int i = 0; i < arrayLength; i++)
            {
                indexOfMaxValue[i] = reader.ReadInt32();
                indexOfMinValue[i] = reader.ReadInt32();
            }

            samples = new List<DataArray<T>>();
            // The sample count from the stream drives the loop. Each DataArray reads its own
            // payload from the same reader.
            for (int i = 0; i < sampleCount; i++)
            {
                samples.Add(new DataArray<T>(reader, ops));
            }
        }

        #region IAdsStreamChannel Members

        /// <summary>
        /// This methods Converts the Datablock it a Ads buffer/byte array so that it can be send using TcAdsClient.Write();
        /// </summary>
        /// <returns></returns>
        public byte[] ToAdsBuffer()
        {
            AdsStream stream = ToAdsStream();
            try
            {
                return stream.GetBuffer();
            }
            finally
            {
                stream.Close();
            }
        }


        /// <summary>
        /// This methods converts the Datablock it a Ads Stream so that it can be used with TcAdsClient.Write();
        /// </summary>
        /// <returns></returns>
        public AdsStream ToAdsStream()
        {
            // The buffer is allocated up front from GetBufferSize. That size depends on both
            // arrayLength and the sample count, so both must be current before writing.
            AdsStream stream = new AdsStream(new byte[GetBufferSize()]);
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            Write(writer);
            writer.Flush();
            return stream;
        }

        /// <summary>
        /// Serializes the Datablock using a Binary Writer
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            // The same layout as the reading constructor. Any change must be made in both places
            // and in HeaderSize.
            writer.Write(this.index);
            writer.Write(this.startTime);
            writer.Write(this.lengthTime);
            // The count written is the sampleCount field, not samples.Count, so keep them in step
            // when Samples is replaced.
            writer.Write(this.sampleCount);
            writer.Write(this.sampleTime);
            writer.Write(this.arrayLength);
            // Each position array must have at least arrayLength entries, otherwise this loop
            // throws IndexOutOfRangeException.
            for (int i = 0; i < arrayLength; i++)
            {
                writer.Write(this.indexOfMaxValue[i]);
                writer.Write(this.indexOfMinValue[i]);
            }

            foreach (DataArray<T> sample in this.samples)
            {
                sample.Write(writer, ops);
            }
        }

        /// <summary>
        /// Returns the size of the Datablock in byte, for the internal byte buffer.
        /// </summary>
        /// <returns></returns>
        public int GetBufferSize()
        {
            // For example, arrayLength 3 with a header of 52 bytes and 10 samples of 40 bytes each
            // gives 52 + 400 = 452 bytes.
            return HeaderSize + samples.Count * DataArray<T>.GetBufferSize(ops, arrayLength);
        }

        #endregion


        public override string ToString()
        {
            return string.Format("DataArrayBlock: {0}", index);
        }

        #region Overrides

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            // Only the index is compared, so blocks with different samples but the same index are
            // equal.
            return GetHashCode() == obj.GetHashCode();
        }

        public static bool operator ==(DataArrayBlock<T> db1, DataArrayBlock<T> db2)
        {
            return object.Equals(db1, db2);
        }

        public static bool operator !=(DataArrayBlock<T> db1, DataArrayBlock<T> db2)
        {
            return !object.Equals(db1, db2);
        }

        public override int GetHashCode()
        {
            return (int)this.index;
        }
        #endregion
    }
}
