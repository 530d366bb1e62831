/*
 * Describes run mode parameters: a record length and per-channel timing entries. The layout is an
 * 8-byte record length, a 4-byte channel count, then one 29-byte ChannelRecordTimes per channel,
 * so the size is 12 + 29·n. ChannelCount is stored apart from the array. It drives both the read
 * loop and the write loop, so it has to match ChannelTimes.Length.
 */
using System;
using System.IO;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Class for descibring Run mode parameters
    /// </summary>
    public class RunModeDescription
    {
        #region Ctors
        /// <summary>
        /// Ctor with assigned members
        /// </summary>
        /// <param name="rectime"></param>
        /// <param name="channelTimes"></param>
        public RunModeDescription(Int64 rectime, ChannelRecordTimes[] channelTimes)
        {
            this.RecordLength = rectime;
            // The count is taken from the array, so the two agree for objects built here. A null
            // array makes .Length throw.
            this.ChannelCount = channelTimes.Length;
            this.ChannelTimes = channelTimes;
        }

        /// <summary>
        /// Ctor with buffer
        /// </summary>
        /// <param name="buffer"></param>
        public RunModeDescription(byte[] buffer)
        {
            AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(buffer));
            this.RecordLength = reader.ReadInt64();
            this.ChannelCount = reader.ReadInt32();
            // The count must fit in the remaining bytes. For example, a 70-byte buffer leaves 58
            // bytes after the 12-byte header, and 58 / 29 = 2, so a count of 3 throws and no
            // oversized array is allocated.
            if (this.ChannelCount < 0 ||
                this.ChannelCount > (reader.BaseStream.Length - reader.BaseStream.Position) / ChannelRecordTimes.BufferSize)
                throw new InvalidDataException("Invalid channel count");
            this.ChannelTimes = new ChannelRecordTimes[this.ChannelCount];
            for (int i = 0; i < this.ChannelCount; i++)
                this.ChannelTimes[i] = new ChannelRecordTimes(reader);
            reader.Close();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Get the ADS buffer of this instance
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
            AdsStream stream = new AdsStream(this.GetBufferSize());
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            writer.Write(this.RecordLength);
            writer.Write(this.ChannelCount);
            // Loops to ChannelCount, not to ChannelTimes.Length. A larger count than the array
            // throws IndexOutOfRangeException, and a smaller one writes only part of the array.
            for (int i = 0; i < this.ChannelCount; i++)
                this.ChannelTimes[i].Write(writer);

            return stream;
        }
        /// <summary>
        /// Get buffer size of this
        /// </summary>
        /// <returns></returns>
        public int GetBufferSize()
        {
            // 12 = 8-byte record length + 4-byte count. For example, 2 channels give 12 + 58 = 70.
            return 12 + this.ChannelCount * ChannelRecordTimes.BufferSize;
        }
        #endregion

        #region Members
        public Int64 RecordLength;
        public Int32 ChannelCount;

        public ChannelRecordTimes[] ChannelTimes;
        #endregion
    }

    /// <summary>
    /// Class for descibring record time paramters per channel
    /// </summary>
    public class ChannelRecordTimes
    {
        /// <summary>
        /// Leaves every field at zero or false.
        /// </summary>
        public ChannelRecordTimes()
        {
        }

        public ChannelRecordTimes(int handle, long TND, long TNS, long TST, bool tasktime)
        {
            Handle = handle;
            TargetNotificationDelay = TND;
            TargetNotificationSamples = TNS;
            TargetSampleTime = TST;
            UseTaskTime = tasktime;
        }

        public ChannelRecordTimes(AdsBinaryReader reader)
        {
            this.Handle = reader.ReadInt32();
            this.TargetNotificationDelay = reader.ReadInt64();
            this.TargetNotificationSamples = reader.ReadInt64();
            this.TargetSampleTime = reader.ReadInt64();
            // The boolean takes one byte, the last of the 29 this entry consumes.
            this.UseTaskTime = reader.ReadBoolean();
        }

        /// <summary>
        /// Write to writer
        /// </summary>
        /// <param name="writer"></param>
        public void Write(AdsBinaryWriter writer)
        {
            writer.Write(this.Handle);
            writer.Write(this.TargetNotificationDelay);
            writer.Write(this.TargetNotificationSamples);
            writer.Write(this.TargetSampleTime);
            writer.Write(this.UseTaskTime);
        }

        /// <summary>
        /// 29 = 4-byte handle + three 8-byte times + one boolean byte.
        /// </summary>
        public const int BufferSize = 29;
        public int Handle;
        public Int64 TargetNotificationDelay;
        public Int64 TargetNotificationSamples;

        public Int64 TargetSampleTime;

        public bool UseTaskTime;
    }
}
