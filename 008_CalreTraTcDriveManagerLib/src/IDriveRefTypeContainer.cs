/*
 * Containers hold child containers of the same interface, forming a tree.
 */
namespace CalreTra.TcDriveManagerLib
{
	using System.Collections.Generic;

	public interface IDriveRefTypeContainer
	{
		List<IDriveRefTypeContainer> ContainerItems { get; }

	}
}
