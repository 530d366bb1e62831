using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for CAMConfig.
	/// </summary>
	public class CAMConfig : SmTreeItemTc2
	{
		/// <summary>
		/// Plain wrapper with no extra state.
		/// </summary>
		public CAMConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem) 
			: base(smAccess, smTreeItem)
		{
		}
	}
}
