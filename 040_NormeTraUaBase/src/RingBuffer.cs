using System;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A ring buffer which allows multiple reads and writes in a thread safe manner.
    /// </summary>
    internal class RingBuffer<T> : IDisposable where T : struct
    {
        #region Private Fields
        /// <summary>
        /// Counts the threads that want the lock; the first one in takes it without waiting, and
        /// every later one blocks on the semaphore.
        /// </summary>
        private long m_counter;
        private Semaphore m_semaphore;
        private ManualResetEvent m_nonEmptyEvent;
        private ManualResetEvent m_nonFullEvent;
        private bool m_stopped;
        private int m_writeIndex;
        private int m_readIndex;
        private int m_bufferSize;
        private T[] m_buffer;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object with a maximum size.
        /// </summary>
        /// <param name="bufferSize">Size of the buffer.</param>
        public RingBuffer(int bufferSize)
        {
            m_counter = 0;
            m_stopped = false;
            m_writeIndex = 0;
            m_readIndex = 0;
            // The semaphore starts at 0 with a maximum of 1, so Unlock hands the lock to exactly
            // one waiting thread.
            m_semaphore = new Semaphore(0, 1);
            m_nonEmptyEvent = new ManualResetEvent(false);
            // The buffer starts empty, so it starts not-full and not-non-empty.
            m_nonFullEvent = new ManualResetEvent(true);
            // Minimum capacity is 100; e.g. a request for 10 gives 100 slots.
            m_bufferSize = Math.Max(bufferSize, 100);
            m_buffer = new T[m_bufferSize];
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The stop flag is set before the events are set, so woken threads see it and
                // return false.
                m_stopped = true;
               
                if (m_semaphore != null)
                {
                    m_semaphore.Dispose();
                }

                if (m_nonEmptyEvent != null)
                {
                    m_nonEmptyEvent.Set();
                    m_nonEmptyEvent.Dispose();
                }

                if (m_nonFullEvent != null)
                {
                    m_nonFullEvent.Set();
                    m_nonFullEvent.Dispose();
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The numbers of items in the buffer.
        /// </summary>
        public int Size
        {
            // Pop keeps both indexes within two buffer lengths, so this difference and the modulo
            // indexing do not overflow.
            get { return m_writeIndex - m_readIndex; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Stops the buffer.
        /// </summary>
        public void Stop()
        {
            m_stopped = true;
            m_nonEmptyEvent.Set();
            m_nonFullEvent.Set();
        }

        /// <summary>
        /// Acquires a lock.
        /// </summary>
        public void Lock()
        {
            // A thread skips the wait once the buffer is stopped, so after Stop mutual exclusion
            // is no longer kept.
            if (Interlocked.Increment(ref m_counter) > 1)
            {
                if (!m_stopped)
                {
                    m_semaphore.WaitOne();
                }
            }
        }

        /// <summary>
        /// Releases a lock.
        /// </summary>
        public void Unlock()
        {
            if (Interlocked.Decrement(ref m_counter) > 0)
            {
                if (!m_stopped)
                {
                    m_semaphore.Release(1);
                }
            }
        }

        /// <summary>
        /// Reads the first item in the buffer.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool Pop(ref T value)
        {
            if (m_stopped)
            {
                return false;
            }
                
            // see http://broadcast.oreilly.com/2010/01/pattern-for-lockless-spscmpsc-ring.html 

            Lock();

            // wait for items to be added.
            while (m_writeIndex == m_readIndex)
            {            
                // The lock is released before waiting so that writers can get in to add data.
                Unlock();

                // wait for more data to be added.
                if (!m_nonEmptyEvent.WaitOne())
                {
                    return false;
                }

                if (m_stopped)
                {
                    return false;
                }

                Lock();

                // Another reader may have taken the item in the meantime; if the buffer is empty
                // again the loop waits once more.
                if (m_writeIndex > m_readIndex)
                {
                    break;
                }
            }

            value = m_buffer[m_readIndex % m_bufferSize];
            // The slot is cleared to its default so the buffer keeps no reference to data that has
            // already been consumed.
            m_buffer[m_readIndex % m_bufferSize] = new T();
            m_readIndex++;

            // Both indexes drop by one full buffer length together, so the slots and the count do not change.
            if (m_readIndex >= m_bufferSize)
            {
                m_readIndex -= m_bufferSize;
                m_writeIndex -= m_bufferSize;
            }
            
            // let the writing thread know there is free space.
            m_nonFullEvent.Set();

            // let any other readers know that the buffer is also empty.
            if (m_writeIndex == m_readIndex)
            {
                // The event is reset under the lock, so a later Push that sets it cannot be lost.
                m_nonEmptyEvent.Reset();
            }

            Unlock();
            return true;
        }

        /// <summary>
        /// Writes a value to the buffer.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool Push(ref T value)
        {
            // see http://broadcast.oreilly.com/2010/01/pattern-for-lockless-spscmpsc-ring.html 

            if (m_stopped)
            {
                return false;
            }
    
            Lock();

            // wait for free space in buffer.
            while (m_writeIndex - m_readIndex == m_bufferSize)
            {
                // Releasing the lock lets readers make room while this writer waits.
                Unlock();

                // wait for space to be freed up.
                m_nonFullEvent.WaitOne();
                
                if (m_stopped)
                {
                    return false;
                }

                Lock();

                // Another writer may have filled the freed slot first, in which case the loop
                // waits again.
                if (m_writeIndex - m_readIndex < m_bufferSize)
                {
                    break;
                }
            }

            m_buffer[m_writeIndex % m_bufferSize] = value;
            m_writeIndex++;

            // let the reading thread know there is new data.
            m_nonEmptyEvent.Set();

            // release any other writing threads if still full.
            if (m_writeIndex - m_readIndex == m_bufferSize)
            {
                // Reset only when full, so waiting writers stay blocked until a Pop sets the event
                // again.
                m_nonFullEvent.Reset();
            }

            Unlock();
            return true;
        }
        #endregion
    }
}
