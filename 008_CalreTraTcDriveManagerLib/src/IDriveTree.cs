/*
 * Tree nodes link upward through a settable Parent of the same type.
 */
namespace CalreTra.TcDriveManagerLib
{
	public interface IDriveTree
	{
		IDriveTree Parent { get; set; }
	}
}
