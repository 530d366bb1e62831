/*
 * Imports the Win32 SetCapture call so that a window handle can take the mouse capture.
 */
using System;


namespace TwinCAT.Scope2.Charting.ChartingBase {
	public static class MouseCaptureHelper {
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern IntPtr SetCapture(IntPtr hWnd); 
	}
}
