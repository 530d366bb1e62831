namespace TwinCAT.BaseUI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Win32 SCROLLINFO structure passed to user32 GetScrollInfo and SetScrollInfo: cbSize
    /// and fMask say which of the other fields are read or written.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScrollInfoStruct
    {
        public int cbSize;
        public int fMask;
        public int nMin;
        public int nMax;
        public int nPage;
        public int nPos;
        public int nTrackPos;
    }
}
