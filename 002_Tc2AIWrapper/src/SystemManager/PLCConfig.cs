/*
 * Wraps every direct child of the PLC configuration item as a Plc, without checking the child's
 * type, and owns the resulting list. Disposing the config releases its own COM item first, then
 * disposes each Plc.
 */
using TCatSysManagerLib;
using System.Xml.Serialization;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for PLCConfig.
	/// </summary>
	public class PLCConfig : SmTreeItemTc2
	{
		PlcCollection plcs = new PlcCollection();
		public PLCConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			//init plcs
			foreach (ITcSmTreeItem2 plc in smTreeItem)
			{
				// A Plc reads its XML definition and its tasks while it is being constructed, so a
				// large project makes this loop the costly step.
				plcs.Add(new Plc(smAccess, plc));
			}
		}

		#region properties
		public PlcCollection PLCs
		{
			get{return plcs;}
		}
		#endregion
		
		public override void Dispose()
		{
			base.Dispose ();
			plcs.Dispose();
		}
	}
}
