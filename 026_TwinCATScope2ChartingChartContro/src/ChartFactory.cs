using System;

using TwinCAT.Scope2.Charting.ChartingBase;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    public class ChartFactory : ChartFactoryBase
    {
        [DllImport("User32.dll")]
        public static extern int SetThreadDpiAwarenessContext(System.IntPtr dpiContext);
        /// <summary>
        /// Single shared factory instance.
        /// </summary>
        public static readonly ChartFactoryBase Instance = new ChartFactory();


        public override ChartCanvasBase CreateChart(Chart parent)
        {
            // The call is made only where the platform supports thread DPI contexts, as signalled
            // by the base flag.
            if (ChartFactoryBase.SUPPORT_DPIAWARENESSCONTEXT)
            {
                // Windows defines -2 as system aware; it affects windows created afterwards
                // on this thread, so it precedes creating the canvas.
                SetThreadDpiAwarenessContext(new System.IntPtr(-2)); // DPI_AWARENESS_CONTEXT_SYSTEM_AWARE 
            }

            return new DxChartCanvas(parent);
        }


    }
}
