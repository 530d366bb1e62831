/*
 * Groups items by their BaseUnit into one list per unit, while presenting all of them as a single
 * flat collection. Adding an item sends it to its unit's list, creating that list on first use and
 * skipping items already present in it. Count, CopyTo and enumeration walk every list in the inner
 * dictionary's order. ContentChanged fires after adds, removes and Clear, but not when the indexer
 * setter stores a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Communications
{
    public class Dictionary<T> : System.Collections.Generic.ICollection<T> where T: IHasBaseUnit, new()

    {
        public event EventHandler ContentChanged;

        /// <summary>
        /// Unit to list of items with that unit; once a unit has a list, the list stays even after
        /// its last item is removed.
        /// </summary>
        System.Collections.Generic.Dictionary<eUnitBase, System.Collections.Generic.List<T>> dictEntries = new System.Collections.Generic.Dictionary<eUnitBase, System.Collections.Generic.List<T>>();

        public Dictionary()
        {

        }
        public Dictionary(IEnumerable<T> defaultCollection)
        {
            Init(defaultCollection);
        }
        /// <summary>
        /// Each item ends up added through Add(T), so ContentChanged is raised for every item, and
        /// an item already in its unit's list is skipped.
        /// </summary>
        public void Init(IEnumerable<T> defaultCollection)
        {
            foreach (T item in defaultCollection)
            {
                if (dictEntries.ContainsKey(item.BaseUnit))
                {
                    this.Add(item);
                }
                else
                {
                    List<T> entries = new List<T>();
                    entries.Add(item);
                    this.Add(item.BaseUnit, entries);
                }
                   
            }
        }
        public System.Collections.Generic.List<T> this[eUnitBase key]
        {
            // Throws KeyNotFoundException for a unit that has no list yet; check with ContainsKey
            // first.
            get { return this.dictEntries[key]; }
            // Uses Dictionary.Add, so assigning to a unit that already has a list throws
            // ArgumentException, and no ContentChanged is raised.
            set { this.dictEntries.Add(key, value); }
        }

        #region ICollection Member

        /// <summary>
        /// The number of units, as the enumeration and CopyTo give them.
        /// </summary>
        public int Count
        {
            get
            {
                // Sums the list sizes, e.g. two units with 3 and 1 items give 4.
                return this.dictEntries.Values.Sum(x => x.Count);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public void Add(T item)
        {
            // For a new unit, Add(key, list) stores a one-item list and raises the event, this
            // method raises it again, and the check below then finds the item and stops, so
            // ContentChanged fires twice.
            if (!this.dictEntries.ContainsKey(item.BaseUnit))
            {
                System.Collections.Generic.List<T> itemList = new System.Collections.Generic.List<T>();
                itemList.Add(item);
                this.Add(item.BaseUnit, itemList);
                if (ContentChanged != null)
                {
                    ContentChanged(this, new EventArgs());
                }
            }
            // Equality is the list's default comparison, so an item equal to one already stored is
            // not added and raises nothing.
            if (!this.dictEntries[item.BaseUnit].Contains(item))
            {
                this.dictEntries[item.BaseUnit].Add(item);
                if (ContentChanged != null)
                {
                    ContentChanged(this, new EventArgs());
                }
            }
        }

        public void Add(eUnitBase key, List<T> itemList)
        {
            // A new key stores the given list reference as is, without checking for duplicates or
            // that its items carry that unit.
            if (!this.dictEntries.ContainsKey(key))
            {
                this.dictEntries.Add(key,itemList);
            }
            else
            {
                // Each item goes through Add(T), which files it under its own BaseUnit rather than
                // under key.
                foreach (T item in itemList)
                {
                    this.Add(item);
                }
            }
            // Raised once more after any per-item events from the loop above.
            if (ContentChanged != null)
            {
                ContentChanged(this, new EventArgs());
            }
        }

        public void Clear()
        {
            this.dictEntries.Clear();
            if (ContentChanged != null)
            {
                ContentChanged(this, new EventArgs());
            }
        }

        public bool Contains(T item)
        {
            // An unknown unit means the item cannot be stored anywhere, so no list lookup is
            // needed.
            if (!this.dictEntries.ContainsKey(item.BaseUnit))
            {
                return false;
            }
            return this.dictEntries[item.BaseUnit].Contains(item);

        }

        public bool ContainsKey(eUnitBase key)
        {
            return this.dictEntries.ContainsKey(key);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // No space check is made up front: an array that is too short throws
            // IndexOutOfRangeException part way, leaving the items already written in place.
            int i = arrayIndex;
            foreach (List<T> entry in dictEntries.Values)
            {
                foreach (T item in entry)
                {
                    array[i] = item;
                    i++;
                }
            }
        }

        public bool Remove(T item)
        {
            if (this.dictEntries.ContainsKey(item.BaseUnit))
            {
                if(this.dictEntries[item.BaseUnit].Contains(item))
                {
                    // List.Remove drops only the first equal item.
                    this.dictEntries[item.BaseUnit].Remove(item);
                    if (ContentChanged != null)
                    {
                        ContentChanged(this, new EventArgs());
                    }
                    // Returns false if an equal item is still in the list, which can happen when a
                    // list with duplicates was stored through Add(key, list).
                    if (this.dictEntries[item.BaseUnit].Contains(item))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        #endregion
        #region IEnumerable Member

        /// <summary>
        /// Lazy iterator: changing the collection while it is being enumerated makes the underlying
        /// enumerators throw InvalidOperationException.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (List<T> entry in dictEntries.Values)
            {
                foreach (T item in entry)
                {
                    yield return item;
                }
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
