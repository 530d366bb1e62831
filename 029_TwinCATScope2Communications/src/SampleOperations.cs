using System;
using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// ISampleOperations Interface.
    /// </summary>
    public interface ISampleOperations<T>
    {
        /// <summary>
        /// Create array given size.
        /// </summary>
        /// <param name="length">The length of the array to be created.</param>
        /// <returns>An array of element size length.</returns>
        T[] CreateArray(uint length);

        /// <summary>
        /// Read a single element.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        /// <returns>An element of data to read.</returns>
        T Read(BinaryReader stream);

        /// <summary>
        /// Read a block of elements.
        /// </summary>
        /// <param name="length">The length of data to read.</param>
        /// <param name="stream">The stream to read from.</param>
        /// <returns>An array of elements to read.</returns>
        T[] ReadBlock(BinaryReader stream, uint length);

        /// <summary>
        /// Write the element to stream.
        /// </summary>
        /// <param name="stream">Stream reference.</param>
        /// <param name="data">Data element to write to stream.</param>
        void Write(BinaryWriter stream, T data);

        /// <summary>
        /// Write a block of data to stream.
        /// </summary>
        /// <param name="stream">Stream reference.</param>
        /// <param name="data">Array to write to stream.</param>
        void WriteBlock(BinaryWriter stream, T[] data);

        /// <summary>
        /// Get the size in bytes of all elements.
        /// </summary>
        /// <param name="length">Obtain size on number of elements.</param>
        /// <returns>Size in bytes.</returns>
        int GetSize(int length);
    }

    /// <summary>
    /// DataPoint representing a single data sample.
    /// </summary>
    public class DataPoint<T>
    {
        /// <summary>
        /// The time of the sample.
        /// </summary>
        public long xTime;

        /// <summary>
        /// The value of the sample.
        /// </summary>
        public T yValue;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataPoint()
        {
            // An all-default point: time 0 and default(T).
            this.xTime = 0;
            this.yValue = default(T);
        }
        
        /// <summary>
        /// Constructor for setting DataPoint values.
        /// </summary>
        /// <param name="xTime">Time in ticks of sample.</param>
        /// <param name="yValue">Value of the sample.</param>
        public DataPoint(long xTime, T yValue)
        {
            this.xTime = xTime;
            this.yValue = yValue;
        }

        /// <summary>
        /// Order on the wire: 8-byte time first, then one value in the format set by ops.
        /// </summary>
        public DataPoint(BinaryReader reader, ISampleOperations<T> ops)
        {
            this.xTime = reader.ReadInt64();
            this.yValue = ops.Read(reader);
        }

        public void Write(BinaryWriter writer, ISampleOperations<T> ops)
        {
            writer.Write(this.xTime);
            ops.Write(writer, this.yValue);
        }

        /// <summary>
        /// Example: for a T that ops sizes at 8 bytes, one point is 16 bytes.
        /// </summary>
        public static int GetBufferSize(ISampleOperations<T> ops)
        {
            return sizeof(long) + ops.GetSize(1);
        }

        /// <summary>
        /// The hash depends only on the timestamp, so points with equal times and different values
        /// collide.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)xTime.GetHashCode();
        }
    }

    /// <summary>
    /// One timestamp shared by a block of values. The wire layout is time, UInt32 count, then the
    /// values.
    /// </summary>
    public class DataArray<T>
    {
        public long xTime;
        public T[] yValues;
        public uint length;
        
        public DataArray(uint length)
        {
            this.xTime = 0;
            this.yValues = new T[length];
            this.length = length;
        }

        public DataArray(long xTime, T[] yArr)
        {
            this.xTime = xTime;
            this.yValues = yArr;
            this.length = (uint)yArr.Length;
        }

        public DataArray(BinaryReader reader, ISampleOperations<T> ops)
        {
            this.xTime = reader.ReadInt64();
            // The count comes from the stream and decides how many values ReadBlock consumes.
            this.length = reader.ReadUInt32();
            this.yValues = ops.ReadBlock(reader, length);
        }

        public void Write(BinaryWriter writer, ISampleOperations<T> ops)
        {
            writer.Write(this.xTime);
            writer.Write(this.length);
            ops.WriteBlock(writer, this.yValues);
        }

        /// <summary>
        /// 12 header bytes plus the block. Example: 100 values of 4 bytes gives 412.
        /// </summary>
        public static int GetBufferSize(ISampleOperations<T> ops, uint length)
        {
            return sizeof(long) + sizeof(uint) + ops.GetSize((int)length);
        }

        public override int GetHashCode()
        {
            return (int)xTime.GetHashCode();
        }
    }
}
