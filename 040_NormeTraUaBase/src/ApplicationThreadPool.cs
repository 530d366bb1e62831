using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A simple thread pool.
	/// </summary>
	public class ApplicationThreadPool : IDisposable
	{	
		struct ThreadData
		{
			public object Request;
			public ThreadPoolEventHandler Callback;
		}

		/// <summary>
		/// Initializes the object with some simple parameters.
		/// </summary>
		/// <param name="threadCount">The number of threads used to proces requests.</param>
		/// <param name="bufferSize">The maximum number of requests allowed to be queued at any time.</param>
		public ApplicationThreadPool(int threadCount, int bufferSize)
		{
			// RingBuffer raises any size below 100 to 100, so MaxRequestCount can report less than
			// the real capacity.
			m_buffer       = new RingBuffer<ThreadData>(bufferSize);
			m_threads      = new List<System.Threading.Thread>(); 
			m_threadCount  = threadCount;
			m_bufferSize   = bufferSize;
			m_totalThreadCount = 0;
			m_activeThreadCount = 0;
			m_event        = new System.Threading.ManualResetEvent(false);
			m_stopped      = false;

			// Workers are created once here, and the count never grows; background threads do not
			// keep the process alive.
			for (int ii = 0; ii < threadCount; ii++)
			{
				m_totalThreadCount++;
				System.Threading.Thread thread = new System.Threading.Thread(OnProcessRequestQueue);
				m_threads.Add(thread);
				// PoolName is still null at this point, so the names start with " Thread #".
				thread.Name = PoolName + " Thread #" + m_counter++;
				thread.IsBackground = true;
				thread.Start(null);
			}
		}
		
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
		        lock (m_lock)
		        {
		            // Queue reads this flag without taking the lock, so a call that races with
		            // Dispose can still reach the disposed buffer.
		            m_stopped = true;

		            if (m_event != null)
		            {
		                m_event.Set();
		                m_event.Dispose();
		                m_event = null;
		            }
		            
		            if (m_buffer != null)
			        {
				        // Disposing the buffer sets its events, which wakes workers blocked in
				        // Pop; Interrupt then wakes any that are still waiting.
				        m_buffer.Dispose();
				        m_buffer = null;
			        }

			        foreach (System.Threading.Thread thread in m_threads)
			        {
				        thread.Interrupt();
			        }
		        }
		    }
		}			
		#endregion
		
		#region Public Properties

        /// <summary>
        /// Gets or sets the pool name.
        /// </summary>
	    public string PoolName { get; set; }

		/// <summary>
		/// The current number of requests in the queue.
		/// </summary>
		public int QueueLength
		{
			get 
			{
				if (m_buffer == null)
				{
					return 0;
				}

				// The write index minus the read index; both drop by the capacity together, and their
				// difference never exceeds the capacity.
				return m_buffer.Size;
			}
		}

		/// <summary>
		/// The total number of threads.
		/// </summary>
		public int TotalThreadCount
		{
			get { return m_totalThreadCount; }
		}

		/// <summary>
		/// The number of threads currently being used.
		/// </summary>
		public int ActiveThreadCount
		{
			get { return m_activeThreadCount; }
		}

		/// <summary>
		/// The minimum number of threads.
		/// </summary>
		public int MinThreadCount
		{
			get { return m_threadCount; }
		}
		
		/// <summary>
		/// The maximum number of requests.
		/// </summary>
		public int MaxRequestCount
		{
			get { return m_bufferSize; }
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Queues a request for processing on the thread pool.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="callback">The callback.</param>
		public virtual void Queue(object request, ThreadPoolEventHandler callback)
		{			
			// After stopping, the callback runs synchronously on the caller's thread with
			// BadResourceUnavailable instead of being queued.
			if (m_stopped)
			{
				callback(request, StatusCodes.BadResourceUnavailable);
				return;
			}

			ThreadData thread = new ThreadData();
			thread.Request = request;
			thread.Callback = callback;
		
			// Blocks while the buffer is full, so producers are throttled to the buffer's
			// capacity.
			m_buffer.Push(ref thread);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Called when a thread wakes up to process a request.
		/// </summary>
		private void OnProcessRequestQueue(object state)
		{
			int current = 0;

			try
			{
				while (!m_stopped)
				{
					// waits forever until the stop event is signalled.					
					ThreadData thread = new ThreadData();

					// pull a thread of the queue.
					m_buffer.Pop(ref thread);

					// A default ThreadData with no callback is skipped, for example when Pop
					// returns false after a stop.
					if (thread.Callback != null)
					{
						// Counted with Interlocked because several workers update the counter at
						// once without a lock.
						System.Threading.Interlocked.Increment(ref m_activeThreadCount);

						try
						{
							thread.Callback(thread.Request, StatusCodes.Good);
						}
						catch (Exception e)
						{		
							// A callback exception is traced and swallowed so that one bad request
							// does not end the worker.
							TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error processing request.");
						}
								
						System.Threading.Interlocked.Decrement(ref m_activeThreadCount);
					}
				}
			}
			catch (Exception e)
			{		
				// An abort or interrupt from Dispose ends the loop here; only other exceptions are
				// traced as errors.
				if (!(e is System.Threading.ThreadAbortException))
				{
					TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error in ThreadPool.");
				}

				// keep track of the number of running threads.
				lock (m_lock)
				{
					// the active thread is still running for aborts.
					if (current > 0)
					{
						// current is never changed from 0 in the code shown, so this branch never
						// runs.
						m_activeThreadCount--;
					}
					
					// TotalThreadCount is reduced only for threads that leave through an
					// exception, not for those that leave the loop normally.
					m_totalThreadCount--;
				}
			}
		}
		#endregion

		#region Private Members

		private object m_lock = new object();
		private int m_totalThreadCount;
		private int m_activeThreadCount;
		private int m_threadCount;
		private int m_bufferSize;
		private System.Threading.ManualResetEvent m_event;
		private bool m_stopped;
		private int m_counter;
		private RingBuffer<ThreadData> m_buffer;
		private List<System.Threading.Thread> m_threads;		
		#endregion
	}
}
