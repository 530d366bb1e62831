namespace Privalix.TcDriveCommon.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Dictionary that keeps insertion order in a list; every key lookup is a linear scan, so
    /// lookups cost O(n).
    /// </summary>
    public class OrderedDictionary<TKey, TValue> : IList<KeyValuePair<TKey, TValue>>, IDictionary<TKey, TValue>
    {
        private List<KeyValuePair<TKey, TValue>> elements;

        public OrderedDictionary()
        {
            this.elements = new List<KeyValuePair<TKey, TValue>>();
        }

        #region IENumerable

        public int Count
        {
            get
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).Count;
            }
        }

        /// <summary>
        /// Gets the IEnumerator of the list.
        /// </summary>
        /// <returns>An IEnumerator.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this.elements).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this.elements).GetEnumerator();
        }
        #endregion

        #region IList<T>

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        /// <param name="index">The index to get or set.</param>
        public KeyValuePair<TKey, TValue> this[int index]
        {
            get
            {
                // The index setter does not check for null or duplicate keys, so it can break the
                // unique-key rule that Add and Insert keep.
                return ((IList<KeyValuePair<TKey, TValue>>)this.elements)[index];
            }

            set
            {
                ((IList<KeyValuePair<TKey, TValue>>)this.elements)[index] = value;
            }
        }

        /// <summary>
        /// Determines the index of a specific item in the list.
        /// </summary>
        /// <param name="item">The object to locate in the list.</param>
        /// <returns>The index of item if found in the list; otherwise, -1.</returns>
        public int IndexOf(KeyValuePair<TKey, TValue> item)
        {
            return ((IList<KeyValuePair<TKey, TValue>>)this.elements).IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the list at the specified index.
        /// </summary>
        /// <param name="index">The index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the list.</param>
        public void Insert(int index, KeyValuePair<TKey, TValue> item)
        {
            if (item.Key == null)
                throw new ArgumentNullException("item", "The key may not be null");

            // Keys stay unique because Add and Insert check this; lookups return the first match.
            if (this.ContainsKey(item.Key))
                throw new ArgumentException("Cannot add duplicate key");

            ((IList<KeyValuePair<TKey, TValue>>)this.elements).Insert(index, item);
        }

        /// <summary>
        /// Removes the list item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            ((IList<KeyValuePair<TKey, TValue>>)this.elements).RemoveAt(index);
        }

        #endregion IList<T>

        #region ICollection<T>

        /// <summary>
        /// Gets a value indicating whether the list is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).IsReadOnly;
            }
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            if (item.Key == null)
                throw new ArgumentNullException("item", "The key may not be null");

            if (this.ContainsKey(item.Key))
                throw new ArgumentException("Cannot add duplicate key");

            ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).Add(item);
        }

        /// <summary>
        /// Removes all the items from the list.
        /// </summary>
        public void Clear()
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).Clear();
        }

        /// <summary>
        /// Determines whether the list contains a specific item.
        /// </summary>
        /// <param name="item">The object to locate in the list.</param>
        /// <returns>true if the specified item is found; otherwise, false.</returns>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Compares both key and value, unlike ContainsKey.
            return ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).Contains(item);
        }

        /// <summary>
        /// Copies the items of the list to an array.
        /// </summary>
        /// <param name="array">
        /// The destination array for the copied items.
        /// </param>
        /// <param name="arrayIndex">The zero-based index into array where copying begins.</param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence of a specific item from the list.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        /// <returns>true if the specified item was removed successfully from this list;
        /// otherwise, false.</returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when key and value both match; Remove(TKey) matches on the key alone.
            return ((ICollection<KeyValuePair<TKey, TValue>>)this.elements).Remove(item);
        }

        #endregion ICollection<T>

        #region IIDictionary

        /// <summary>
        /// Gets the keys of the dictionary.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                // Returns a snapshot copy, so later changes to the dictionary are not reflected.
                return this.elements.Select(x => x.Key).ToList();
            }
        }

        /// <summary>
        /// Gets the values of the dictionary.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                return this.elements.Select(x => x.Value).ToList();
            }
        }

        /// <summary>
        /// Gets or sets the value stored with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get or set.</param>
        public TValue this[TKey key]
        {
            get
            {
                if (key == null)
                    throw new ArgumentNullException("key", "The parameter may not be null");

                int i = this.GetIndex(key);
                if (i < 0)
                    throw new KeyNotFoundException("Key " + key.ToString() + " could not be found");

                return elements[i].Value;
            }

            set
            {
                if (key == null)
                    throw new ArgumentNullException("key", "The parameter may not be null");

                int i = this.GetIndex(key);
                if (i < 0)
                {
                    this.elements.Add(new KeyValuePair<TKey, TValue>(key, value));
                    return;
                }

                // Setting a value keeps the entry's position, so the order does not change.
                elements[i] = new KeyValuePair<TKey, TValue>(key, value);
            }
        }

        /// <summary>
        /// Determines if the dictionary contains the specified key.
        /// </summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        /// <returns>true if the dictionary contains an element with the key; otherwise, false.
        /// </returns>
        public bool ContainsKey(TKey key)
        {
            return this.GetIndex(key) >= 0;
        }

        /// <summary>
        /// Adds a key/value to the dictionary.
        /// </summary>
        /// <param name="key">The key to add.</param>
        /// <param name="value">The value to add.</param>
        public void Add(TKey key, TValue value)
        {
            if (key == null)
                throw new ArgumentNullException("key", "The parameter may not be null");
            this.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Removes the element with the specified key from the dictionary.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        /// <returns>true if key was removed; otherwise, false.</returns>
        public bool Remove(TKey key)
        {
            if (key == null)
                throw new ArgumentNullException("key", "The parameter may not be null");
            var i = GetIndex(key);

            if (i < 0)
                return false;
            elements.RemoveAt(i);
            return true;
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key to locate.</param>
        /// <param name="value">
        /// When this method returns, contains the value of the specified key, if the key is found;
        /// otherwise, the default value for the type of the <i>value</i> parameter
        /// </param>
        /// <returns>true if the dictionary contains an element with the specified key;
        /// otherwise, false.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (key == null)
                throw new ArgumentNullException("key", "The parameter may not be null");
            var i = GetIndex(key);

            if (i < 0)
            {
                value = default(TValue);
                return false;
            }
            value = elements[i].Value;
            return true;
        }

        #endregion IDictionary

        /// <summary>
        /// Returns this so calls can be chained; swapping keeps keys unique because only positions
        /// change.
        /// </summary>
        public OrderedDictionary<TKey, TValue> Swap(int i, int j)
        {
            if (i < 0 || i >= Count)
                throw new ArgumentException("i must be inside 0 and count", "i");
            if (j < 0 || j >= Count)
                throw new ArgumentException("j must be inside 0 and count", "j");
            if (i == j)
                return this;

            var h = elements[j];
            this.elements[j] = this.elements[i];
            this.elements[i] = h;

            return this;
        }

        public int GetIndex(TKey key)
        {
            var i = 0;
            foreach (var entry in this.elements)
            {
                // Calls Equals on the stored key, which Add and Insert keep non-null; a null
                // argument simply matches nothing.
                if (entry.Key.Equals(key))
                    return i;
                i += 1;
            }
            return -1;
        }
    }
}
