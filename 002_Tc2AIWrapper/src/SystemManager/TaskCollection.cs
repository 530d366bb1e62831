/*
 * Typed list of Task wrappers, owned by SoftwareDevice. Dispose disposes each task in place
 * without emptying the list.
 */
using System;
using System.Collections;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for TaskCollection.
	/// </summary>
	public class TaskCollection : CollectionBase, IDisposable
	{
		public TaskCollection()
		{
		}

		#region ICollection Members
		public Task this [int index]
		{
			get {return (Task) List[index];}
			set {List[index] = value;}
		}
		/// <summary>
		/// Returns the zero-based index the task received.
		/// </summary>
		public int Add (Task item) 
		{
			return List.Add(item);
		}

		public void Dispose()
		{
			foreach (Task item in InnerList)
			{
				item.Dispose();
			}
		}

		#endregion
	}
}
