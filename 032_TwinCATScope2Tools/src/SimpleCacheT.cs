using System;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Simple cache.
    /// Cache items can be defined "dirty", so will they be unconditionally in cache until their dirty flag is
    /// "cleared".
    /// </summary>
    public class SimpleCache
    {
        /// <summary>
        /// Keys in cache and in oldest are kept in step; Clear empties both.
        /// </summary>
        Dictionary<Int64, CacheEntry<object>> cache;
        Queue<Int64> oldest;
        int size;

        /// <summary>
        /// Creates cache if given size
        /// </summary>
        /// <param name="size"></param>
        public SimpleCache(int size)
        {
            this.size = size;
            cache = new Dictionary<long, CacheEntry<object>>(size);
            oldest = new Queue<long>(size);
        }
        /// <summary>
        /// Maximum cache entries.
        /// </summary>
        public int Size { get { return size; } }
        /// <summary>
        /// Cache size.
        /// </summary>
        public int Count { get { return oldest.Count; } }

        /// <summary>
        /// Add element to queue. If cache is fully, and no place for new dirty element can be found, exception is thrown.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="key">Key of new element. If the key is already in cache, nothing is added.</param>
        /// <param name="dirty">If the item should remain in the cache set this to true.</param>
        public void Add(Object element, Int64 key, bool dirty)
        {
            if (element == null)
            { throw new System.ArgumentNullException("New element can not be empty!"); };
            if (cache.ContainsKey(key))
            { return; };
            // Eviction starts one entry before size is reached, so the cache holds at most size-1
            // entries when new entries can't be placed.
            if (cache.Count >= (size-1))
            {
                CacheEntry<Object> tmp = null;
                // Each pass dequeues one key; dirty keys go back to the tail, so at most one full
                // rotation is made and only the first clean key is removed.
                for (int i = 0; i < oldest.Count; i++)
                {
                    Int64 k = oldest.Dequeue();
                    tmp = cache[k];
                    if (tmp.Dirty) //Wenn erster Versuch ein "schmutziges" Element zu loeschen scheitert.
                    {
                        oldest.Enqueue(k);
                    }
                    else
                    {
                        cache.Remove(k);
                        break;
                    }
                }
                // tmp holds the last key looked at; if it is still dirty, no clean entry was
                // removed: a clean new entry is then dropped, and a dirty one can't be placed.
                // With an empty queue tmp stays null here.
                if (!dirty && tmp.Dirty)
                { return; };
                if( tmp.Dirty)
                {
                    throw new System.ArgumentOutOfRangeException("No clean entry to delete!");
                }
            }
            // Queue order is insertion order, which is the eviction order for clean entries.
            oldest.Enqueue(key);
            cache.Add(key, new CacheEntry<object>(element,dirty));
        }

        /// <summary>
        /// Set to clean CacheEntry to allow erasing from cache.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>Clean or not.</returns>
        public bool CleanEntry(Int64 key)
        {
            if (cache.ContainsKey(key))
            {
                // Only clears the flag; the entry stays until a later Add evicts it.
                cache[key].Dirty = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the key is absent rather than returning null.
        /// </summary>
        public object Get(Int64 key)
        {
            if (!cache.ContainsKey(key))
            {
                throw new System.ArgumentOutOfRangeException();
            }
            CacheEntry<object> etnry = cache[key];
            if (etnry == null)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            return etnry.value;
        }
        /// <summary>
        /// Remove all entries(Dirty included).
        /// </summary>
        public void Clear()
        {
            cache.Clear();
            oldest.Clear();
        }
        /// <summary>
        /// True wenn Element im Array vorhanden.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(long key)
        {
            return cache.ContainsKey(key);
        }
    }

    /// <summary>
    /// Generic cache.
    /// Cache items can be defined "dirty", so will they be unconditionally in cache until their dirty flag is
    /// cleared.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SimpleCache<T> : SimpleCache
    {
        /// <summary>
        /// Creates GenericCache of given size.
        /// </summary>
        /// <param name="size"></param>
        public SimpleCache(int size) : base(size) { }

        /// <summary>
        /// Add element to queue. If cache is fully, and no place for new dirty element can be found, exception is thrown.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="key">Key of new element. If the key is already in cache, nothing is added.</param>
        public void Add(T element, Int64 key, bool dirty)
        {
            base.Add(element,key,dirty);
        }

        /// <summary>
        /// Looks if cache contains the Key. If key is available, object will be cast 
        /// into T and delivered back.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>default(T) if the key is not in cache, otherwise the element as T.</returns>
        public T Get(Int32 key)
        {
            if (ContainsKey( key))
            {
                // The Int32 key widens to Int64; a stored element of another type makes the cast
                // throw InvalidCastException.
                return (T)(Object)(base.Get(key));
            }
            return default(T);
        }
    }

    class CacheEntry<T>
    {
        internal T value;
        /// <summary>
        /// Dirty cache entry stays in cache until it is cleaned by calling CleanEntry(key)
        /// </summary>
        internal bool Dirty;

        internal CacheEntry(T value, bool dirty)
        {
            this.value = value;
            Dirty = dirty;
        }
    }
}
