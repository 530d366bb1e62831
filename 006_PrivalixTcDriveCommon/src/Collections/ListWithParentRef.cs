namespace Privalix.TcDriveCommon.Collections
{
    using Privalix.TcDriveCommon.Exceptions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A list which contains container elements with a weak reference to their parent. This will also ensure, that you can't add the same element into two lists.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.IList{T}" />
    public class ListWithParentRef<T> : IList<T> where T : class, IContainerELementWithParentRef
    {
        /// <summary>
        /// The weak reference
        /// </summary>
        private WeakReference<object> weakRef;
        /// <summary>
        /// The internal list
        /// </summary>
        private List<T> internalList = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ListWithParentRef{T}"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public ListWithParentRef(object parent = null)
        {
            // Elements hold their owner only through a WeakReference, so they do not keep it
            // alive; once it is collected, TryGetTarget fails and the elements count as
            // unassigned. With no parent given, the list itself is the owner.
            if (parent == null)
            {
                this.weakRef = new WeakReference<object>(this);
            }
            else
            {
                this.weakRef = new WeakReference<object>(parent);
            }
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1" />.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.IList`1" />.</param>
        /// <returns>
        /// The index of <paramref name="item" /> if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(T item)
        {
            return this.internalList.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item" /> should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="T:System.Collections.Generic.IList`1" />.</param>
        /// <exception cref="AlreadyAssignedException">Element is already assigned</exception>
        public void Insert(int index, T item)
        {
            // An element is refused only when its owner is still reachable. This also refuses an
            // element already in this list, so it cannot appear twice. The check runs before any
            // change, so a refusal leaves both the list and the element as they were.
            if (item.Parent != null)
            {
                if(item.Parent.TryGetTarget(out object target))
                { 
                    throw new AlreadyAssignedException("Element is already assigned");
                }
            }
            // Every element of this list shares this one WeakReference instance.
            item.Parent = this.weakRef;
            this.internalList.Insert(index, item);
        }

        /// <summary>
        /// Removes the <see cref="T:System.Collections.Generic.IList`1" /> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            // The parent is cleared so the element can join another list. ElementAt throws
            // ArgumentOutOfRangeException for a bad index before anything changes.
            this.internalList.ElementAt(index).Parent = null;
            this.internalList.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <value>
        /// The element at the specified index.
        /// </value>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>
        /// The element at the specified index.
        /// </returns>
        public T this[int index] 
        { 
            get => this.internalList[index];
            set
            {
                // The replaced element is released so it can be added elsewhere; the new one takes
                // this list's owner.
                if (!ReferenceEquals(this.internalList[index], value) && value.Parent != null)
                {
                    if (value.Parent.TryGetTarget(out object target))
                    {
                        throw new AlreadyAssignedException("Element is already assigned");
                    }
                }
                this.internalList[index].Parent = null;
                value.Parent = this.weakRef;
                internalList[index] = value;
            }
        }

            /// <summary>
            /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1" />.
            /// </summary>
            /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
            /// <exception cref="AlreadyAssignedException">Element is already assigned</exception>
            public void Add(T item)
        {
            // Same ownership check as Insert: a live owner, including this list's own, throws
            // AlreadyAssignedException.
            if (item.Parent != null)
            {
                if (item.Parent.TryGetTarget(out object target))
                {
                    throw new AlreadyAssignedException("Element is already assigned");
                }
            }
            item.Parent = this.weakRef;
            this.internalList.Add(item);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Every element is released before the list is emptied, so all of them can be added to
            // other lists afterwards.
            foreach (T element in this.internalList)
            {
                element.Parent = null;
            }
            this.internalList.Clear();
        }

        /// <summary>
        /// Determines whether the specified item is contained in the list.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
        /// <returns>
        /// true if <paramref name="item" /> is found in the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false.
        /// </returns>
        public bool Contains(T item)
        {
            return this.internalList.Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        /// <exception cref="AlreadyAssignedException">Element is already assigned</exception>
        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (T element in this.internalList)
            {
                IContainerELementWithParentRef collectionElement = (IContainerELementWithParentRef)element;
                if (collectionElement.Parent != null && collectionElement.Parent != this.weakRef)
                {
                    if (collectionElement.Parent.TryGetTarget(out object target))
                    {
                        throw new AlreadyAssignedException("Element is already assigned");
                    }
                }
                collectionElement.Parent = this.weakRef;
            }
            this.internalList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </returns>
        public int Count => this.internalList.Count;

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly => false;

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
        /// <returns>
        /// true if <paramref name="item" /> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false. This method also returns false if <paramref name="item" /> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </returns>
        public bool Remove(T item)
        {
            item.Parent = null;
            return this.internalList.Remove(item);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            return new ListEnumerator<T>(this);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Delegates to the generic enumerator so both interfaces walk the list the same way.
            return GetEnumerator();
        }
    }
}
