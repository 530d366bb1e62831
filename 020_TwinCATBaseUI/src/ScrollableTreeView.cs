/*
 * A TreeView that reports its vertical scroll state through a Scroll event and can be moved to a
 * given scroll position. After the base window procedure handles vertical-scroll, set-scroll-info
 * or mouse-wheel messages, and after each key press, it reads SCROLLINFO with GetScrollInfo and
 * passes it in a ScrollEventArgs. ScrollToPosition applies such a structure only when its position
 * differs from the current one.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TwinCAT.BaseUI
{                    
    /// <summary>
    /// Declared in this namespace, so within it this name and ScrollEventArgs refer to these types
    /// rather than to the System.Windows.Forms types of the same names.
    /// </summary>
    public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

    /// <summary>
    /// A slightly more featured tree control than the one that comes
    /// with .net.
    /// 
    /// <remarks>
    /// ScrollableTreeView.cs
    ///   implements the treeView inside a frame. It also make it
    ///   possible to be notified of scroll events.
    /// </remarks>
    /// </summary>
    /// 
    public class ScrollableTreeView : TreeView
    {

        internal sealed class NativeMethods
        {
            // Constants for Windows messages
            public const int SBM_SETSCROLLINFO = 233;
            public const int WM_VSCROLL = 277;
            public const int WM_MOUSEWHEEL = 522;
            // Constants for the scroll wheel
            public const int SB_VERT = 1;
            public const int SB_THUMBTRACK = 5;
            // Constants for the SCROLLINFO structure
            public const int SIF_TRACKPOS = 16;
            public const int SIF_RANGE = 1;
            public const int SIF_POS = 4;
            public const int SIF_PAGE = 2;
            /// <summary>
            /// The four flags combine as 16|1|4|2 = 23, asking for range, page, position and track
            /// position together.
            /// </summary>
            public const int SIF_ALL = SIF_TRACKPOS | SIF_RANGE | SIF_POS | SIF_PAGE;

            // API Functions to get and set the scroll info
            [DllImport("user32.dll", EntryPoint = "GetScrollInfo", SetLastError = true)]
            internal static extern int GetScrollInfo(IntPtr hWnd, int n,
               ref ScrollInfoStruct lpScrollInfo);

            [DllImport("user32.dll", EntryPoint = "SetScrollInfo")]
            internal static extern int SetScrollInfo(int hWnd, int n,
               [MarshalAs(UnmanagedType.Struct)] ref ScrollInfoStruct lpcScrollInfo, bool b);

            [DllImport("user32.dll", EntryPoint = "SendMessageA")]
            internal static extern int SendMessageLong(int hwnd,uint wMsg,int wParam,int lParam);
        }


        public event ScrollEventHandler Scroll;

        protected virtual void OnScroll(ScrollEventArgs e)
        {
            if( Scroll != null )
            {
                Scroll(this,e);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base procedure runs first, so the scroll info read afterwards already reflects
            // the new position.
            base.WndProc(ref m);

            if (m.Msg == NativeMethods.WM_VSCROLL
                 || m.Msg == NativeMethods.SBM_SETSCROLLINFO
                 || m.Msg == NativeMethods.WM_MOUSEWHEEL
                )
            {
                RaiseScrollEvent(m.HWnd);
            }
        }

		protected override void OnKeyDown ( KeyEventArgs e ) 
		{
			base.OnKeyDown (e);

            // The scroll state is reported after every key, whether or not the key moved the view.
            RaiseScrollEvent(this.Handle);
		}

        private void RaiseScrollEvent(IntPtr handle)
        {
            ScrollInfoStruct scrollInfo = new ScrollInfoStruct(); 
            scrollInfo.fMask = NativeMethods.SIF_ALL;
            // cbSize must hold the marshalled size of the structure for the native call to fill
            // it.
            scrollInfo.cbSize = Marshal.SizeOf(scrollInfo);

            NativeMethods.GetScrollInfo(handle,NativeMethods.SB_VERT, ref scrollInfo);

            ScrollEventArgs e = new ScrollEventArgs();
            e.ScrollInfo = scrollInfo;
            OnScroll (e);
        }


        public void ScrollToPosition(ScrollInfoStruct scrollInfo)
        {
            ScrollInfoStruct myScrollInfo = new ScrollInfoStruct(); 
            myScrollInfo.fMask = NativeMethods.SIF_ALL;
            myScrollInfo.cbSize = Marshal.SizeOf(scrollInfo);
            
            NativeMethods.GetScrollInfo(this.Handle,NativeMethods.SB_VERT, ref myScrollInfo);
            // Equal positions are skipped, because the WM_VSCROLL sent below passes through
            // WndProc and would raise Scroll again.
            if( myScrollInfo.nPos != scrollInfo.nPos)
            {
                // SetScrollInfo updates the scroll bar; the WM_VSCROLL message that follows makes
                // the tree scroll its contents.
                NativeMethods.SetScrollInfo(this.Handle.ToInt32(),NativeMethods.SB_VERT, ref scrollInfo, true);
                // wParam holds the request code in the low word and the position in the high word.
                // For nPos 7 it is 5 + 0x10000*7 = 458757, which is 0x70005.
                NativeMethods.SendMessageLong(this.Handle.ToInt32(), NativeMethods.WM_VSCROLL, NativeMethods.SB_THUMBTRACK + 0x10000 * scrollInfo.nPos ,0);
            }  
        }
      
    }

    /// <summary>
    /// Carries the vertical scroll info read by RaiseScrollEvent. It can be passed to another
    /// view's ScrollToPosition.
    /// </summary>
    public class ScrollEventArgs:EventArgs
    {
        private ScrollInfoStruct _scrollInfo;

        public ScrollEventArgs()
        {

        }

        public  ScrollInfoStruct ScrollInfo
        {
            get
            {
                return _scrollInfo;
            }
            set
            {
                _scrollInfo = value;
            }
        }

    }
}
