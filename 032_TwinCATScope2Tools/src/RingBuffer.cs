namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Holds at most capacity elements but addresses them by an index that grows with every Add and
    /// never resets.
    /// </summary>
    public class RingBuffer<T> : IRingbuffer
    {
        private T[] buffer;
        private long bufferZeroIndex;
        private long bufferCount;
        private long endlesCount;
        private long capacity;
        private bool full;

        /// <summary>
        /// Create a buffer  
        /// </summary>
        /// <param name="capacity"></param>
        public RingBuffer(long capacity)
        {
            this.capacity = capacity;
            this.buffer = new T[capacity];
            this.endlesCount = 0;
            this.full = false;
        }

        /// <summary>
        /// Maximum count of elements.
        /// </summary>
        public long Capacity { get { return capacity; } }
        /// <summary>
        /// Endless index value of the first element.
        /// </summary>
        public long StartIndex
        {
            // endlesCount counts every Add ever made, so with 10 adds and 4 held elements
            // StartIndex is 6.
            get { return endlesCount - bufferCount; }
            set
            {
                lock (this)
                {
                // Only moves forward within the held range; a value at or before StartIndex or
                // past EndIndex is ignored.
                if ((value <= this.StartIndex) |
                    (value > this.EndIndex))
                    return;
                long cnt = value - StartIndex;
                // Dropping cnt elements moves the physical start forward, e.g. capacity 4, zero
                // index 3, cnt 2 gives (3+2)%4 = 1.
                bufferZeroIndex = (bufferZeroIndex + cnt) % capacity;
                bufferCount -= cnt;
                full = false;
                }
            }
        }
        /// <summary>
        /// Endless index value of the last element.
        /// </summary>
        public long EndIndex { get { return endlesCount - 1; } }
        /// <summary>
        /// Count of elements.
        /// </summary>
        public long Count { get { return bufferCount; } }
        /// <summary>
        /// Is the buffer full?
        /// </summary>
        public bool Full { get { return full; } }

        /// <summary>
        /// Access via index.
        /// </summary>
        /// <param name="index">Endless index, >= StartIndex, &lt;= EndIndex; </param>
        /// <returns>If index outside borders, deliver default(T)</returns>
        public T this[long index]
        {
            get
            {
                lock (this)
                {
                    if ((index < this.StartIndex) ||
                        (index > this.EndIndex))
                    { return default(T); }
                    // The offset from StartIndex is added to the physical start and wrapped, e.g.
                    // capacity 4, zero index 2, offset 3 gives slot 1.
                    return buffer[((index - StartIndex) + bufferZeroIndex) % capacity];
                }
            }
            set
            {
                lock (this) {
                    // No range check here, so an index outside StartIndex..EndIndex lands on a
                    // slot the modulo picks.
                    buffer[(index - StartIndex + bufferZeroIndex) % capacity] = value; 
                }
            }
        }
        /// <summary>
        /// Access to the last value via the endless index.
        /// </summary>
        public T Last { get { return this[EndIndex]; } }
        /// <summary>
        /// Access to the first value.
        /// </summary>
        public T First
        {
            get
            {
                lock (this)
                {
                    // Returns the slot at the physical start even when Count is zero.
                    return buffer[bufferZeroIndex];
                }
            }
        }
        /// <summary>
        /// Add the value to the buffer. If the buffer is full, the oldest value is overwritten.
        /// </summary>
        /// <param name="value"></param>
        public void Add(T value)
        {
            lock (this)
            {
                if (!full)
                {
                    // The next free slot sits Count places after the physical start, wrapped
                    // around capacity.
                    long realBufIndex = (bufferCount + bufferZeroIndex) % capacity;
                    buffer[realBufIndex] = value;
                    bufferCount++;
                    if (bufferCount == capacity)
                    { full = true; };
                    endlesCount++;
                }
                else
                {
                    // When full the oldest slot is overwritten and the start advances, so Count
                    // stays at capacity while StartIndex grows by one.
                    buffer[bufferZeroIndex] = value;
                    bufferZeroIndex++;
                    bufferZeroIndex %= capacity;
                    endlesCount++;
                }
            }
        }
    }
}
