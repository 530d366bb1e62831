/*
 * An extension method that climbs the Parent chain from a drive-tree node to the nearest
 * TcDMDrive, counting the node itself. It returns null when none is found or the node is null.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerLib
{
	public static class IDriveTreeHelper
	{
		public static TcDMDrive GetRootDMDrive(this IDriveTree idrvTree)
		{
			var d = idrvTree;
			while (d != null)
			{
				if (d is TcDMDrive)
					break;
				d = d.Parent;
			}
			return d is TcDMDrive ? d as TcDMDrive : null;
		}
	}
}
