using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;


namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Pool of unused elements kept for reuse; members still pooled are disposed with the pool.
    /// </summary>
    public class ChartElementBuffer<T> : IDisposable where T:IDisposable
    {
        /// <summary>
        /// Elements which are currently unused.
        /// </summary>
        protected List<T> memberBuffer = new List<T>();
        /// <summary>
        /// True for any non-null member, also when it is already pooled; a member is never stored
        /// twice. False for null.
        /// </summary>
        internal bool AddMemberIfMissing(T member)
        {
            if (member != null)
            {
                if (!this.memberBuffer.Contains(member))
                    this.memberBuffer.Add(member);
                return true;
            }
            return false;
        }
        internal T GetMember()
        {
            // Takes the most recently added member, last in first out; returns default when the
            // pool is empty.
            T member = this.memberBuffer.LastOrDefault();
            if (member != null)
                this.memberBuffer.Remove(member);
            return member;
        }

        /// <summary>
        /// How many sample count update cycle should exist before the buffer is cleared.
        /// </summary>
        internal const int MaxIteration = 100;
        
        /// <summary>
        /// How many elements are allowed to be hold unused in the buffer.
        /// </summary>
        int unusedBufferStartMember = 10;


        int cursorIterationCounter = 0;
        /// <summary>
        /// Clear buffered element not used for some time.
        /// </summary>
        internal void ClearUpdate()
        {
            // Called once per update cycle. After 100 consecutive calls with more than the
            // threshold pooled, the tail is trimmed. Example: 30 pooled, threshold 10: members 20
            // to 29 are removed and 20 stay. At least 10 are kept, and since the threshold is at
            // least 10 the range stays inside the list.
            if (MaxIteration == cursorIterationCounter)
            {
                if (this.memberBuffer.Count >= this.unusedBufferStartMember)
                {
                    int validCount = this.memberBuffer.Count - this.unusedBufferStartMember;
                    int removeCount = this.unusedBufferStartMember;
                    if (validCount < 10)
                    {
                        validCount = 10;
                        removeCount = this.memberBuffer.Count - 10;
                    }
                    this.memberBuffer.RemoveRange(validCount, removeCount);
                    cursorIterationCounter = 0;
                    // The new threshold is a quarter of what remains, raised to at least 10 below:
                    // 20 remaining give 5, then 10.
                    this.unusedBufferStartMember = this.memberBuffer.Count / 4;
                }
            }
            else if (this.memberBuffer.Count > this.unusedBufferStartMember)
                cursorIterationCounter++;
            else
            {
                cursorIterationCounter = 0;
                // Halves the threshold while the pool stays small, e.g. 40, 20, then 10, the floor
                // set below.
                this.unusedBufferStartMember = (int)(unusedBufferStartMember * 0.5);
            }

            if (this.unusedBufferStartMember < 10)
                this.unusedBufferStartMember = 10;
        }

        #region IDisposable

        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }
        protected bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed resources.
                if (disposing)
                {
                    // After disposal memberBuffer is null, so the pool must not be used again.
                    foreach (T member in this.memberBuffer)
                    {
                        member.Dispose();
                    }
                    this.memberBuffer.Clear();
                    this.memberBuffer = null;
                }
            }
            // Note disposing has been done.
            disposed = true;
        }
        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        ~ChartElementBuffer()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
