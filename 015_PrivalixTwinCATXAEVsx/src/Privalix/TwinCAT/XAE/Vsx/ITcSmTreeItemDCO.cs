/*
 * Wraps an ITcSmTreeItem COM pointer in the disposable base wrapper, passing TraceCCW to the base
 * constructor.
 */
namespace Privalix.TwinCAT.XAE.Vsx 
{
	//------------------------------------------------------------------------
	// COM Wrapper around TwinCAT interface
	public class ITcSmTreeItemDCO : CDisposableComObj<TCatSysManagerLib.ITcSmTreeItem>
	{
		public	ITcSmTreeItemDCO(TCatSysManagerLib.ITcSmTreeItem ip) : base(global::TwinCAT.XAE.VsxLibModule.TraceCCW, ip)
		{
		}

	}


}
