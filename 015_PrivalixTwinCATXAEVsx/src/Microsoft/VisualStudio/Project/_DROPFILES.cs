using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Defines a structure that is equivalent to the Win32 API DROPFILES structure and serves a similar purpose
    /// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct _DROPFILES
	{
		/// <summary>
		/// Sequential layout mirrors Win32 DROPFILES. pFiles is the byte offset to the file list,
		/// and a nonzero fWide marks wide-character names.
		/// </summary>
		public Int32 pFiles;
		public Int32 X;
		public Int32 Y;
		public Int32 fNC;
		public Int32 fWide;
	}
}
