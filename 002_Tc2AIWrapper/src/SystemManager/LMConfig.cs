using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for LMConfig.
	/// </summary>
	public class LMConfig : SoftwareDevice
	{
		/// <summary>
		/// No behaviour beyond SoftwareDevice; its address and task list stay empty.
		/// </summary>
		public LMConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem) 
			: base(smAccess, smTreeItem)
		{

		}
	}
}
