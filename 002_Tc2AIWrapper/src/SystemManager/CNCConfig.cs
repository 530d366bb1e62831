using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for CNCConfig.
	/// </summary>
	public class CNCConfig : SmTreeItemTc2
	{
		/// <summary>
		/// Plain wrapper with no extra state.
		/// </summary>
		public CNCConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem) 
			: base(smAccess, smTreeItem)
		{
		}
	}
}
