/*
 * Keeps an ordered list of chart elements behind a reader-writer lock and raises events when
 * elements are added, inserted, removed or cleared. The public Add, Insert, Remove and Clear go
 * through the protected On methods, which change the list under the write lock and raise the event
 * only after the lock is released. Each lock attempt waits at most 200 ms. If that fails, the
 * change is skipped and no event fires. Clearing hands the removed elements to handlers and then
 * disposes them.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading;

	/// <summary>
	/// Carries the elements affected by a change. The single-item form fills both Item and
	/// ItemRange, while the array form used by Clear leaves Item null.
	/// </summary>
	public class ChartCollectionEventArgs : EventArgs
	{

		ChartElement item;
		ChartElement[] itemRange;
		public ChartElement Item
		{
			get
			{
				return item;
			}
		}
		public ChartElement[] ItemRange
		{
			get
			{
				return itemRange;
			}
		}

		internal ChartCollectionEventArgs(ChartElement item)
		{
			this.item = item;
			this.itemRange = new ChartElement[] { item };
		}
		internal ChartCollectionEventArgs(ChartElement[] itemRange)
		{
			this.itemRange = itemRange;
		}
	}

	public class ChartElementCollection<T> : ICollection<T> where T : ChartElement
	{
		private List<T> chartElemnents;

		/// <summary>
		/// Recursion is allowed, so a thread that already holds the lock can enter it again instead
		/// of getting an exception.
		/// </summary>
		ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		const int TimeOut = 200;

		internal ChartElementCollection()
		{
			chartElemnents = new List<T>();
		}

		public event EventHandler<ChartCollectionEventArgs> ElementAdded;

		public event EventHandler<ChartCollectionEventArgs> CollectionCleared;

		public event EventHandler<ChartCollectionEventArgs> ElementRemoved;


		/// <summary>
		/// Compares by reference and returns -1 both when the element is absent and when the read
		/// lock is not obtained in time.
		/// </summary>
		public int FindIndex(ChartElement find)
		{
			if (this.rwLock.TryEnterReadLock(TimeOut))
			{
				try
				{
					for (int i = 0; i < chartElemnents.Count; i++)
					{
						if (chartElemnents[i] == find)
						{
							return i;
						}
					}

				}
				finally
				{
					this.rwLock.ExitReadLock();
				}
			}
			return -1;



		}
		/// <summary>
		/// Returns null when nothing matches or the read lock times out.
		/// </summary>
		public ChartElement First(Predicate<ChartElement> match)
		{
			ChartElement element = null;
			if (this.rwLock.TryEnterReadLock(TimeOut))
			{
				try
				{
					element = (ChartElement)this.chartElemnents.Find(match);

				}
				finally
				{
					this.rwLock.ExitReadLock();
				}
			}
			return element;

		}

		protected virtual void OnElementAdded(T element)
		{
			bool locked = this.rwLock.TryEnterWriteLock(TimeOut);
			if (locked)
			{
				try
				{
					chartElemnents.Add(element);

				}

				finally
				{
					this.rwLock.ExitWriteLock();
				}
			}
			if (locked)
			{
				// Raised after the write lock is released, so handlers do not run while holding
				// it.
				if (ElementAdded != null) ElementAdded(this, new ChartCollectionEventArgs(element));


			}

		}
		protected virtual void OnElementInsert(int index, T element)
		{
			bool locked = this.rwLock.TryEnterWriteLock(TimeOut);
			if (locked)
			{
				try
				{
					chartElemnents.Insert(index, element);
				}
				finally
				{
					this.rwLock.ExitWriteLock();
				}
			}
			if (locked)
			{
				if (ElementAdded != null) ElementAdded(this, new ChartCollectionEventArgs(element));
			}

		}
		private void OnCollectionCleared()
		{

			// Snapshot taken before clearing, so handlers and the dispose loop still see the
			// removed elements.
			ChartElement[] chartElements = this.chartElemnents.ToArray();
			bool locked = this.rwLock.TryEnterWriteLock(TimeOut);
			if (locked)
			{
				try
				{
					chartElemnents.Clear();
				}
				finally
				{
					this.rwLock.ExitWriteLock();
				}
			}
			if (locked)
			{
				if (CollectionCleared != null) CollectionCleared(this, new ChartCollectionEventArgs(chartElements));
			}

			// Elements are disposed only when the lock was taken and the list was cleared.
			if (locked)
				foreach (ChartElement element in chartElements)
					element.Dispose();
		}

		protected virtual bool OnElementRemoved(T item)
		{
			bool locked = this.rwLock.TryEnterWriteLock(TimeOut);
			if (locked)
			{
				try
				{
					// An absent item returns false here; the finally block still releases the
					// lock, and no event is raised.
					if (!chartElemnents.Contains(item))
						return false;
					chartElemnents.Remove(item);
				}
				finally
				{
					this.rwLock.ExitWriteLock();
				}

			}
			if (locked)
			{
				if (ElementRemoved != null) ElementRemoved(this, new ChartCollectionEventArgs(item));
				return true;
			}
			return false;

		}





		public void Add(T item)
		{
			OnElementAdded(item);

		}


		public void Insert(int index, T item)
		{
			OnElementInsert(index, item);

		}

		public void Clear()
		{
			OnCollectionCleared();

		}

		public bool Contains(T item)
		{
			return chartElemnents.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			chartElemnents.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return chartElemnents.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(T item)
		{
			return OnElementRemoved(item);

		}


		/// <summary>
		/// An upgradeable read lock is held across the whole iteration and released when it ends or
		/// the enumerator is disposed. Only one thread can hold this mode at a time. If it cannot
		/// be taken in time, the sequence is empty.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			if (this.rwLock.TryEnterUpgradeableReadLock(TimeOut))
			{
				try
				{
					foreach (T element in chartElemnents)
						yield return element;
				}
				finally
				{
					this.rwLock.ExitUpgradeableReadLock();
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Returns null when the read lock times out; an out-of-range index still throws from the
		/// list.
		/// </summary>
		public T this[int index]
		{
			get
			{
				T element = null;
				if (this.rwLock.TryEnterReadLock(TimeOut))
				{
					try
					{
						element = this.chartElemnents[index];
					}
					finally
					{
						this.rwLock.ExitReadLock();
					}
				}
				return element;
			}
		}

	}
}
