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
    public class DataBlock<T>
    {
        /// <summary>
        /// Size of the serialized header of the datablock in byte.
        /// </summary>
        public const int HeaderSize = 32;

        /// <summary>
        /// Index is also the hash code and the only thing Equals compares, so two blocks with the
        /// same index count as equal.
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
        /// Holds the amount of samples that are stored inside the <see cref="DataBlock"/>.
        /// </summary>
        public Int32 SampleCount
        {
            get { return sampleCount; }
            set { sampleCount = value; }
        }

        private UInt32 sampleTime;

        /// <summary>
        /// Hold the time delta in once sample in the <see cref="DataBlock"/>
        /// </summary>
        public UInt32 SampleTime
        {
            get { return sampleTime; }
            set { sampleTime = value; }
        }



        private int indexOfMaxValue;

        /// <summary>
        /// The Index number of the maximum sample value in the <see cref="Samples"/> list.
        /// </summary>
        public int IndexOfMaxValue
        {
            get { return indexOfMaxValue; }
            set { indexOfMaxValue = value; }
        }

        private int indexOfMinValue;

        /// <summary>
        /// The Index number of the minimum sample value in the <see cref="Samples"/> Lists.
        /// </summary>
        public int IndexOfMinValue
        {
            get { return indexOfMinValue; }
            set { indexOfMinValue = value; }
        }

        private List<DataPoint<T>> samples;

        /// <summary>
        /// This is the actual collected data in a list of <see cref="DataPoint&lt;T&gt;"/>.
        /// </summary>
        public List<DataPoint<T>> Samples
        {
            get { return samples; }
            set { samples = value; }
        }

        private ISampleOperations<T> ops;

        /// <summary>
        /// Copies the samples into a new list and finds the positions of the smallest and largest
        /// values. T must implement IComparable, or the scan throws InvalidCastException.
        /// </summary>
        public DataBlock(uint index, IEnumerable<DataPoint<T>> data, long startTime, uint widthTime, uint sampleTime, ISampleOperations<T> ops)
        {
            this.ops = ops;
            this.index = index;
            this.samples = new List<DataPoint<T>>(data);
            this.sampleCount = samples.Count;
            this.startTime = startTime;
            this.lengthTime = widthTime;
            this.sampleTime = sampleTime;
            // Both positions start at the first sample. With an empty list the loop does not run
            // and both stay 0, which points at no sample.
            this.indexOfMaxValue = 0;
            this.IndexOfMinValue = 0;
            // The comparisons are strict, so on ties the earliest position wins. For values 5, 2,
            // 9, 2, 9 the minimum is at 1 and the maximum at 2.
            for (int i = 0; i < samples.Count; i++)
            {
                if (((IComparable)samples[i].yValue).CompareTo(samples[indexOfMinValue].yValue) < 0) indexOfMinValue = i;
                if (((IComparable)samples[i].yValue).CompareTo(samples[indexOfMaxValue].yValue) > 0) indexOfMaxValue = i;
            }
        }

        /// <summary>
        /// Creates a new instance of the data block from a byte buffer.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="ops"></param>
        public DataBlock(byte[] buffer, ISampleOperations<T> ops) : this(new BinaryReader(new AdsStream(buffer)), ops) { }

        /// <summary>
        /// Creates a new instance of the data block from a Binary Reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="ops"></param>
        public DataBlock(BinaryReader reader, ISampleOperations<T> ops)
        {
            // Fields are read in exactly the order Write emits them: index, start time, length,
            // count, sample time, max position, min position. That is 4+8+4+4+4+4+4 = 32 bytes,
            // which equals HeaderSize. Any change here must be made in Write and HeaderSize as
            // well.
            this.ops = ops;
            this.index = reader.ReadUInt32();
            this.startTime = reader.ReadInt64();
            this.lengthTime = reader.ReadUInt32();
            this.sampleCount = reader.ReadInt32();
            this.sampleTime = reader.ReadUInt32();
            this.indexOfMaxValue = reader.ReadInt32();
            this.indexOfMinValue = reader.ReadInt32();
            this.samples = new List<DataPoint<T>>();
            // The sample count read from the stream decides how many points are read. A zero or
            // negative count leaves the list empty.
            for (int i = 0; i < sampleCount; i++)
            {
                this.samples.Add(new DataPoint<T>(reader, ops));
            }
        }

        #region IAdsStreamChannel Members

        /// <summary>
        /// This methods Converts the Datablock it a Ads buffer/byte array so that it can be send using TcAdsClient.Write();
        /// </summary>
        /// <returns></returns>
        public byte[] ToAdsBuffer()
        {
            // The stream is sized by GetBufferSize, so the returned array holds the header and all
            // samples with nothing after them.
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
            // The buffer is allocated before writing, so GetBufferSize must agree exactly with
            // what Write emits.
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
            // The field order must match the reading constructor. The count written is the
            // sampleCount field, not samples.Count, so set it to match after replacing Samples.
            writer.Write(this.index);
            writer.Write(this.startTime);
            writer.Write(this.lengthTime);
            writer.Write(this.sampleCount);
            writer.Write(this.sampleTime);
            writer.Write(this.indexOfMaxValue);
            writer.Write(this.indexOfMinValue);
            foreach (DataPoint<T> sample in this.samples)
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
            // For example, 10 samples of 12 bytes each give 32 + 120 = 152 bytes. This uses the
            // live list count, unlike the count field written in the header.
            return DataBlock<T>.HeaderSize + samples.Count * DataPoint<T>.GetBufferSize(ops);
        }

        #endregion


        public override string ToString()
        {
            return string.Format("DataBlock: {0}", index);
        }

        #region Overrides

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            // Only the index is compared, through GetHashCode, so timing and samples play no part.
            return GetHashCode() == obj.GetHashCode();
        }

        /// <summary>
        /// object.Equals handles null on either side before the overridden Equals is called.
        /// </summary>
        public static bool operator ==(DataBlock<T> db1, DataBlock<T> db2)
        {
            return object.Equals(db1, db2);
        }

        public static bool operator !=(DataBlock<T> db1, DataBlock<T> db2)
        {
            return !object.Equals(db1, db2);
        }

        public override int GetHashCode()
        {
            // Indices above int.MaxValue wrap to negative values in this cast.
            return (int)this.index;
        }
        #endregion
    }
}
