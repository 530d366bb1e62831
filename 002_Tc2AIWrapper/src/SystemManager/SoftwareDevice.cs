/*
 * Base for tree items that carry an address string and a list of Tasks. Subclasses fill both while
 * they are constructed. Dispose releases the item's own COM wrapper before disposing its tasks.
 */
using TCatSysManagerLib;
using CalreTra.TcBaseData;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for SoftwareDevice.
	/// </summary>
	public class SoftwareDevice : SmTreeItemTc2
	{
		string address = "";
		TaskCollection tasks = new TaskCollection();
		public SoftwareDevice(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
		}

		/// <summary>
		/// Starts as "" and keeps that value unless a subclass or caller sets it.
		/// </summary>
		public string Address{get{return address;} set{address =value;}}

		public TaskCollection Tasks
		{get{return tasks;}}

		public override void Dispose()
		{
			base.Dispose ();
			tasks.Dispose();
		}
	}
}
