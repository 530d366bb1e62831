/*
 * Reads a runtime callable wrapper's reference count without changing it, by adding one reference
 * and then releasing it again.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Vsx = Microsoft.VisualStudio.Shell.Interop;

namespace Privalix.TwinCAT.XAE.Vsx
{
    public class CRcwRef
    {
        public static object Add(object t)
        {
            // GetIUnknownForObject adds a COM reference that the finally releases, so the only
            // lasting effect is the RCW reference added by GetObjectForIUnknown.
            IntPtr it = Marshal.GetIUnknownForObject(t);
            try
            {
                return Marshal.GetObjectForIUnknown(it);
            }
            finally
            {
                Marshal.Release(it);
            }
        }

        /// <summary>
        /// Example: an RCW at count 2 goes to 3 in Add, and ReleaseComObject returns 2. A null
        /// argument gives -1, a non-COM object -2, and any exception -3.
        /// </summary>
        public static int Get(object t)
        {
            try
            {
                if (t == null)
                {
                     return -1;
                }

                if (!Marshal.IsComObject(t))
                {
                    return -2;
                }

                // here one ref is added
                return Marshal.ReleaseComObject(Add(t));
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("GetRcwRef failed {0}", e.Message));
                return -3;
            }
        }
    }
}
