using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Access to a table of strings.
	/// </summary>
	public class StringTable : IList<string>
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="StringTable"/> class.
		/// </summary>
		public StringTable()
		{
			m_strings = new List<string>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringTable"/> class.
		/// </summary>
		/// <param name="strings">The strings.</param>
		public StringTable(IEnumerable<string> strings)
		{
			// The sequence is copied into a new list, so later changes to strings do not reach the
			// table; a null sequence throws ArgumentNullException.
			m_strings = new List<string>(strings);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Appends the string.
		/// </summary>
		/// <param name="item">The item..</param>
		/// <returns>The index of the string added to the table.</returns>
		public int Add(string item)
		{
			// Add always appends, even if the string is already present. The index is read inside
			// the same lock, so a concurrent Add cannot shift it.
			lock (m_lock)
			{
				m_strings.Add(item);
				return m_strings.Count-1;
			}
		}

		/// <summary>
		/// Gets the index of the string.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>The index of the string in the table.</returns>
		public int GetIndexOrAppend(String item)
		{
			// Search and append share one lock. Two threads asking for the same new string
			// therefore get the same index, and the string is stored once.
			lock (m_lock)
			{
				int index = m_strings.IndexOf(item);

				if (index < 0)
				{
					m_strings.Add(item);
					index = m_strings.Count-1;
				}

				return index;
			}
		}

		/// <summary>
		/// Translates the index of the string from a source table to the index in this table.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="target">The target.</param>
		/// <returns><see cref="System.UInt16"/>The new index.</returns>
		public ushort TranslateIndex(ushort index, StringTable target)
		{
			// The int overload's -1 becomes UInt16.MaxValue (65535), the same not-found marker
			// CreateMapping uses.
			int translated = TranslateIndex((int)index, target);

			if (translated < 0)
			{
				return UInt16.MaxValue;
			}

			return (ushort)translated;
		}

		/// <summary>
		/// Translates the index of the string from a source table to the index in this table.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="target">The target.</param>
		/// <returns><see cref="System.Int32"/>The new index.</returns>
		public int TranslateIndex(int index, StringTable target)
		{
			string entry;

			lock (m_lock)
			{
				// The index refers to this table and the result to target. The result is -1 when
				// the index is past the end, the entry is null, or target lacks the string.
				if (index >= Count)
				{
					return -1;
				}

				entry = this[index];

				// A null entry is never matched, even if target also holds null.
				if (entry == null)
				{
					return -1;
				}
			}

			// The lookup in target runs after this table's lock is released.
			return target.IndexOf(entry);
		}

		/// <summary>
		/// Creates a mapping for indexes of the string in this table to indexes in the source table.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="updateTable">if set to <c>true</c> the new strings will be appended if they are not found.</param>
		/// <returns><see cref="System.UInt16"/>An array with the index mappings.</returns>
		public ushort[] CreateMapping(StringTable source, bool updateTable)
		{
			if (source == null)
			{
				return null;
			}

			// mapping[i] is the index in this table of source[i]. For example, with source
			// ["a","b"] and this table ["b"], updateTable false gives [65535, 0]. With updateTable
			// true, "a" is appended and the result is [1, 0].
			ushort[] mapping = new ushort[source.Count];

			for (int ii = 0; ii < source.Count; ii++)
			{
				string entry = source[ii];

				int index = IndexOf(entry);

				if (index < 0)
				{
					if (!updateTable)
					{
						mapping[ii] = UInt16.MaxValue;
						continue;
					}
				
					index = Add(entry);
				}

				mapping[ii] = (ushort)index;
			}

			return mapping;
		}
		#endregion

		#region IList<string> Members
		/// <summary>
		/// Determines the index of a specific item in the <see cref="IList{T}"/>.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns><see cref="System.Int32"/>The index of item if found in the list; otherwise, -1.</returns>
		public int IndexOf(string item)
		{
			lock (m_lock)
			{
				return m_strings.IndexOf(item);
			}
		}

		/// <summary>
		/// Inserts an item to the <see cref="IList{T}"/> at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		void IList<string>.Insert(int index, string item)
		{
			// The table is append-only so every index handed out stays valid; inserting, removing
			// or replacing would shift or change strings that others refer to by index.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes the <see cref="IList{T}"/> item at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		void IList<string>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets or sets the <see cref="System.String"/> item at the specified index.
		/// </summary>
		public string this[int index]
		{
			get 
			{ 
				lock (m_lock)
				{
					return m_strings[index];
				}
			}
					
			set 
			{ 
				throw new NotSupportedException(); 
			}
		}
		#endregion

		#region ICollection<string> Members

		/// <summary>
		/// Adds an item to the <see cref="ICollection{T}"/>.
		/// </summary>
		/// <param name="item">The item.</param>
		void ICollection<string>.Add(string item)
		{
			// The explicit ICollection Add discards the index that the public Add returns.
			Add(item);
		}

		/// <summary>
		/// Removes all items from the <see cref="ICollection{T}"/>.
		/// </summary>
		virtual public void Clear()
		{			
			// Clear is virtual so derived tables can restore entries they require at fixed
			// positions.
			lock (m_lock)
			{  
				m_strings.Clear();
			}
		}
		
		/// <summary>
		/// Determines whether the <see cref="ICollection{T}"/> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="ICollection{T}"/>.</param>
		/// <returns><see cref="System.Boolean"/>True if item is found in the <see cref="ICollection{T}"/>; otherwise, false.</returns>
		public bool Contains(string item)
		{
			lock (m_lock)
			{
				return m_strings.Contains(item);
			}
		}
		
		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(string[] array, int arrayIndex)
		{
			lock (m_lock)
			{                
				m_strings.CopyTo(array, arrayIndex);
			}
		}
		
		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return m_strings.Count;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="ICollection{T}"/>.
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="ICollection{T}"/>.</param>
		/// <returns><see cref="System.Boolean"/></returns>
		bool ICollection<string>.Remove(string item)
		{
			throw new NotSupportedException();
		}


		#endregion

		#region IEnumerable<string> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<string> GetEnumerator()
		{	
			lock (m_lock)
			{
				return m_strings.GetEnumerator();
			}
		}

		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock (m_lock)
			{
				return m_strings.GetEnumerator();
			}
		}
		#endregion
		
		#region Protected Members
		/// <summary>
		/// The strings.
		/// </summary>
		protected List<string> m_strings;

		/// <summary>
		/// The m_lock.
		/// </summary>
		protected object m_lock = new object();
		#endregion
	}
}
