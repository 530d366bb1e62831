using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Timers;


namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// A collection of Graph objects
    /// </summary>
    public class GraphCollection : ICollection<IGraph>, IDisposable
    {
        /// <summary>
        /// Holds the individual elements
        /// </summary>
        private List<IGraph> elements;

        /// <summary>
        /// Constructor
        /// </summary>
        public GraphCollection()
        {
            this.elements = new List<IGraph>();
        }

        #region events

        /// <summary>
        /// Things that subscribe will receive a message when a graph is added
        /// </summary>
        public event EventHandler<GraphCollectoinEventArgs> GraphAdded;
        /// <summary>
        /// Things that subscribe will receive a message when a graph is removed
        /// </summary>
        public event EventHandler<GraphCollectoinEventArgs> GraphRemoved;
        /// <summary>
        /// Things that subscribe will receive a message when the graph
        /// collection is cleared
        /// </summary>
        public event EventHandler<GraphCollectoinMultiEventArgs> GraphCollectionCleard;


        /// <summary>
        /// Send event that graph has been added to collection
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGraphAdded(GraphCollectoinEventArgs e)
        {
            // The check is required because invoking an event with no subscribers throws.
            if (GraphAdded != null)
            {
                GraphAdded( this, e);
            }
        }
        /// <summary>
        /// Send event that graph has been removed from to collection
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGraphRemoved(GraphCollectoinEventArgs e)
        {
            if (GraphRemoved != null)
            {
                GraphRemoved(this, e);
            }
        }
        /// <summary>
        /// Send event that graph collection has been cleared
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGraphCollectionCleared(GraphCollectoinMultiEventArgs e)
        {
            if (GraphCollectionCleard != null)
            {
                GraphCollectionCleard( this, e );
            }
        }
        #endregion


        #region disposing

        /// <summary>
        /// Per MSDN guidelines
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// Per MSDN guidelines
        /// </summary>
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        /// <summary>
        /// Per MSDN guidelines
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Graphs are disposed only on an explicit Dispose call. From the finalizer they may
            // already have been finalized themselves.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.elements != null)
                    {
                        foreach (IGraph graph in this.elements)
                        {
                            graph.Dispose();
                        }

                        // After this the list is null, so a second Dispose call skips this block.
                        this.elements.Clear();
                        this.elements = null;
                    }
                }


            }
            // Set on both paths, so the object counts as disposed even when only the finalizer
            // ran.
            this.disposed = true;
        }

        /// <summary>
        /// Per MSDN guidelines
        /// </summary>
        ~GraphCollection()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Per MSDN guidelines
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The graphs have already been released, so the finalizer would have nothing left to
            // do.
            GC.SuppressFinalize(this);
        }

        #endregion



        #region ICollection<IGraph> Members

        public void Add(IGraph item)
        {
            this.elements.Add(item);
            // Raised after the insert, so handlers already see the graph in the collection. Null
            // and duplicate items are accepted and each raises the event.
            this.OnGraphAdded(new GraphCollectoinEventArgs(item));
        }

        public void Clear()
        {
            // The snapshot is taken before clearing so listeners still receive every graph that
            // was removed. Clear does not dispose the graphs.
            GraphCollectoinMultiEventArgs ge = new GraphCollectoinMultiEventArgs(this.elements.ToArray());
            this.elements.Clear();
            this.OnGraphCollectionCleared(ge);
        }

        public bool Contains(IGraph item)
        {
            return this.elements.Contains(item);
        }

        public void CopyTo(IGraph[] array, int arrayIndex)
        {
            this.elements.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get 
            {
                return this.elements.Count; 
            }
        }

        public bool IsReadOnly
        {
            get 
            {
                return false; 
            }
        }

        public bool Remove(IGraph item)
        {
            bool result = this.elements.Remove(item);

            // No event is raised when the item was not present. Only the first matching entry is
            // removed.
            if (result)
            {
                this.OnGraphRemoved(new GraphCollectoinEventArgs(item));
            }

            return result;
        }

        #endregion

        

        #region IEnumerable<IGraph> Members



        public IEnumerator<IGraph> GetEnumerator()
        {
            // Adding or removing graphs while enumerating makes the enumerator throw
            // InvalidOperationException.
            return this.elements.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.elements.GetEnumerator();
        }

        public IGraph this[int index]
        {
            get
            {
                // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
                return this.elements[index];
            }
        }


        #endregion

    }
}
