using System;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Each chart type of the model, with an axis group, through ChartControlFactory, shown in a
    /// window and drawn to a bitmap; prints the presenter, the bitmap size and how many pixels
    /// differ from the top left one.
    /// </summary>
    public class ChartControlsVerb : IVerb
    {
        public string Name => "chartcontrols";
        public string Usage => "[out dir]  (YT, XY, array bar, digital, bar, fusion and XYZ charts through the chart control factory)";

        public int Run(string[] args)
        {
            var charts = new Chart[] { new YTChart(), new XYChart(), new ArrayBarChart(), new DigitalChart(), new BarChart(), new TwinCAT.Analytics.DataScout.YIFusionChart(), new XYZChart() };
            foreach (Chart chart in charts)
            {
                chart.AddMember(chart is TwinCAT.Analytics.DataScout.YIFusionChart ? new TwinCAT.Analytics.DataScout.FusionAxisGroup() : new AxisGroup());
                chart.Validate();
                ChartControlBase control = ChartControlFactory.GetChartControl(chart, GraphicLibrary.GDI);
                control.Chart = chart;
                using (var form = new Form { Width = 640, Height = 400, Text = chart.GetType().Name })
                {
                    control.UserControl.Dock = DockStyle.Fill;
                    form.Controls.Add(control.UserControl);
                    form.Show();
                    Ui.Pump(300);
                    using (Bitmap bitmap = control.DrawToBitmap())
                    {
                        Console.WriteLine(chart.GetType().Name + ": " + control.GetType().Name + ", " + bitmap.Width + "x" + bitmap.Height + ", " + Drawn(bitmap) + " pixels drawn");
                        if (args.Length > 0)
                            bitmap.Save(System.IO.Path.Combine(args[0], chart.GetType().Name + ".png"));
                    }
                    form.Controls.Remove(control.UserControl);
                }
            }
            return 0;
        }

        /// <summary>The pixels whose colour differs from the top left one.</summary>
        public static int Drawn(Bitmap bitmap)
        {
            Color background = bitmap.GetPixel(0, 0);
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y) != background)
                        count++;
            return count;
        }
    }
}
