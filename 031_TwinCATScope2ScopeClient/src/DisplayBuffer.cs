/*
 * Keeps one channel's samples as two parallel lists, Times and Values, and serves time windows of
 * them to the display; every search assumes Times is in ascending order. AddDisplayFrame either
 * appends a frame that ends after the buffer, first cutting any buffered tail it overlaps, or
 * prepends the part of an earlier frame that lies before the buffer start. The trim and clear
 * methods cut the lists back, and NewDisplayFrame, NewDisplayFrame2, PickData and PickTime read
 * them. One ReaderWriterLockSlim guards both lists and the cached bounds BST and BET, which the
 * private FindIdx searches test before searching, so every method that changes Times refreshes
 * them afterwards. Zero in both bounds marks an empty buffer.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Ads;
using System.Threading;
using TwinCAT.Scope2.Communications;
using System.Linq;


namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// This class handles data access to the data stream/buffer
    /// </summary>
    class DisplayBuffer:IDisplayBuffer
    {
        /// <summary>
        /// Parallel to Times: every insert and remove touches both lists over the same index range,
        /// so Values[i] is the sample taken at Times[i].
        /// </summary>
        List<Object> Values;
        List<long> Times;
        /// <summary>
        /// Recursion is allowed because AddDisplayFrame calls ClearDisplayBuffer and
        /// TrimDisplayBufferInClusive while it already holds the write lock, and both of them take
        /// that lock again.
        /// </summary>
        ReaderWriterLockSlim rwLock;
        /// <summary>
        /// Milliseconds for the TryEnter calls; when it runs out, the readers return default, null
        /// or 0, and trim and clear silently do nothing.
        /// </summary>
        int timeout = 1000;
        ClientChannel channel;

        /// <summary>
        /// Cached copies of Times[0] and Times[Times.Count - 1], or 0 when empty; the FindIdx
        /// methods compare against these before looking at the list.
        /// </summary>
        long BST;
        long BET;
        /// <summary>
        /// The scale arrays are not merged: each frame that adds samples replaces them with its own
        /// arrays, and the properties hand out those same arrays.
        /// </summary>
        double[] minScale;
        double[] maxScale;
        bool validMinMax;

        /// <summary>
        /// Constructure that represents a data stream/buffer
        /// </summary>
        /// <param name="channel"></param>
        public DisplayBuffer(ClientChannel channel)
        {
            Values = new List<object>();
            Times = new List<long>();
            this.channel = channel;
            rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        /// <summary>
        /// the channel of this buffer
        /// </summary>
        public ClientChannel Channel
        {
            get
            {
                return channel;
            }
        }

        /// <summary>
        /// return the timestamp corresponding to the start of the buffer
        /// </summary>
        public long BufferStartTime
        {
            get
            {
                return BST;
            }
        }

        /// <summary>
        /// return the timestamp corresponding to the end of the buffer
        /// </summary>
        public long BufferEndTime
        {
            get
            {
                return BET;
            }
        }

        /// <summary>
        /// the minScale of the frame
        /// </summary>
        public Double[] MinScale
        {
            get
            {
                return minScale;
            }
        }

        /// <summary>
        /// the maxScale of the frame
        /// </summary>
        public Double[] MaxScale
        {
            get
            {
                return maxScale;
            }
        }

        /// <summary>
        /// indicating whether the maxScale and minScale are valid, a frame can still be valid when maxScale and minScale are not valid
        /// </summary>
        public bool ValidMinMax
        {
            get
            {
                return validMinMax;
            }
        }

        /// <summary>
        /// Add a new display frame, if the the Start and End time of the incoming frame are larger (later) than the
        /// frame(s) currently in the buffer, simply add on; otherwise, place them accordingly
        /// </summary>
        /// <param name="addFrame"></param>
        public void AddDisplayFrame(IChannelFrame addFrame)
        {
            // Returning early also keeps the Times[Length - 1] read below in range.
            if (addFrame.Length == 0)
                return;
            // Unlike the other writers, this one blocks without a timeout, so an incoming frame
            // waits for readers instead of being dropped.
            rwLock.EnterWriteLock();
            try
            {
                // The frame ends after the buffer, so it extends the buffer forward.
                if (addFrame.Times[addFrame.Length - 1] > BET)
                {
                    // A frame that starts at or before BST covers the whole buffer, so everything
                    // is dropped. If it starts inside the buffer, the inclusive trim with begin 0
                    // removes only the buffered samples at or after its first time. For Times
                    // 10,20,30,40 and a frame 30..60, FindIdxS(30) is 1, so indices 2 and 3 go and
                    // 10,20 stay before the append.
                    if (addFrame.Times[0] <= BST)
                        this.ClearDisplayBuffer();
                    else if (addFrame.Times[0] <= BET)
                        this.TrimDisplayBufferInClusive(0, addFrame.Times[0]);
                    this.Times.AddRange(addFrame.Times);
                    this.Values.AddRange(addFrame.Values);
                    // The scales describe the newest frame only, not the whole buffer.
                    maxScale = addFrame.ScaleMax;
                    minScale = addFrame.ScaleMin;
                    validMinMax = addFrame.ValidMinMax;

                }
                else
                {
                    // The frame ends inside the buffer, so only its samples strictly before BST
                    // are new and go to the front; the rest is already covered. With BST 0
                    // (empty), all of it is taken. For a buffer starting at 50 and a frame
                    // 20,30,40,50,60, ix is 3, so 20,30,40 are prepended.
                    int ix = BST == 0 ? addFrame.Length : FindIdxGE(BST, addFrame.Times, 4);
                    // An ix of 0 means nothing in the frame precedes the buffer, so the lists and
                    // the scales stay as they are.
                    if (ix > 0)
                    {
                        long[] tmpT = new long[ix];
                        Object[] tmpVal = new Object[ix];
                        Array.Copy(addFrame.Times, tmpT, ix);
                        Array.Copy(addFrame.Values, tmpVal, ix);
                        this.Values.InsertRange(0, tmpVal);
                        this.Times.InsertRange(0, tmpT);
                        maxScale = addFrame.ScaleMax;
                        minScale = addFrame.ScaleMin;
                        validMinMax = addFrame.ValidMinMax;
                    }
                }
                // Refreshed after either branch so that the FindIdx range checks see the new ends.
                BST = Times[0];
                BET = Times[Times.Count - 1];
            }
            finally
            {
                if (rwLock.IsWriteLockHeld)
                    rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Compose a new display frame ranging from FST to FET from the buffered lists
        /// </summary>
        /// <param name="FST"></param>
        /// <param name="FET"></param>
        /// <returns></returns>
        public DisplayFrameEventArgs.ChannelFrame NewDisplayFrame(long FST, long FET)
        {
            // On timeout, callers get default(ChannelFrame) instead of an empty frame and must
            // handle that.
            if (rwLock.TryEnterReadLock(timeout))
            {
                List<Object> dispValues;
                List<Int64> dispTimes;

                try
                {
                    // The samples and the scale arrays are read under the same read lock, so the
                    // frame reflects a single buffer state.
                    _GetValues(FST, FET, out dispTimes, out dispValues);
                    return new DisplayFrameEventArgs.ChannelFrame(channel, dispTimes, dispValues, MinScale, MaxScale, ValidMinMax);
                }
                finally
                {
                    if (rwLock.IsReadLockHeld)
                        rwLock.ExitReadLock();
                }
            }
            else
                return default(DisplayFrameEventArgs.ChannelFrame);

        }

        /// <summary>
        /// The caller must hold the lock. The method yields empty lists, never null, when the
        /// buffer is empty or the window misses it.
        /// </summary>
        private void _GetValues(long FST, long FET, out List<Int64> dispTimes, out List<Object> dispValues)
        {
            if (Times.Count > 0)
            {
                // A zero-width window picks one sample: the first at or after FET, or, when FET is
                // outside [BST, BET], FindIdxSE's answer. FindIdxSE gives -1 before the buffer
                // (nothing returned) or Count after it.
                if (FST == FET)
                {
                    int idx = FindIdxGE(FET);
                    if (idx < 0)
                        idx = FindIdxSE(FET);

                    if (idx >= 0)
                    {
                        // Count from FindIdxSE means FET lies after BET, so the last sample is
                        // used.
                        if (idx >= Times.Count)
                            idx = Times.Count - 1;

                        dispTimes = Times.ExtractElement(idx);
                        dispValues = Values.ExtractElement(idx);
                        return;
                    }
                }
                else
                {
                    // The window is widened to the last sample at or before FST and the first at
                    // or after FET, so that the drawn line reaches both edges. For Times
                    // 10,20,30,40,50 with FST 25 and FET 35, idxS is 1 and idxE is 3, giving
                    // 20,30,40.
                    int idxS = FindIdxSE(FST);
                    int idxE = FindIdxGE(FET);

                    // If FST is before the buffer, the window starts at index 0, provided the
                    // first sample is earlier than FET. If idxS shares its time with the sample
                    // before it, one step back also takes in that earlier duplicate.
                    if (idxS < 0)
                    {
                        if (Times[0] < FET)
                            idxS = 0;
                    }
                    else if (idxS < Times.Count && idxS > 0 && Times[idxS - 1] == Times[idxS])
                        idxS--;

                    // If FET is outside the buffer, the window ends at the last sample, provided
                    // that sample is not before FST. If idxE shares its time with the next sample,
                    // one step forward takes that sample too.
                    if (idxE < 0)
                    {
                        if (Times[Times.Count - 1] >= FST)
                            idxE = Times.Count - 1;
                    }
                    else if (idxE < Times.Count - 1 && idxE > 0 && Times[idxE + 1] == Times[idxE])
                        idxE++;

                    // idxS equals Count when FST is after BET; idxE is then -1, so this test fails
                    // and empty lists come back.
                    if (idxS >= 0 && idxE >= idxS)
                    {
                        // Both ends are inclusive: indices 1 to 3 give 3 elements.
                        int numElems = idxE - idxS + 1;
                        dispTimes = Times.ExtractElements(idxS, numElems);
                        dispValues = Values.ExtractElements(idxS, numElems);
                        return;
                    }

                }

            }

            // Fallback for an empty buffer or a window that misses it.
            dispTimes = new List<long>();
            dispValues = new List<object>();

        }

        /// <summary>
        /// Compose a new single channel frame ranging from FST to FET from the buffered lists
        /// </summary>
        /// <param name="FST"></param>
        /// <param name="FET"></param>
        /// <returns></returns>
        public SingleChannelFrame NewDisplayFrame2(long FST, long FET)
        {
            // Same lookup as NewDisplayFrame, but it builds a SingleChannelFrame and returns null
            // on timeout.
            if (rwLock.TryEnterReadLock(timeout))
            {
                List<Object> dispValues;
                List<Int64> dispTimes;

                try
                {
                    _GetValues(FST, FET, out dispTimes, out dispValues);
                    return new SingleChannelFrame(channel, dispTimes, dispValues, MinScale, MaxScale, ValidMinMax);
                }
                finally
                {
                    if (rwLock.IsReadLockHeld)
                        rwLock.ExitReadLock();
                }
            }
            else
                return null;
        }

        /// <summary>
        /// interface for class DisplayBuffer, this one leaves two points as start and end points
        /// </summary>
        /// <param name="begion"></param>
        /// <param name="end"></param>
        public void TrimDisplayBuffer(long begion, long end)
        {
            // The public trim always keeps bracketing samples outside the window.
            TrimDisplayBufferExClusive(begion, end);
        }

        /// <summary>
        /// This methods removes the display frames occurring outside the defined begin/end times
        /// while leaves two points as end points
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        private void TrimDisplayBufferExClusive(long begin, long end)
        {

            // If the lock times out, nothing is trimmed and the caller is not told.
            if (rwLock.TryEnterWriteLock(timeout))
            {
                try
                {
                    if (Times.Count > 0)
                    {
                        // Keeps two samples at or before begin: the last one at or before it, and
                        // the one before that. For Times 10,20,30,40,50 and begin 35, FindIdxSE
                        // gives 2, so ix is 1 and only 10 is removed. A begin before BST gives -2
                        // and removes nothing; a begin after BET gives Count - 1 and leaves only
                        // the last sample.
                        int ix = this.FindIdxSE(begin);
                        ix--;
                        if (ix > 0)
                        {
                            Times.RemoveRange(0, ix);
                            Values.RemoveRange(0, ix);
                        }
                
                        // Keeps everything up to and including the first sample at or after end.
                        // For 20,30,40,50 and end 40, FindIdxGE gives 2, so ix becomes 3 and only
                        // 50 is removed. An end outside the bounds yields -1, and the tail stays.
                        ix = this.FindIdxGE(end);
                        if (ix >= 0)
                        {
                            // ix turns from an index into the number of samples kept.
                            ix++;
                            if (ix < Times.Count)
                            {
                                Times.RemoveRange(ix, Times.Count - ix);
                                Values.RemoveRange(ix, Values.Count - ix);
                            }
                        }


                        // The front cut removes at most Count - 1 samples and the tail cut keeps
                        // at least one, so the list is non-empty here.
                        BET = Times[Times.Count - 1];
                        BST = Times[0];
                    }
                }
                finally
                {
                    if (rwLock.IsWriteLockHeld)
                        rwLock.ExitWriteLock();
                }
            }
        }


        /// <summary>
        /// This methods removes the display frames occurring outside the defined begin/end times
        /// this method removes the end points as well
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        private void TrimDisplayBufferInClusive(long begin, long end)
        {

            // When AddDisplayFrame calls this while holding the write lock, the recursive lock
            // policy lets this call succeed at once.
            if (rwLock.TryEnterWriteLock(timeout))
            {
                try
                {
                    if (Times.Count > 0)
                    {
                        // FindIdxG(begin) - 1 is the last sample at or before begin, and that
                        // sample stays. For 10,20,30,40 and begin 25, FindIdxG gives 2, so idx is
                        // 1 and only 10 goes. A begin before BST gives -2, and nothing is removed.
                        int idx = this.FindIdxG(begin) - 1;
                        if (idx > 0)
                        {
                            Times.RemoveRange(0, idx);
                            Values.RemoveRange(0, idx);
                        }
                        // FindIdxS(end) + 1 is the first index whose time is at or after end, and
                        // from there on everything goes. For 10,20,30,40 and end 30, idx is 2,
                        // which keeps 10,20. A result of -1 from FindIdxS gives idx 0, so nothing
                        // is cut.
                        idx = this.FindIdxS(end) + 1;
                        
                        if (idx < Times.Count && idx > 0)
                        {
                            Times.RemoveRange(idx, Times.Count - idx);
                            Values.RemoveRange(idx, Values.Count - idx);
                        }

                        // An empty buffer goes back to the zero markers that AddDisplayFrame's BST
                        // == 0 test reads as empty.
                        if (Times.Count == 0)
                        {
                            BET = 0;
                            BST = 0;
                        }
                        else
                        {
                            BET = Times[Times.Count - 1];
                            BST = Times[0];
                        }


                    }
                }
                finally
                {
                    if (rwLock.IsWriteLockHeld)
                        rwLock.ExitWriteLock();
                }
            }
        }


        /// <summary>
        /// This methods removes all display frames in the container
        /// </summary>
        public void ClearDisplayBuffer()
        {
            // If the lock times out, the buffer is left unchanged.
            if (rwLock.TryEnterWriteLock(timeout))
            {
                try
                {
                    Times.Clear();
                    Values.Clear();
                    BET = 0;
                    BST = 0;

                }
                finally
                {
                    if (rwLock.IsWriteLockHeld)
                        rwLock.ExitWriteLock();
                }
            }
        }
        /// <summary>
        ///  Looking up the value of the last element whose time stamp is less than or equal to pickPosition;
        ///  the first or last value is returned when pickPosition lies outside the buffer.
        /// </summary>
        /// <param name="pickPosition">timestamp</param>
        /// <param name="isLive"></param>
        /// <returns></returns>
        public Object PickData(long pickPosition, Boolean isLive = false)
        {
            // With isLive the read lock is skipped; the IsReadLockHeld test in finally then stops
            // an exit from a lock that was never entered.
            if (isLive || rwLock.TryEnterReadLock(timeout))
            {
                try
                {
                    if (Times.Count > 0)
                    {
                        // Positions before the buffer map to the first value and positions after
                        // it to the last. For Times 10,20,30 and a pick at 25, index 1 gives the
                        // value at 20.
                        int idx = FindIdxSE(pickPosition);

                        if (idx < 0)
                            return Values[0];

                        if (idx >= Values.Count)
                            return Values[Values.Count - 1];
                        {
                            return Values[idx];
                        }
                    }
                }
                finally
                {
                    if (rwLock.IsReadLockHeld)
                        rwLock.ExitReadLock();
                }
            }
            // Returned for an empty buffer or a timed-out lock.
            return null;

        }

        /// <summary>
        ///  Returns the time stamp of the element idx positions after the last element whose time stamp
        ///  is less than or equal to off; the last time stamp is returned when the position lies beyond the buffer.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="off">timestamp</param>
        /// <returns></returns>
        public long PickTime(int idx, long off)
        {
            if (rwLock.TryEnterReadLock(timeout))
            {
                try
                {
                    if (Times.Count > 0)
                    {
                        // poff is -1 when off is before the buffer start; it is taken as 0, so idx
                        // 0 then points to the first sample.
                        int poff = FindIdxSE(off);
                        if (poff < 0)
                            poff = 0;
                        // idx counts samples forward from that start. For Times 10,20,30,40, off
                        // 25 and idx 2, poff is 1 and the result is Times[3], which is 40.
                        idx += poff;

                        
                        // An off after BET makes poff equal Count, so this also returns the last
                        // time.
                        if (idx >= Times.Count)
                            return Times[Times.Count-1];
                        {
                            return Times[idx];
                        }
                    }
                }
                finally
                {
                    if (rwLock.IsReadLockHeld)
                        rwLock.ExitReadLock();
                }
            }
            // Returned for an empty buffer or a timed-out lock; it equals the empty-buffer marker.
            return 0;

        }

        /// <summary>
        /// This method finds the largest element whole value is less than or equal to tVal
        /// </summary>
        /// <param name="tVal"></param>
        /// <returns></returns>
        private int FindIdxSE(long tVal)
        {

            // -1 before the buffer and Count after it; callers map these to the first or last
            // sample.
            if (tVal < BST)
                return -1;

            if (tVal > BET)
            {
                return Times.Count;
            }
            int minSearchSize = 4; //magic number, should be at least 4 for the code to work, cannot be smaller than 2


            if (Times.Count <= minSearchSize)
            {
                if (Times.Count == 0)
                    return -1;

                for (int ii = Times.Count - 1; ii >= 0; ii--)
                {
                    if (Times[ii] <= tVal)
                    {
                        return ii;
                    }
                }
                return -1;
            }
            else
            {
                // If Times[Count - 4] <= tVal, the answer is among the last four, and the scan
                // always returns. Otherwise every index from Count - 4 upwards is greater than
                // tVal, which pulls tUpIndex below Count before the final Times[tUpIndex] read.
                if (Times[Times.Count - minSearchSize] <= tVal)
                {
                    for (int ii = Times.Count - 1; ii >= Times.Count - minSearchSize; ii--)
                    {
                        if (Times[ii] <= tVal)
                        {
                            return ii;
                        }
                    }
                }
                // If Times[4] > tVal, the answer lies in the first four.
                if (Times[minSearchSize] > tVal)
                {
                    for (int ii = minSearchSize - 1; ii >= 0; ii--)
                    {
                        if (Times[ii] <= tVal)
                        {
                            return ii;
                        }
                    }
                }

            }

            // Bisection keeps Times[tLowIndex] <= tVal and moves tUpIndex onto larger samples
            // until the two are adjacent. For ten times 10..100 and tVal 55, the probes at 5, 3
            // and 4 end with tLowIndex 4 (50) and tUpIndex 5 (60).
            int idxh = Times.Count / 2;
            int range = Times.Count;
            int tUpIndex = Times.Count;
            int tLowIndex = 0;


            while (range > 1)
            {
                if (Times[idxh] <= tVal)
                {
                    tLowIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tLowIndex + range / 2;
                }
                else
                {
                    tUpIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tUpIndex - range / 2;
                }

            }

            // tUpIndex is checked first because it is the higher candidate.
            if (Times[tUpIndex] <= tVal)
                return tUpIndex;
            return tLowIndex;

        }

        /// <summary>
        /// This method finds the largest element whole value is less than tVal
        /// </summary>
        /// <param name="tVal"></param>
        /// <returns></returns>
        private int FindIdxS(long tVal)
        {

            // Unlike FindIdxSE, a value after BET also gives -1.
            if (tVal < BST)
                return -1;

            if (tVal > BET)
            {
                return -1;
            }
            int minSearchSize = 4; //magic number, should be at least 4 for the code to work, cannot be smaller than 2


            if (Times.Count <= minSearchSize)
            {
                if (Times.Count == 0)
                    return -1;

                for (int ii = Times.Count - 1; ii >= 0; ii--)
                {
                    if (Times[ii] < tVal)
                    {
                        return ii;
                    }
                }
                return -1;
            }
            else
            {
                // Same tail and head windows as FindIdxSE, with strict comparisons.
                if (Times[Times.Count - minSearchSize] < tVal)
                {
                    for (int ii = Times.Count - 1; ii >= Times.Count - minSearchSize; ii--)
                    {
                        if (Times[ii] < tVal)
                        {
                            return ii;
                        }
                    }
                }
                if (Times[minSearchSize] >= tVal)
                {
                    for (int ii = minSearchSize - 1; ii >= 0; ii--)
                    {
                        if (Times[ii] < tVal)
                        {
                            return ii;
                        }
                    }
                }

            }

            // Same bisection as FindIdxSE, with tLowIndex kept on samples strictly below tVal.
            int idxh = Times.Count / 2;
            int range = Times.Count;
            int tUpIndex = Times.Count;
            int tLowIndex = 0;


            while (range > 1)
            {
                if (Times[idxh] < tVal)
                {
                    tLowIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tLowIndex + range / 2;
                }
                else
                {
                    tUpIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tUpIndex - range / 2;
                }

            }

            if (Times[tUpIndex] < tVal)
                return tUpIndex;

            return tLowIndex;


        }

        /// <summary>
        /// This method finds the smallest element whole value is larger than or equal to tVal
        /// </summary>
        /// <param name="tVal"></param>
        /// <returns></returns>
        private int FindIdxGE(long tVal)
        {

            // Values outside [BST, BET] give -1 on either side.
            if (tVal < BST)
                return -1;

            if (tVal > BET)
            {
                return -1;
            }
            int minSearchSize = 4;

            if (Times.Count <= minSearchSize)
            {
                if (Times.Count == 0)
                    return -1;

                for (int ii = 0; ii < Times.Count; ii++)
                {
                    if (Times[ii] >= tVal)
                    {
                        return ii;
                    }
                }
                return -1;
            }
            else
            {
                // Since tVal <= BET, Times[Count - 4] < tVal puts the answer among the last four,
                // so the scan runs forwards.
                if (Times[Times.Count - minSearchSize] < tVal)
                {
                    for (int ii = Times.Count - minSearchSize; ii < Times.Count; ii++)
                    {
                        if (Times[ii] >= tVal)
                        {
                            return ii;
                        }
                    }
                }
                // If Times[4] >= tVal, the answer is at index 4 or below; only indices 0 to 3 are
                // scanned, and index 4 is left to the bisection.
                if (Times[minSearchSize] >= tVal)
                {
                    for (int ii = 0; ii < minSearchSize; ii++)
                    {
                        if (Times[ii] >= tVal)
                        {
                            return ii;
                        }
                    }
                }

            }

            // Bisection moves tUpIndex onto samples at or above tVal and tLowIndex onto samples
            // below it.
            int idxh = Times.Count / 2;
            int range = Times.Count;
            int tUpIndex = Times.Count;
            int tLowIndex = 0;


            while (range > 1)
            {
                if (Times[idxh] >= tVal)
                {
                    tUpIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tUpIndex - range / 2;
                }
                else
                {
                    tLowIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tLowIndex + range / 2;
                }

            }
            // tUpIndex is the first sample at or above tVal unless tLowIndex already exceeds it.
            if (Times[tLowIndex] > tVal)
                return tLowIndex;
            else
                return tUpIndex;//must be >=

        }

        /// <summary>
        /// This method finds the smallest element whole value is larger than tVal
        /// </summary>
        /// <param name="tVal"></param>
        /// <returns></returns>
        private int FindIdxG(long tVal)
        {

            // Values outside [BST, BET] give -1.
            if (tVal < BST)
                return -1;

            if (tVal > BET)
            {
                return -1;
            }
            int minSearchSize = 4;

            if (Times.Count <= minSearchSize)
            {
                if (Times.Count == 0)
                    return -1;

                for (int ii = 0; ii < Times.Count; ii++)
                {
                    if (Times[ii] > tVal)
                    {
                        return ii;
                    }
                }
                return -1;
            }
            else
            {
                // Tail window: Times[Count - 4] <= tVal puts the first larger sample among the
                // last four.
                if (Times[Times.Count - minSearchSize] <= tVal)
                {
                    for (int ii = Times.Count - minSearchSize; ii < Times.Count; ii++)
                    {
                        if (Times[ii] > tVal)
                        {
                            return ii;
                        }
                    }
                }
                // Head window: Times[4] > tVal puts the answer at index 4 or below.
                if (Times[minSearchSize] > tVal)
                {
                    for (int ii = 0; ii < minSearchSize; ii++)
                    {
                        if (Times[ii] > tVal)
                        {
                            return ii;
                        }
                    }
                }

            }

            // Same bisection as FindIdxGE, splitting on strictly greater.
            int idxh = Times.Count / 2;
            int range = Times.Count;
            int tUpIndex = Times.Count;
            int tLowIndex = 0;


            while (range > 1)
            {
                if (Times[idxh] > tVal)
                {
                    tUpIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tUpIndex - range / 2;
                }
                else
                {
                    tLowIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tLowIndex + range / 2;
                }

            }
            if (Times[tLowIndex] > tVal)
                return tLowIndex;
            else
                return tUpIndex;//must be >

        }


        /// <summary>
        /// This overload searches the array it is given, whose parameter hides the Times field, and
        /// returns an insertion position from 0 to Length: the number of elements below tVal. It
        /// never returns -1. For 20,30,40,50,60 and tVal 50 it returns 3.
        /// </summary>
        private int FindIdxGE(long tVal, long[] Times, int minSearchSize = 4)
        {
            if (Times.Length == 0)
                return 0;
            if (Times.Length <= minSearchSize)
            {
                // Scans backwards for the last element below tVal; the one after it is the first
                // at or above tVal.
                for (int ii = Times.Length - 1; ii >= 0; ii--)
                {
                    if (Times[ii] < tVal)
                    {
                        return ii + 1;
                    }
                }
                return 0;
            }
            else
            {
                // If the last four start below tVal, the answer is among them, or Length when all
                // of them are below.
                if (Times[Times.Length - minSearchSize] < tVal)
                {
                    for (int ii = Times.Length - minSearchSize; ii < Times.Length; ii++)
                    {
                        if (Times[ii] >= tVal)
                        {
                            return ii;
                        }
                    }
                    return Times.Length;
                }
                // If the answer lies in the first five, it is among the first four, or
                // minSearchSize when all four are below tVal.
                if (Times[minSearchSize] >= tVal)
                {
                    for (int ii = 0; ii < minSearchSize; ii++)
                    {
                        if (Times[ii] >= tVal)
                        {
                            return ii;
                        }
                    }
                    return minSearchSize;
                }

            }


            // Bisection over the whole array, with tUpIndex moving onto elements at or above tVal.
            int idxh = Times.Length / 2;
            int range = Times.Length;

            int tUpIndex = Times.Length;
            int tLowIndex = 0;


            while (range > 1)
            {
                if (Times[idxh] >= tVal)
                {
                    tUpIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tUpIndex - range / 2;
                }
                else
                {
                    tLowIndex = idxh;
                    range = tUpIndex - tLowIndex;
                    idxh = tLowIndex + range / 2;
                }

            }

            // tLowIndex wins only when it already meets tVal; otherwise tUpIndex is the insertion
            // position.
            if (Times[tLowIndex] >= tVal)
                return tLowIndex;
            else
                return tUpIndex;//must be >


        }
    }


}
