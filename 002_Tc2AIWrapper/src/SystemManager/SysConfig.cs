/*
 * Represents the system configuration. Its real-time parts are wrapped on demand: AdditionalTasks
 * and RealTimeSetting are each built on first read from the items found at "TIRT" and "TIRS". They
 * are not built from the item passed in, and they are disposed only if they were ever created.
 */
using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for SysConfig.
	/// </summary>
	public class SysConfig : SmTreeItemTc2
	{
		//navigation
		SystemManagerAccess smAccess;

		//members
		RealTimeAdditionalTasks additionTasks;
		RealTimeSetting realTimeSetting;
		public SysConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			// A separate copy is kept because the base class holds its access object privately,
			// while the lazy getters below need it for lookups.
			this.smAccess = smAccess;
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			WriteToOutput(smTreeItem);
		}
		private void WriteToOutput(ITcSmTreeItem2 smTreeItem)
		{
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				WriteToOutput(item);
			}
		}

		public RealTimeAdditionalTasks AdditionalTasks
		{
			get
			{
				// Created once and reused; the lookup runs only on the first read.
				if(additionTasks == null)
					additionTasks = new RealTimeAdditionalTasks(smAccess, smAccess.LookupTreeItem("TIRT"));
				return additionTasks;
			}
		}

		public RealTimeSetting RealTimeSetting
		{
			get
			{
				if(realTimeSetting == null)
					realTimeSetting = new RealTimeSetting(smAccess, smAccess.LookupTreeItem("TIRS"));
				return realTimeSetting;
			}
		}

		public override void Dispose()
		{
			base.Dispose ();
			// The null checks are needed because a getter that was never read leaves its field
			// null.
			if(additionTasks != null)
				additionTasks.Dispose();
			if(realTimeSetting != null)
				realTimeSetting.Dispose();
		}
	}

	public class RealTimeAdditionalTasks : SmTreeItemTc2
	{
		public RealTimeAdditionalTasks(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
		}
	}

	public class RealTimeSetting : SmTreeItemTc2
	{
		public RealTimeSetting(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}
		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			WriteToOutput(smTreeItem);
		}
		private void WriteToOutput(ITcSmTreeItem2 smTreeItem)
		{
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				WriteToOutput(item);
			}
		}
	}
}
