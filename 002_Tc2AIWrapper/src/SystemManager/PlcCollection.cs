/*
 * Typed list of Plc wrappers. Dispose disposes each Plc but does not remove it, so the entries
 * stay in the list.
 */
using System;
using System.Collections;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for PlcCollection.
	/// </summary>
	public class PlcCollection : CollectionBase, IDisposable
	{
		public PlcCollection()
		{
		}

		#region ICollection Members

		public Plc this [int index]
		{
			get {return (Plc) List[index];}
			set {List[index] = value;}
		}
		/// <summary>
		/// Returns the zero-based position the underlying list gave the new item.
		/// </summary>
		public int Add (Plc item) 
		{
			return List.Add(item);
		}

		public void Dispose()
		{
			foreach (Plc item in InnerList)
			{
				item.Dispose();
			}
		}

		#endregion
	}
}
