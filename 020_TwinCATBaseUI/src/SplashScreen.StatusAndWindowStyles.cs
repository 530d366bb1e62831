using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using TwinCAT.BaseUI;



namespace TwinCAT.BaseUI
{
    /// <summary>
    /// Status of the splash screen.
    /// </summary>
    public enum SplashStatus
    {
        /// <summary>
        /// The splash screen is closed.
        /// </summary>
        Closed = 0,
        /// <summary>
        /// The splash screen is opening.
        /// </summary>
        Opening = 1,
        /// <summary>
        /// The splash screen is open.
        /// </summary>
        Opened = 2,
        /// <summary>
        /// The splash screen is closing.
        /// </summary>
        Closing = 3
    }
    
    

}



namespace Win32
{
    /// <summary>
    /// Win32 extended window style bits, combined with bitwise OR; e.g. WS_EX_LAYERED |
    /// WS_EX_TOOLWINDOW = 0x00080080.
    /// </summary>
    public enum ExtendedWindowStyles
    {
        WS_EX_TOOLWINDOW = 0x00000080,
        /// <summary>
        /// Layered windows can be drawn with a per-window alpha value.
        /// </summary>
        WS_EX_LAYERED = 0x00080000,
        WS_EX_TRANSPARENT = 0x00000020,
        WS_EX_NOACTIVATE = 0x08000000
    }
    
}
