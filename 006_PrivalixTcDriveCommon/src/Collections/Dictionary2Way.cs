namespace Privalix.TcDriveCommon.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <seealso cref="System.Collections.Generic.IReadOnlyDictionary{TKey, TValue}" />
    public class Dictionary2Way<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, System.Collections.IEnumerable, IReadOnlyDictionary<TKey, TValue>
    {
        /// <summary>
        /// The forward dictionary
        /// </summary>
        private Dictionary<TKey, TValue> forwardDict;

        /// <summary>
        /// The backward dictionary
        /// </summary>
        private Dictionary<TValue, TKey> backwardDict;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dictionary2Way{TKey, TValue}"/> class.
        /// </summary>
        public Dictionary2Way()
        {
            // Both maps are kept in step: every key maps to one value and that value maps back to
            // the same key, so values must be unique just as keys are.
            this.forwardDict = new Dictionary<TKey, TValue>();
            this.backwardDict = new Dictionary<TValue, TKey>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dictionary2Way{TKey, TValue}"/> class.
        /// </summary>
        /// <param name="dict">The dictionary.</param>
        public Dictionary2Way(IDictionary<TKey, TValue> dict)
        {
            // The source is copied, so later changes to it do not reach this instance.
            this.forwardDict = new Dictionary<TKey, TValue>(dict);
            // Sized to the copied count, since each pair adds exactly one reverse entry.
            this.backwardDict = new Dictionary<TValue, TKey>(this.forwardDict.Count);
            foreach (var element in this.forwardDict)
            {
                // Add throws ArgumentException when two source keys share a value, and
                // ArgumentNullException on a null value, so the source must hold distinct non-null
                // values.
                this.backwardDict.Add(element.Value, element.Key);
            }
        }

        /// <summary>
        /// Gets the backward dictionary.
        /// </summary>
        /// <value>
        /// The backward dictionary.
        /// </value>
        public IReadOnlyDictionary<TValue, TKey> BackwardDict { get => this.backwardDict; }

        /// <summary>
        /// Determines whether the dictionary contains the value specified by value.
        /// </summary>
        /// <param name="value">The value.</param>
        public bool ContainsValue(TValue value)
        {
            // Answered from the reverse map, so this is a hash lookup instead of a scan over the
            // values.
            return this.backwardDict.ContainsKey(value);
        }

        /// <summary>
        /// Tries to get the key to a given value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="key">The key.</param>
        public bool TryGetKey(TValue value, out TKey key)
        {
            // Reverse lookup; key is left as default(TKey) when the value is absent.
            return this.backwardDict.TryGetValue(value, out key);
        }

        /// <summary>
        /// Determines whether the dictionary contains the given item.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // True only when the key is present and mapped to an equal value; a matching key alone
            // is not enough.
            return this.forwardDict.Contains(item);
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(TKey key, TValue value)
        {
            TKey backwardKey;
            TValue forwardValue;
            // Holds true when the key is not yet present.
            bool alreadyContainsKey = !this.forwardDict.TryGetValue(key, out forwardValue);
            // A null value throws ArgumentNullException here, before anything is stored.
            bool alreadyContainsValue = this.backwardDict.TryGetValue(value, out backwardKey);
            // A pair is stored only when both the key and the value are new; otherwise the call
            // does nothing and throws no exception. For example, with (1, "a") stored, Add(2, "a")
            // and Add(1, "b") both leave the contents unchanged.
            if (!alreadyContainsValue && alreadyContainsKey)
            {
                this.forwardDict.Add(key, value);
                this.backwardDict.Add(value, key);
            }
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.Add(item.Key, item.Value);
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool Remove(TKey key)
        {
            TValue value = default(TValue);
            // The current value is looked up first so the reverse entry can be removed with it; an
            // absent key returns false and changes nothing.
            return this.TryGetValue(key, out value) && this.Remove(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Nothing is removed unless the key is stored with this exact value; both maps are
            // then updated together.
            if (!this.Contains(item))
            {
                return false;
            }

            bool forward = this.forwardDict.Remove(item.Key);
            bool backward = this.backwardDict.Remove(item.Value);
            return forward && backward;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Both maps are cleared together so neither keeps entries the other lacks.
            this.forwardDict.Clear();
            this.backwardDict.Clear();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumerates the forward pairs; the order follows the underlying Dictionary and is not
            // guaranteed.
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this.forwardDict).GetEnumerator();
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
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this.forwardDict).GetEnumerator();
        }

        /// <summary>
        /// Gets the number of elements in the key-value pair collection.
        /// </summary>
        /// <returns>The number of elements in the key-value collection.</returns>
        public int Count => this.forwardDict.Count;
        /// <summary>
        /// Gets the <see cref="TValue"/> with the specified key.
        /// </summary>
        /// <value>
        /// The <see cref="TValue"/>.
        /// </value>
        /// <param name="key">The key.</param>
        public TValue this[TKey key] => this.forwardDict.ContainsKey(key) ? this.forwardDict[key] : default(TValue);

        /// <summary>
        /// Gets a collection containing the keys in the key-value pair.
        /// </summary>
        /// <returns>A collection containing the keys in the <see cref="T:System.Collections.Generic.IReadOnlyDictionary`2"/>.</returns>
        public IEnumerable<TKey> Keys { get => this.forwardDict.Keys; }
        /// <summary>
        /// Gets a collection containing the values in the key-value pair.
        /// </summary>
        /// <returns>A collection containing the values in the <see cref="T:System.Collections.Generic.IReadOnlyDictionary`2" />.</returns>
        public IEnumerable<TValue> Values { get => this.forwardDict.Values; }
        /// <summary>
        /// Determines whether the key contains the key specified by key.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool ContainsKey(TKey key)
        {
            return this.forwardDict.ContainsKey(key);
        }

        /// <summary>
        /// Get the value associated with specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">If the key is found, the associated value, otherwise the default value for value type.</param>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return this.forwardDict.TryGetValue(key, out value);
        }
    }
}
