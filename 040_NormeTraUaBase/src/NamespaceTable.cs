using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Access to a table of NodeId namespace strings.
	/// </summary>
	public class NamespaceTable : StringTable
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="NamespaceTable"/> class.
		/// </summary>
		public NamespaceTable()
		{
            // Every constructor and Clear leave the base namespace string at index 0.
            Add("http://opcfoundation.org/UA/");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamespaceTable"/> class.
		/// </summary>
		/// <param name="strings">The strings.</param>
		public NamespaceTable(IEnumerable<string> strings)
			: base(strings)
		{
			// When it is missing at the front, it is inserted ahead of the supplied entries,
			// shifting them by one. For example, ["x"] becomes [base, "x"]. A copy found later in
			// the list stays where it is.
			if (m_strings.Count == 0 || m_strings[0] != "http://opcfoundation.org/UA/")
			{
				// m_strings is written directly because the IList Insert of this table throws.
				m_strings.Insert(0, "http://opcfoundation.org/UA/");
			}
		}
		#endregion
		
		#region Public Members
		/// <summary>
		/// Removes all items from the <see cref="T:StringTable"/>.
		/// </summary>
		public override void Clear()
		{			
			// Clearing and re-adding share one lock, so no reader sees an empty table; base.Clear
			// and Add re-enter the same monitor.
			lock (m_lock)
			{               
				base.Clear();
				Add("http://opcfoundation.org/UA/");
			}
		}


		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (Object.ReferenceEquals(obj, null))
			{
				return false;
			}

			if (Object.ReferenceEquals(obj, this))
			{
				return true;
			}

			NamespaceTable namespaceTable = obj as NamespaceTable;

			if (namespaceTable == null)
			{
				return false;
			}

			// Tables are equal only when they hold the same strings in the same order.
			if (namespaceTable.Count != Count)
			{
				return false;
			}

			for (int ii = 0; ii < Count; ii++)
			{
				if (namespaceTable[ii] != this[ii])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			if (m_strings == null || m_strings.Count == 0)
			{
				return 0;
			}

			int hash = 17;

			for (int ii = 0; ii < m_strings.Count; ii++)
			{
				// The hash depends on order, matching Equals.
				hash = hash * 23 + m_strings[ii].GetHashCode();
			}

			return hash;
		}
		#endregion
	}
}
