using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.FilterDesigner;

namespace Examples.Scope
{
    /// <summary>
    /// The Filter Designer's editor in a window: a project with one plot holding the filter sets designed from
    /// the arguments ("name,type,order,cut-off,sample rate[,bandwidth[,ripple]]"), shown with gain and phase
    /// charts and the cut-off cursors, saved as a PNG.
    /// </summary>
    public class FilterPlotVerb : IVerb
    {
        public string Name => "filter-plot";
        public string Usage => "<out.png> <normalized|dB> <Butterworth,LowPass,4,100,1000>...";

        public int Run(string[] args)
        {
            using (var project = new FilterDesignerProject())
            using (var window = new Form { ClientSize = new Size(900, 650), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var plot = new FilterDesignerPlot();
                project.AddMember(plot);
                plot.MagnitudeMode = (EMagnitudeMode)Enum.Parse(typeof(EMagnitudeMode), args[1]);
                foreach (string design in args.Skip(2))
                {
                    // Field 1 of the design is the filter type and field 3 the cut-off.
                    // "Butterworth,LowPass,4,100,1000" is titled "LowPass 100 Hz".
                    FilterDesignerFilterSet set = FilterDesignVerb.Design(design.Split(','));
                    set.Title = design.Split(',')[1] + " " + design.Split(',')[3] + " Hz";
                    set.CursorVisibility = ECursorVisibility.All;
                    plot.AddMember(set);
                }
                var editor = new FilterDesignerEditorControl(project) { Dock = DockStyle.Fill };
                window.Controls.Add(editor);
                window.Show();
                // The message loop is pumped for about 250 ms so the editor can lay out and paint
                // before it is captured.
                for (int i = 0; i < 5; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                using (Bitmap bitmap = Render(window))
                    bitmap.Save(args[0], ImageFormat.Png);
                Console.WriteLine(args[0]);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "plot {0}: {1} .. {2} Hz, {3}", plot.Title, plot.FreqRange.Min.ExplicitDouble, plot.FreqRange.Max.ExplicitDouble, plot.MagnitudeMode));
                // Only filter sets are listed. Other sub-members of the plot are skipped.
                foreach (FilterDesignerFilterSet set in plot.SubMember.OfType<FilterDesignerFilterSet>())
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} points, gain at {2} Hz {3:F3} dB", set.Title, set.Values.Count, set.CutOff, FilterDesignVerb.GainDb(set, set.CutOff)));
                window.Close();
            }
            return 0;
        }

        /// <summary>The window's client area with every visible control drawn at its place.</summary>
        public static Bitmap Render(Control root)
        {
            // Bitmap throws on a zero width or height, so the root needs a non-empty client area.
            var bitmap = new Bitmap(root.ClientSize.Width, root.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(root.BackColor);
                Draw(g, root, Point.Empty);
            }
            return bitmap;
        }

        private static void Draw(Graphics g, Control parent, Point origin)
        {
            // The Controls collection runs front to back in z-order. Reversed, the back-most
            // control is drawn first and the front-most ends up on top.
            foreach (Control child in parent.Controls.Cast<Control>().Reverse())
            {
                // Hidden or zero-sized controls are skipped together with their children. A
                // zero-sized Bitmap would throw.
                if (!child.Visible || child.Width <= 0 || child.Height <= 0)
                    continue;
                var at = new Point(origin.X + child.Left, origin.Y + child.Top);
                using (var part = new Bitmap(child.Width, child.Height))
                {
                    child.DrawToBitmap(part, new Rectangle(0, 0, child.Width, child.Height));
                    g.DrawImage(part, at);
                }
                // Children are drawn over their parent at positions offset by the parent's place
                // in the root.
                Draw(g, child, at);
            }
        }
    }
}
