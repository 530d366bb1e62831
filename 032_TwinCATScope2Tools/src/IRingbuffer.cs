/*
 * Describes a ring buffer's size, indices and fill state; only StartIndex is settable.
 */
namespace TwinCAT.Scope2.Tools
{
	public interface IRingbuffer
	{
		long Capacity { get; }
		long StartIndex { get; set; }
		long EndIndex { get; }
		long Count { get; }
		bool Full { get; }
	}
}
