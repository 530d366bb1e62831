using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;
using GdiChartFactory = TwinCAT.Scope2.Charting.ChartControlLib_GDI.ChartFactory;

namespace Examples.Scope
{
    /// <summary>
    /// The host's part for the chart verbs: a window with a chart control, one chart on the GDI
    /// canvas with an X and a Y axis, the columns of a CSV, and the rendered window as a PNG.
    /// </summary>
    public class ChartHost : IDisposable
    {
        public Form Window { get; private set; }
        public ChartControl Control { get; private set; }
        public Chart Chart { get; private set; }
        public Axis XAxis { get { return Chart.XAxes[0]; } }
        public Axis YAxis { get { return Chart.YAxes[0]; } }

        public ChartHost(int width = 800, int height = 500, ChartFactoryBase factory = null)
        {
            Window = new Form { ClientSize = new Size(width, height), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            Control = new ChartControl { Dock = DockStyle.Fill, BackColor = Color.White };
            Window.Controls.Add(Control);
            Chart = new Chart(Control, factory ?? GdiChartFactory.Instance);
            Chart.XAxes.Add(new Axis(Orientation.Horizontal));
            Chart.YAxes.Add(new Axis(Orientation.Vertical));
            XAxis.Autoscale = true;
            YAxis.Autoscale = true;
            Chart.Canvas.BackColor = Color.White;
            Control.Charts.Add(Chart);
            Window.Show();
            Refresh();
        }

        /// <summary>
        /// Reads a CSV with a header line, ';' separated and '.' as decimal mark: the header names
        /// and one array of values per column.
        /// </summary>
        public static double[][] ReadColumns(string path, out string[] names)
        {
            string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
            names = lines[0].Split(';');
            double[][] rows = lines.Skip(1).Select(l => l.Split(';').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            return Enumerable.Range(0, names.Length).Select(c => rows.Select(r => r[c]).ToArray()).ToArray();
        }

        public Graph<double, double> AddGraph(double[] x, double[] y, SeriesTypes type, Color color)
        {
            var graph = (Graph<double, double>)Chart.AddGraph<double, double>(XAxis, YAxis);
            graph.SeriesType = type;
            graph.Color = color;
            graph.FillColor = Color.FromArgb(80, color);
            graph.AddRange(x, y);
            return graph;
        }

        /// <summary>
        /// Lets the window process its messages and the control determine scales and layout.
        /// </summary>
        public void Refresh()
        {
            Application.DoEvents();
            Control.ForceDetermin();
            Application.DoEvents();
        }

        public Bitmap Render()
        {
            Refresh();
            var bitmap = new Bitmap(Control.Width, Control.Height);
            Control.DrawToBitmap(bitmap, new Rectangle(0, 0, Control.Width, Control.Height));
            // The canvases are child controls; each is drawn onto the picture at its place.
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                foreach (System.Windows.Forms.Control child in Control.Controls)
                {
                    if (!child.Visible || child.Width <= 0 || child.Height <= 0)
                        continue;
                    using (var part = new Bitmap(child.Width, child.Height))
                    {
                        child.DrawToBitmap(part, new Rectangle(0, 0, child.Width, child.Height));
                        g.DrawImage(part, child.Location);
                    }
                }
            }
            return bitmap;
        }

        public void SavePng(string path)
        {
            using (Bitmap bitmap = Render())
                bitmap.Save(path, ImageFormat.Png);
        }

        public void Dispose()
        {
            Window.Close();
            Window.Dispose();
        }
    }
}
