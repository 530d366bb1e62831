using System;
using System.Collections.Generic;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Reads and provides a <see cref="ChannelFrame"/>.
    /// </summary>
    /// <typeparam name="T">Type which corresponds with the channel description.</typeparam>
    public class ClientChannel<T> : ClientChannel, ITimeShiftCCOwner
    {
        internal ISampleOperations<T> ops;
        private List<int> SubClientChannelHandles;
        internal ClientChannel(string name, AmsNetId target, AmsNetId ServerAddress, ChannelDescription description, long targetSampleTime) : base(name, target, ServerAddress, description, targetSampleTime)
        {
            ops = SampleOperations.InitSampleOperations<T>(description.UTF8Encoding, description.VariableSize);
            SubClientChannelHandles = new List<int>();
        }

        /// <summary>
        /// Reads frame data from an reader object.
        /// </summary>
        /// <param name="reader"><see cref="AdsBinaryReader"/> containing the frame data.</param>
        /// <param name="channelSamples">Number of samples or arrays to read.</param>
        /// <returns>Read <see cref="ChannelFrame"/>.</returns>
        public override IChannelFrame ReadFrame(AdsBinaryReader reader, long channelSamples)
        {
            long[] timeFrame = new long[channelSamples];
            object[] dataFrame = new object[channelSamples];
            double[] scaleFrame;
            double[] maxScaleFrame;
            bool validMinMax;
            int i;
            // Scalars and oversampling arrays come as one timestamp plus one value per sample;
            // plain arrays take the block path below, with a length prefix per sample.
            if (!Description.IsArrayType || Description.UseOversamplingArray)
            {
                // Normal type or oversampling array
                for (i = 0; i < channelSamples; i++)
                {
                    timeFrame[i] = reader.ReadInt64();
                    dataFrame[i] = ops.Read(reader);
                }

                scaleFrame = new double[1];
                maxScaleFrame = new double[1];
                validMinMax = true;
                // scaling information, old clients (V3.0 Build 510 or below does not support ValidMinMax and send 0)
                if (!DataTypeConverter.IsString(Description.DataType) && reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    // Start with Scope V3 Build 511
                    scaleFrame[0] = reader.ReadDouble();
                    maxScaleFrame[0] = reader.ReadDouble();
                }
                else
                {
                    // Old version
                    validMinMax = false;
                }
                // return data
                return new ChannelFrame(this, timeFrame, dataFrame, scaleFrame, maxScaleFrame, validMinMax);
            }

            // Oversampling NOT active: Get array
            int len = 0;
            // Each sample is its timestamp, an Int32 element count and then that many elements.
            for (int sIdx = 0; sIdx < channelSamples; sIdx++)
            {
                timeFrame[sIdx] = reader.ReadInt64();
                len = reader.ReadInt32();
                dataFrame[sIdx] = ops.ReadBlock(reader, (uint)len);
            }

            // Scaling
            double[] scaleFrame2 = null;
            double[] maxScaleFrame2 = null;
            bool validMinMax2 = false;
            // Image frames carry no scaling, so their scale arrays stay null and ValidMinMax stays
            // false.
            if (!DataTypeConverter.IsImage(Description.DataType))
            {
                // The scaling arrays are sized from the last sample's length, so every sample in
                // one frame is assumed to have the same length. With zero samples len stays 0 and
                // both arrays are empty.
                scaleFrame2 = new double[len];
                maxScaleFrame2 = new double[len];
                // scaling information, old clients (V3.0 Build 510 or below does not support ValidMinMax and send 0)
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    // Start with Scope V3 Build 511
                    for (int i1 = 0; i1 < len; i1++)
                    {
                        scaleFrame2[i1] = reader.ReadDouble();
                    }
                    // All minimum values come first, then all maximum values, each len doubles
                    // long.
                    for (int i2 = 0; i2 < len; i2++)
                    {
                        maxScaleFrame2[i2] = reader.ReadDouble();
                    }
                    validMinMax2 = true;
                }
            }
            return new ChannelFrame(this, timeFrame, dataFrame, scaleFrame2, maxScaleFrame2, validMinMax2);
        }

        
        TimeShiftClientChannel ITimeShiftCCOwner.RegisterTimeShiftClientChannel(long timeShift)
        {
            TimeShiftClientChannel sCC = new TimeShiftClientChannel<T>(this, timeShift);
            int i = -1;
            // Sub-channel ids run from 1 to 126 so they fit in bits 24 to 30 of the handle (mask
            // 0x7f000000). Id 0 is left for the parent channel.
            for(int j = 1; j < 127; j++)
            {
                if (!SubClientChannelHandles.Contains(j))
                {
                    i = j;
                    break;
                }
            }

            // Once all 126 ids are used, the returned channel keeps its default ServerHandle and
            // is not tracked in the list.
            if(i > 0)
            {
                SubClientChannelHandles.Add(i);
                // Example: id 3 with parent handle 0x15 gives 0x03000015. The parent handle has to
                // stay below 2^24 or it would overlap the id bits.
                sCC.ServerHandle = (i << 24) | ServerHandle;
            }
            return sCC;
        }

        public void DisposeTimeShiftCC(TimeShiftClientChannel timeShiftClientChannel)
        {
            // This reverses the packing done at registration, which frees the id for reuse.
            // Unknown ids are ignored.
            var handle = (timeShiftClientChannel.ServerHandle & 0x7f000000) >> 24;
            if (SubClientChannelHandles.Contains(handle))
                SubClientChannelHandles.Remove(handle);
        }
    }

    /// <summary>
    /// Reads and provides a <see cref="ChannelFrame"/>.
    /// </summary>
    public abstract class ClientChannel : IClientChannel
    {
        private string name;
        private ChannelDescription description;
        private ChannelRecordTimes recordTimes;
        private int fileHandle;
        private int serverHandle;
        private object tag;
        private AmsNetId target;
        private AmsNetId _ServerAddress;
        private static int FileHandleCounter;
        /// <summary>
        /// These times are in 100 ns units: 5000 * 1000 is 0.5 s and 100 * 1000 * 1000 is 10 s. This
        /// matches the 0.5 s noted in SetRecordTimes.
        /// </summary>
        private const long defaultNotifyTime = 5000 * 1000L;
        private const long defaultNotifyTimeHistorical = 100 * 1000 * 1000L;
        private const int maxNotifySamples = 10 * 1000;

        internal ClientChannel(string name, AmsNetId target, AmsNetId ServerAddress, ChannelDescription description, long targetSampleTime)
        {
            this.target = target;
            this._ServerAddress = ServerAddress;
            // Set description
            this.description = description;
            // Init
            SetRecordTimes(targetSampleTime);
            // The counter is static and shared by all channels, and it is incremented without
            // locking. The first channel gets handle 1.
            fileHandle = FileHandleCounter = FileHandleCounter + 1;
            // Information
            this.name = name;
        }

        internal ClientChannel(string name, AmsNetId target, AmsNetId ServerAddress, ChannelDescription description, long targetSampleTime, object tag)
            : this(name, target, ServerAddress, description, targetSampleTime)
        {
            this.tag = tag;
        }

        /// <summary>
        /// Provides the channel data and reads the next <see cref="ChannelFrame"/>.
        /// </summary>
        /// <param name="reader">The reader instance.</param>
        /// <param name="channelSamples">The number of channel samples to read.</param>
        /// <returns>Variable of type <see cref="IChannelFrame"/>.</returns>
        public abstract IChannelFrame ReadFrame(AdsBinaryReader reader, long channelSamples);

        /// <summary>
        /// Name of the channel.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Gets the channel description. This also includes the name and data format of the channel.
        /// </summary>
        internal virtual ChannelDescription Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// Replaces the current channel description with a new one.
        /// </summary>
        /// <param name="descr">New channel description.</param>
        public void CorrectDescription(ChannelDescription descr)
        {
            this.description = descr;
        }

        /// <summary>
        /// Information about the recorded timestamps.
        /// </summary>
        internal virtual ChannelRecordTimes RecordTimes
        {
            get
            {
                // The current server handle is copied in on every read, because the handle can
                // change after the record times were built.
                recordTimes.Handle = serverHandle;
                return recordTimes;
            }
        }

        /// <summary>
        /// <c>FileHandle</c> of the channel.
        /// </summary>
        public virtual int FileHandle
        {
            get { return fileHandle; }
            set { fileHandle = value; }
        }

        /// <summary>
        /// <c>Handle</c> of the channel at the Scope Server.
        /// </summary>
        public virtual int ServerHandle
        {
            get { return serverHandle; }
            set { serverHandle = value; }
        }

        /// <summary>
        /// Can be used to store custom data.
        /// </summary>
        public virtual object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// Target sample time.
        /// </summary>
        internal virtual long TargetSampleTime {
            get
            {
                return recordTimes.TargetSampleTime;
            }
            set
            {
                recordTimes.TargetSampleTime = value;
            }
        }       

        /// <summary>
        /// Target ads notification delay.
        /// </summary>
        internal virtual long TargetNotificationDelay
        {
            set
            {
                recordTimes.TargetNotificationDelay = value;
            }
        }

        /// <summary>
        /// Target number of notificiation samples.
        /// </summary>
        internal virtual long TargetNotificationSamples
        {
            set
            {
                recordTimes.TargetNotificationSamples = value;
            }
        }

        /// <summary>
        /// Size of the data point.
        /// </summary>
        internal virtual int DataPointSize
        {
            get
            {
                // Timestamp + data + optional size information
                return 8 + (int)description.VariableSize + ((description.ArrayLength > 0 && !description.UseOversampling) ? 4 : 0);
            }
        }

        /// <summary>
        /// Length of the array.
        /// </summary>
        internal virtual int ArrayLength
        {
            get { return description.ArrayLength; }
        }

        /// <summary>
        /// Address of the target.
        /// </summary>
        internal virtual AmsNetId Target
        {
            get
            {
                return target;
            }
        }

        /// <summary>
        /// Address where the server application is running.
        /// </summary>
        internal virtual AmsNetId ServerAddress
        {
            get
            {
                return _ServerAddress;
            }
        }

        /// <summary>
        /// Updates how record times data for notifications. Joint channel information.
        /// </summary>
        /// <param name="targetSampleTime"></param>
        private void SetRecordTimes(long targetSampleTime)
        {
            // Init recordTimes object
            recordTimes = new ChannelRecordTimes();
            // DataChange: We ask for at least 0.5s sample time, w/o oversampling
            // Values below normally mean a data buffer is used which we do not want
            // Exception: HistoricalData scope view don't want to have the notifications with too low sampling rate
            recordTimes.TargetSampleTime = targetSampleTime;
            // Views with a time context batch notifications over 10 s instead of 0.5 s, so they
            // are not flooded with low-rate updates.
            long notifyTime = (description.DataAccess.TimeContext == DataAccessMode.TimeContextType.Present) ? defaultNotifyTime : defaultNotifyTimeHistorical;
            if(description.DataAccess.Source == DataAccessMode.SourceType.Analytics)
            {
                // Analytics sources always collect 250 samples per notification, whatever the
                // sample time.
                recordTimes.TargetNotificationSamples = 250L;
                recordTimes.TargetNotificationDelay = targetSampleTime * recordTimes.TargetNotificationSamples;
            }
            else if (targetSampleTime < notifyTime)
            {
                recordTimes.TargetNotificationDelay = notifyTime;
                // Example: with a 1 ms sample time (10000) and 0.5 s, this gives 5000000 / 10000 =
                // 500 samples. The target sample time must be nonzero here.
                recordTimes.TargetNotificationSamples = recordTimes.TargetNotificationDelay / targetSampleTime;
            }
            else
            {
                recordTimes.TargetNotificationDelay = targetSampleTime;
                recordTimes.TargetNotificationSamples = 1;
            }
            // DataChange: Overwrite if no oversampling desired
            if (recordTimes.TargetNotificationSamples > maxNotifySamples)
            {
                recordTimes.TargetNotificationSamples = maxNotifySamples;
                recordTimes.TargetNotificationDelay = targetSampleTime * maxNotifySamples;
            }
        }

        public void RefreshExternalFilePath(string filePath)
        {
            description.ExternalFilePath = filePath;
        }
    }
}
