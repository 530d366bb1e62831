/*
 * Reads and writes the text part of a native OLECMDTEXT structure that arrives only as a raw
 * pointer. GetFlags marshals a copy of the structure to see whether the caller wants a command
 * name or a status string. GetText copies the characters stored in the inline rgwz buffer. SetText
 * writes a shortened, null-terminated string into that buffer and updates cwActual. Writes go to
 * native memory through field offsets, because the marshalled struct is only a local copy.
 */
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CalreTra.TcDriveManager
{
    static class OLECMDTEXT
    {
        public enum OLECMDTEXTF
        {
            OLECMDTEXTF_NONE,
            OLECMDTEXTF_NAME,
            OLECMDTEXTF_STATUS
        }

        public static OLECMDTEXTF GetFlags(IntPtr pCmdTextInt)
        {
            // A null pointer means the caller asked for no text, so there is nothing to read.
            if (pCmdTextInt == IntPtr.Zero)
            {
                return OLECMDTEXTF.OLECMDTEXTF_NONE;
            }

            Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT pCmdText = (Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT)
                Marshal.PtrToStructure(pCmdTextInt, typeof(Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT));

            // NAME is tested before STATUS, so if both bits are set the result is NAME.
            if ((pCmdText.cmdtextf & (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDTEXTF.OLECMDTEXTF_NAME) != 0)
            {
                return OLECMDTEXTF.OLECMDTEXTF_NAME;
            }
            if ((pCmdText.cmdtextf & (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDTEXTF.OLECMDTEXTF_STATUS) != 0)
            {
                return OLECMDTEXTF.OLECMDTEXTF_STATUS;
            }
            return OLECMDTEXTF.OLECMDTEXTF_NONE;
        }

        public static string GetText(IntPtr pCmdTextInt)
        {
            Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT pCmdText = (Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT)
                Marshal.PtrToStructure(pCmdTextInt, typeof(Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT));

            IntPtr p = Marshal.OffsetOf(typeof(Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "rgwz");
            if (pCmdText.cwActual == 0)
            {
                return (string.Empty);
            }
            // cwActual counts the terminating null, which is left out; for example cwActual 6
            // gives 5 characters.
            char[] c = new char[(int)pCmdText.cwActual - 1];
            Marshal.Copy(pCmdTextInt + (int)p, c, 0, c.Length);
            System.Text.StringBuilder sb = new StringBuilder(c.Length);
            sb.Append(c);
            return (sb.ToString());
        }

        public static void SetText(IntPtr pCmdTextInt, string text)
        {
            Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT pCmdText = (Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT)
                Marshal.PtrToStructure(pCmdTextInt, typeof(Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT));

            char[] c = text.ToCharArray();
            IntPtr p = Marshal.OffsetOf(typeof(Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "rgwz");
            IntPtr q = Marshal.OffsetOf(typeof(Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "cwActual");
            // One slot of cwBuf is kept for the terminator; for example cwBuf 4 and "Build" give i
            // = 3, so "Bui" plus '\0' is written and cwActual becomes 4.
            int i = Math.Min((int)pCmdText.cwBuf - 1, c.Length);
            Marshal.Copy(c, 0, pCmdTextInt + (int)p, i);
            Marshal.WriteInt16(pCmdTextInt + (int)p + (i * sizeof(char)), (short)0); // add terminating '\0'
            Marshal.WriteInt32(pCmdTextInt + (int)q, i + 1);                         // +1 for null
        }
    }
}
