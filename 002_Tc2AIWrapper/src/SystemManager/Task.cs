/*
 * Wraps one task item. Its type label comes from its path prefix and, for NC tasks, from the AMS
 * port. Its cycle time and priority come from the deserialized TaskDef.
 */
using System;
using CalreTra.TcBaseData;
using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for Task.
	/// </summary>
	public class Task : SmTreeItemTc2
	{
		//attributes
		int priority = 0;
		string type = "";
		/// <summary>
		/// Default kept when the item has no TaskDef.
		/// </summary>
		int cycleTime = 10000;

		public Task(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			//type
			if(this.PathName.StartsWith("TIPC")) type = "PLC";
			//def
			if(TreeItem.TaskDef != null)
			{
				TaskDefType def = TreeItem.TaskDef;
				// Port 501 gives "NC SAF", port 511 gives "NC SVB", and any other port clears the
				// type. This case applies only to paths starting with "TINC", so it never
				// overrides "PLC".
				if(this.PathName.StartsWith("TINC"))
				{
					if(def.AmsPort == 501) type = "NC SAF";
					else if(def.AmsPort == 511) type = "NC SVB";
					else type = "";
				}

				// Integer division that drops the remainder. For example, a stored 100005 gives
				// 10000.
				cycleTime = def.CycleTime / 10;
				priority = def.Priority;
			}
		}
		#region properties
		public string Type{get{return type;} set{type=value;}}
		public int CycleTime{get{return cycleTime;} set{cycleTime=value;}}
		public int Priority{get{return priority;} set{priority=value;}}
		#endregion
	}
}
