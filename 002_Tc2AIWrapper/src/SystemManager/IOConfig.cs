/*
 * Builds a list of I/O device wrappers when the I/O configuration is constructed and reports which
 * of them take part in any mapping. The device list is read from the tree item looked up by
 * "TIID", not from the item passed to the constructor.
 */
using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for IOConfig.
	/// </summary>
	public class IOConfig : SmTreeItemTc2
	{
		IODeviceCollection devices = new IODeviceCollection();
		public IOConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			InitDevices(smAccess);
		}
		public IODeviceCollection Devices{get{return devices;}}
		private void InitDevices(SystemManagerAccess smAccess)
		{
			devices.Clear();
			// Children are read with get_Child using indexes 1 through ChildCount, so a node with
			// no children leaves the list empty.
			TCatSysManagerLib.ITcSmTreeItem2 subTreeItem = smAccess.LookupTreeItem("TIID");	
			for(int i = 1; i <= subTreeItem.ChildCount; ++i)
			{
				IODevice dev = new IODevice(smAccess, (ITcSmTreeItem2) subTreeItem.get_Child(i));
				devices.Add(dev);
			}
		}

		/// <summary>
		/// Recomputed on every read, so it reflects current links; a device counts when it has at
		/// least one linked variable or at least one linked box.
		/// </summary>
		public IODeviceCollection MappedDevices{get{return GetMappedDevices();}}

		private IODeviceCollection GetMappedDevices()
		{
			IODeviceCollection mDevs = new IODeviceCollection();
			for(int i=0; i<devices.Count; ++i)
			{
				if(devices[i].GetLinkedVariables().Count != 0 || devices[i].GetLinkedBoxes().Count != 0)
			    	mDevs.Add(devices[i]);
			}
			return mDevs;
		}

		public override void Dispose()
		{
			base.Dispose ();
			devices.Dispose();
		}
	}
}
