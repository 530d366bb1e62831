namespace Privalix.TcDriveCommon.Collections
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Eine typsichere Aufzählung der Elemente einer ListWithParentRef&lt;T&gt;.
    /// </summary>
    /// <typeparam name="T">Der Typ der Elemente.</typeparam>
    public class ListEnumerator<T>
        : IEnumerator<T> where T : class, IContainerELementWithParentRef
    {
        /// <summary>
        /// The enumerator reads the live list, so changes made during enumeration are not detected.
        /// </summary>
        private ListWithParentRef<T> x;
        private int idx;
        /// <summary>
        /// Before the first MoveNext the index is -1, so reading Current there fails on the list
        /// indexer.
        /// </summary>
        object IEnumerator.Current { get { return x[idx]; } }

        T IEnumerator<T>.Current { get { return x[idx]; } }

        internal ListEnumerator(ListWithParentRef<T> x)
        {
            this.x = x;
            this.idx = -1;
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>true if the enumerator was advanced to an existing element; otherwise, false.</returns>
        public bool MoveNext()
        {
            ++idx;
            return idx < x.Count;
        }

        /// <summary>
        /// Resets Enumerator for next items.
        /// </summary>
        public void Reset()
        {
            idx = -1;
        }

        public void Dispose() { }
    }
}
