/*
 * Holds only one sample of one channel, with its scale ranges and min/max flag, and hands it back
 * as a display frame when a requested time window covers it. AddDisplayFrame overwrites the stored
 * sample, ClearDisplayBuffer and TrimDisplayBuffer reset it, and the NewDisplayFrame methods and
 * PickData read it. A reader-writer lock guards these fields; clearing and reading give up after
 * the timeout, while adding waits for the lock. A cleared buffer has Time -1, which readers treat
 * as empty.
 */
using System.Collections.Generic;
using System.Threading;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    class SingleValueDisplayBuffer : IDisplayBuffer
    {
        object Value;
        long Time;

        ReaderWriterLockSlim rwLock;
        ClientChannel channel;
        /// <summary>
        /// Milliseconds for TryEnter calls; on timeout, clearing does nothing and reads return an
        /// empty frame or null.
        /// </summary>
        int timeout = 1000;
        double[] maxScale;
        double[] minScale;
        bool validMinMax;

        #region C'tor
        public SingleValueDisplayBuffer(ClientChannel channel)
        {
            Value = null;
            Time = 0;
            this.channel = channel;
            rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }
        #endregion

        #region IDisplayBuffer Members
        /// <summary>
        /// Start and end are the same single timestamp.
        /// </summary>
        public long BufferEndTime
        {
            get { return Time; }
        }

        public long BufferStartTime
        {
            get { return Time; }
        }

        public ClientChannel Channel
        {
            get { return channel; }
        }

        public double[] MaxScale
        {
            get { return maxScale; }
        }

        public double[] MinScale
        {
            get { return minScale; }
        }

        public bool ValidMinMax
        {
            get { return validMinMax; }
        }

        public void AddDisplayFrame(IChannelFrame frame)
        {
            // Empty frames keep the previous sample. Only element 0 is stored: a frame with times
            // 100, 200, 300 leaves Time at 100 with its value.
            if (frame.Length == 0)
                return;
            rwLock.EnterWriteLock();
            try
            {
                Time = frame.Times[0];
                Value = frame.GetValue(0);
                validMinMax = frame.ValidMinMax;
                minScale = frame.ScaleMin;
                maxScale = frame.ScaleMax;
            }
            finally
            {
                if (rwLock.IsWriteLockHeld)
                {
                    rwLock.ExitWriteLock();
                }
            }
        }

        public void ClearDisplayBuffer()
        {
            if (rwLock.TryEnterWriteLock(timeout))
            {
                try
                {
                    // A negative Time makes every reader treat the buffer as empty.
                    Time = -1;
                    Value = null;
                    validMinMax = false;
                    minScale = null;
                    maxScale = null;
                }
                finally
                {
                    if (rwLock.IsWriteLockHeld)
                    {
                        rwLock.ExitWriteLock();
                    }
                }
            }
        }


        public DisplayFrameEventArgs.ChannelFrame NewDisplayFrame(long FST, long FET)
        {
            if (rwLock.TryEnterReadLock(timeout))
            {
                try
                {
                    // When empty, control falls through to the default frame. With FST 0, FET 50
                    // and Time 100, the frame has empty lists but still carries the scale data.
                    if (Time >= 0)
                    {
                        var times = new List<long>();
                        var values = new List<object>();
                        if (FST <= Time && Time <= FET)
                        {
                            times.Add(Time);
                            values.Add(Value);
                        }
                        return new DisplayFrameEventArgs.ChannelFrame(channel, times, values, MinScale, MaxScale, ValidMinMax);
                    }
                }
                finally
                {
                    if (rwLock.IsReadLockHeld)
                    {
                        rwLock.ExitReadLock();
                    }
                }
            }
            return new DisplayFrameEventArgs.ChannelFrame();
        }

        public SingleChannelFrame NewDisplayFrame2(long FST, long FET)
        {
            if (rwLock.TryEnterReadLock(timeout))
            {
                try
                {
                    if (Time < 0)
                        return null;
                    var times = new List<long>();
                    var values = new List<object>();
                    // Besides the in-window case, an image sample stays included once the window
                    // start has passed it (Time 100, FST 150, FET 250 is included), and a channel
                    // with an analytics output symbol other than "Unknown" is always included.
                    if ((FST <= Time && Time <= FET)
                        || (DataTypeConverter.IsImage(Channel.Description.DataType) && Time <= FST)
                        || (!string.IsNullOrEmpty(Channel.Description.AnalyticsOutSymbolName) && Channel.Description.AnalyticsOutSymbolName != "Unknown"))
                    {
                        times.Add(Time);
                        values.Add(Value);
                    }
                    return new SingleChannelFrame(channel, times, values, MinScale, MaxScale, ValidMinMax);
                }
                finally
                {
                    if (rwLock.IsReadLockHeld)
                    {
                        rwLock.ExitReadLock();
                    }
                }
            }
            else
                return null;
        }

        public object PickData(long pickPosition, bool isLive = false)
        {
            // In live mode no read lock is taken, so the exit calls below are guarded by
            // IsReadLockHeld.
            if (isLive || rwLock.TryEnterReadLock(timeout))
            {
                // The value is returned only on an exact timestamp match.
                if(Time != pickPosition)
                {
                    if (rwLock.IsReadLockHeld)
                    {
                        rwLock.ExitReadLock();
                    }
                    return null;
                }

                if (rwLock.IsReadLockHeld)
                {
                    rwLock.ExitReadLock();
                }
                return Value;
            }
            return null;
        }

        /// <summary>
        /// idx and offset are ignored; there is only one stored time.
        /// </summary>
        public long PickTime(int idx, long offset)
        {
            return Time;
        }

        public void TrimDisplayBuffer(long begin, long end)
        {
            // Clear if we moved mouse during EnvelopeMode or if data point is not in new trim range anymore
            if (Channel == null || Channel.Description == null ||
                (!DataTypeConverter.IsImage(channel.Description.DataType) && ((begin > Time) || (Time > end)))
                || (DataTypeConverter.IsImage(channel.Description.DataType) && end < Time))
                ClearDisplayBuffer();
        }
        #endregion
    }
}
