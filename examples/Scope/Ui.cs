using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Examples.Scope
{
    /// <summary>What the WinForms verbs share: running the message loop for a while, and saving what a window shows.</summary>
    public static class Ui
    {
        /// <summary>Handles window messages until the time is up or the condition holds.</summary>
        public static void Pump(int milliseconds, Func<bool> done = null)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds && (done == null || !done()))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>Saves the part of the screen that the control covers to a PNG file, when a path is given.</summary>
        public static void Save(Control control, string path)
        {
            if (path == null)
                return;
            Rectangle bounds = control.RectangleToScreen(control.ClientRectangle);
            using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                bitmap.Save(path, ImageFormat.Png);
            }
            Console.WriteLine("snapshot: " + path);
        }
    }
}
