/*
 * Holds a list of cursors and raises events when one is added, removed, or when the whole list is
 * cleared, so listeners can follow its contents. Add always raises CursorAdded, while Remove
 * raises CursorRemoved only if the item was found. Clear raises its event before emptying the list
 * and passes a snapshot array of the cursors. Dispose disposes any contained cursors that
 * implement IDisposable, then sets the list to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class CursorCollection : ICollection<Cursor>, IDisposable
    {
        /// <summary>
        /// Only code in the same assembly can create a collection, and it starts empty.
        /// </summary>
        internal CursorCollection()
        {
            cursors = new List<Cursor>();
        }

        private List<Cursor> cursors;

        public bool Disposed
        {
            get { return disposed; }
        }

        protected bool disposed;

        /// <summary>
        /// When disposing is false, as when called from the finalizer, the contained cursors are
        /// left alone. The disposed flag is set in every case, so a later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
                if (disposing)
                    if (cursors != null)
                    {
                        foreach (var item in cursors.OfType<IDisposable>())
                            item.Dispose();

                        cursors.Clear();
                        cursors = null;
                    }

            disposed = true;
        }

        ~CursorCollection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }




        public event EventHandler<CursorCollectoinEventArgs> CursorAdded;
        public event EventHandler<CursorCollectoinEventArgs> CursorRemoved;
        public event EventHandler<CursorCollectoinMultiEventArgs> CursorCollectionCleared;

        public Cursor this[int index]
        {
            get { return cursors[index]; }
        }

        public void Add(Cursor item)
        {
            cursors.Add(item);
            if (CursorAdded != null)
                CursorAdded(this, new CursorCollectoinEventArgs(item));
        }

        public void Clear()
        {
            if (CursorCollectionCleared != null)
                CursorCollectionCleared(this, new CursorCollectoinMultiEventArgs(cursors.ToArray()));
            cursors.Clear();
        }

        public bool Contains(Cursor item)
        {
            return cursors.Contains(item);
        }

        public void CopyTo(Cursor[] array, int arrayIndex)
        {
            cursors.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return cursors.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Cursor item)
        {
            var returnValue = cursors.Remove(item);
            // If the item is not in the list, Remove returns false and raises no event.
            if (returnValue && CursorRemoved != null)
                CursorRemoved(this, new CursorCollectoinEventArgs(item));
            return returnValue;
        }

        public IEnumerator<Cursor> GetEnumerator()
        {
            return cursors.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return cursors.GetEnumerator();
        }
    }
}
