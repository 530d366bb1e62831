/*
 * Bit flags for a command's status that can be combined, where zero means not supported.
 */
using System;

namespace Microsoft.VisualStudio.Project
{
	/// <summary>
	/// VsCommandStatus constants
	/// </summary>
	[Flags]
	public enum QueryStatusResult
	{
		NOTSUPPORTED = 0,
		SUPPORTED = 1, 
		ENABLED = 2,
		LATCHED = 4,
		NINCHED = 8,
		INVISIBLE = 16
	}
}
