using System.Threading;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The delegate to handle any events posted by the Thread pool.
	/// </summary>
	public delegate void ThreadPoolEventHandler(object data, StatusCode error);
}
