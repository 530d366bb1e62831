using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// This class enables the FIFO procedure but also provides Indexed access
    /// </summary>
    /// <typeparam name="T">generic type</typeparam>
    public class IndexedQueue<T>
    {
        private T[] _Values;
        private int _StartIdx;
        private int _Capacity;

        /// <summary>
        /// number of values in indexedQueue
        /// </summary>
        public int Count
        {
            get;
            private set;
        }

        /// <summary>
        /// creates a new IndexedQueue
        /// </summary>
        /// <param name="capacity">maximal number of SignalValues which can be enqueued</param>
        public IndexedQueue(int capacity)
        {
            // A capacity of zero or less is raised to 1, so modulo by _Capacity never divides by
            // zero.
            if (capacity < 1)
            {
                capacity = 1;
            }
            _Capacity = capacity;
            _Values = new T[capacity];
        }

        /// <summary>
        /// adds a new SignalValue at the end
        /// </summary>
        /// <param name="item">the value</param>
        public int Enqueue(T item)
        {

            if (Count >= _Capacity)
            {
                // Enqueue never overwrites; a full queue throws instead.
                throw new ArgumentOutOfRangeException("Count", "Queue is full! Dequeue items to free space!");
            }
            _Values[(_StartIdx + Count) % _Capacity] = item;
            Count++;
            // Returns the position counted from the current head, which shifts after a Dequeue.
            return (Count - 1);
        }

        /// <summary>
        /// Gets the first queued item.
        /// </summary>
        public T First
        {
            get
            {
                if (Count == 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return _Values[_StartIdx];
            }
        }

        /// <summary>
        /// Gets the last queued item.
        /// </summary>
        public T Last
        {
            get
            {
                if (Count <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                // Example: capacity 4, start 3, count 2 gives index (3 + 2 - 1) % 4 = 0.
                return _Values[(_StartIdx + Count - 1) % _Capacity];
            }
        }

        /// <summary>
        /// Dequeues the first item.
        /// </summary>
        /// <returns></returns>
        public T Dequeue()
        {
            if (Count <= 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            T rval = _Values[_StartIdx];
            Count--;
            // Only the head moves; the removed slot keeps its reference until overwritten.
            _StartIdx++;
            _StartIdx %= _Capacity;
            return rval;
        }

        /// <summary>
        /// Removes the item from the queue
        /// </summary>
        /// <param name="value">the item to be removed</param>
        /// <returns>True if item was removed, false if not found</returns>
        public bool Remove(T value)
        {
            if (Count <= 0)
            {
                return false;
            }

            int counter = 0;
            // Removes every equal item, not just the first, and rebuilds the buffer starting at
            // index 0.
            T[] newval = new T[_Capacity];
            for (int i = 0; i < Count; i++)
            {
                int arrayindex = (_StartIdx + i) % _Capacity;
                // Equals is called on the stored item, so a null entry of a reference type throws
                // here.
                if (!_Values[arrayindex].Equals(value))
                {
                    newval[counter] = _Values[arrayindex];
                    counter++;
                }
            }

            // The buffer is replaced only when at least one item was removed.
            if (counter == Count)
                return false;

            Count = counter;
            _StartIdx = 0;
            _Values = newval;
            return true;

        }

        /// <summary>
        /// Clears all items.
        /// </summary>
        public void Clear()
        {
            _StartIdx = 0;
            Count = 0;
            _Values = new T[_Capacity];
        }

        /// <summary>
        /// syncronizes the queue
        /// </summary>
        public object SyncRoot
        {
            // This lock object is not used inside the class; callers must lock it around all
            // access themselves.
            get;
        } = new object();

        /// <summary>
        /// Allows to iterate over all stored values in index order.
        /// </summary>
        /// <returns>Enumerable for accessing all stored values</returns>
        public IEnumerable<T> GetValues()
        {
            // Yields live, so enqueue or dequeue during the loop changes what is returned.
            for (int i = 0; i < Count; i++)
            {
                yield return _Values[(_StartIdx + i) % _Capacity];
            }
        }
    }
}
