/*
 * Describes display mode settings: a start time, the send frame timing held in the SendFrameTimes
 * struct, a width and a compression mode. The buffer constructor accepts shorter, older buffers.
 * The frame's delay field is read only from buffers longer than 60 bytes, and CompressionMode only
 * if 4 bytes remain after the width. ToAdsStream always writes every field, including the delay.
 */
using System;
using System.IO;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Class for describing display mode
    /// </summary>
    public class DisplayModeDescription
    {
        /// <summary>
        /// Ctor with members
        /// </summary>
        /// <param name="DisplayStartTime"></param>
        /// <param name="SendFrameTimes"></param>
        /// <param name="DisplayWidth"></param>
        /// <param name="CompressionMode"></param>
        public DisplayModeDescription(Int64 DisplayStartTime, SendFrameTimes SendFrameTimes, Int64 DisplayWidth, int CompressionMode)
        {
            this.DisplayWidth = DisplayWidth;
            this.DisplayStartTime = DisplayStartTime;
            this.SendFrameTimes = SendFrameTimes;
            this.CompressionMode = CompressionMode;
        }

        public DisplayModeDescription(byte[] buffer)
        {
            AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(buffer));
            this.DisplayStartTime = reader.ReadInt64();
            // The full fields take 64 bytes: 8 + 44 + 8 + 4. Without the delay they take 56, and
            // without both the delay and compression they take 52. For example, a 56-byte buffer
            // is at most 60, so the delay is skipped. The width then ends at offset 52, leaving 4
            // bytes for CompressionMode.
            this.SendFrameTimes = new SendFrameTimes(reader, (buffer.Length <= 60));
            this.DisplayWidth = reader.ReadInt64();
            // The check compares the buffer length against the current position plus 4, so a
            // buffer that ends right after the width gets CompressionMode 0.
            if (buffer.Length >= reader.BaseStream.Position + 4)
            {
                this.CompressionMode = reader.ReadInt32();
            }
            else
            {
                this.CompressionMode = 0;
            }

            reader.Close();
        }

        /// <summary>
        /// Write to byte array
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

        public AdsStream ToAdsStream()
        {
            // The stream is sized by BufferSize, while the fields written below take 64 bytes.
            AdsStream stream = new AdsStream(this.GetBufferSize());
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            writer.Write(this.DisplayStartTime);
            this.SendFrameTimes.Write(writer);
            writer.Write(this.DisplayWidth);
            writer.Write(this.CompressionMode);

            return stream;
        }

        public int GetBufferSize()
        {
            return BufferSize;
        }

        public static int BufferSize = 68;

        #region Members
        public Int64 DisplayStartTime;
        public Int64 DisplayWidth;

        public SendFrameTimes SendFrameTimes;

        public Int32 CompressionMode;
        #endregion
    }

    /// <summary>
    /// Sending frame times for send channel parameters
    /// </summary>
    public struct SendFrameTimes
    {
        /// <summary>
        /// 44 = 4-byte handle + five 8-byte times, so this size includes DelaySendTime.
        /// </summary>
        public const int BufferSize = 44;

        public SendFrameTimes(int handle, Int64 SampleTime, Int64 SamplesPerFrame, Int64 DataFrameTime, Int64 InfoFrameTime, Int64 DelaySendTime)
        {
            Handle = handle;
            this.SampleTime = SampleTime;
            this.SamplesPerFrame = SamplesPerFrame;
            this.DataFrameTime = DataFrameTime;
            this.InfoFrameTime = InfoFrameTime;
            this.DelaySendTime = DelaySendTime;
        }

        public SendFrameTimes(BinaryReader reader, bool ignoreDelay = true)
        {
            this.Handle = reader.ReadInt32();
            this.SampleTime = reader.ReadInt64();
            this.SamplesPerFrame = reader.ReadInt64();
            this.DataFrameTime = reader.ReadInt64();
            this.InfoFrameTime = reader.ReadInt64();
            // The delay is read only when the caller allows it and at least 8 bytes remain in the
            // whole stream. Otherwise DelaySendTime is 0 and the stream position stays where it
            // is.
            if (!ignoreDelay && reader.BaseStream.Length >= reader.BaseStream.Position + 8)
            {
                this.DelaySendTime = reader.ReadInt64();
            }
            else
            {
                this.DelaySendTime = 0;
            }
        }

        /// <summary>
        /// Write to writer
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            // All six fields are always written (44 bytes), whether or not the delay was present
            // when this value was read.
            writer.Write(this.Handle);
            writer.Write(this.SampleTime);
            writer.Write(this.SamplesPerFrame);
            writer.Write(this.DataFrameTime);
            writer.Write(this.InfoFrameTime);
            writer.Write(this.DelaySendTime);
        }

        public int Handle;

        public Int64 SampleTime;
        public Int64 SamplesPerFrame;

        public Int64 DataFrameTime;
        public Int64 InfoFrameTime;
        public Int64 DelaySendTime;
    }
}
