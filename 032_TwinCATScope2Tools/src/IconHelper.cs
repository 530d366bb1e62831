using System;
using System.Runtime.InteropServices;

namespace TwinCAT.Scope2.Tools
{
    public static class IconHelper
    {
        /// <summary>Frees the icon handle that Icon.FromHandle(Bitmap.GetHicon()) leaves open.</summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
