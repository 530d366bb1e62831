using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications.ScopeStatistics;

namespace Examples.Scope
{
    /// <summary>
    /// The statistics of a scope configuration; with a PNG path also its three views (general,
    /// graphic settings, targets) in a window, saved as an image.
    /// </summary>
    public class ScopeStatisticsVerb : IVerb
    {
        public string Name => "scopestats";
        public string Usage => "<file.tcscope> [view.png]  (statistics of a scope configuration and its views)";

        public int Run(string[] args)
        {
            // The model reads the configuration itself from the path given.
            var model = new ScopeStatisticsModel(args[0]);
            var g = model.General;
            Console.WriteLine("charts " + g.ChartCount + ", axes " + g.AxisCount + ", channels on/off " + g.ChannelCountEnabled + "/" + g.ChannelCountDisabled
                + " (YT " + g.ChannelCountEnabledYT + "/" + g.ChannelCountDisabledYT + ", XY " + g.ChannelCountEnabledXY + "/" + g.ChannelCountDisabledXY
                + "), cursors X/Y " + g.XCursorCount + "/" + g.YCursorCount + ", triggers " + g.TriggerCount);
            var t = model.Times;
            Console.WriteLine("record time " + t.RecordTime + ", sample times " + t.MinSampleTime + " .. " + t.MaxSampleTime + ", oversampled " + t.Oversamples + ", free " + t.FreeSampleTimes);
            Console.WriteLine("data types: " + Table(model.DataTypes.DataTypes) + " (" + model.DataTypes.TotalCollectedVariables + " of " + model.DataTypes.TotalVariables + " collected)");
            // There is one line per sample time, with that time's data type table and its total.
            foreach (IDetailedInfos d in model.Details.DataTypeInfos)
                Console.WriteLine("  at " + d.SampleTime + ": " + Table(d.DataTypes) + " total " + d.Total);
            Console.WriteLine("sizes: config " + model.DataSize.ConfigDataSize + ", stream " + model.DataSize.DataStream + ", memory " + model.DataSize.MemorySize);
            foreach (ITargetInfos target in model.Targets.TargetInformation)
                Console.WriteLine("target " + target.AMSNetId + ":" + target.TargetPort + " " + target.Device + ", records " + target.Records + ", task " + target.TaskSampleTime + ", types " + Table(target.DataTypes));
            foreach (ITriggerInfos trigger in model.Trigger.TriggerInformation)
                Console.WriteLine("trigger " + trigger.TriggerGroup + ": " + trigger.TriggerChannel + " " + trigger.ReleaseEdge + " " + trigger.Threshold + " -> " + trigger.TriggerAction);
            var gs = model.GraphicSettings;
            Console.WriteLine("graphic " + gs.GraphicLib + ", line width " + gs.MinLineWidth + ".." + gs.MaxLineWidth + ", marks on/auto/off " + gs.EnabledMarks + "/" + gs.AutoMarks + "/" + gs.DisabledMarks);
            // The window is only created when a PNG path is given; otherwise the verb stays
            // console-only.
            if (args.Length > 1)
                SaveViews(model, args[1]);
            return 0;
        }

        /// <summary>
        /// Only columns 0 and 1 of each row are printed; further columns are ignored. A table with
        /// no rows gives an empty string.
        /// </summary>
        private static string Table(object[,] table)
        {
            return string.Join(", ", Enumerable.Range(0, table.GetLength(0)).Select(i => table[i, 0] + " " + table[i, 1]));
        }

        /// <summary>Shows the three views side by side and saves the window as an image.</summary>
        private static void SaveViews(ScopeStatisticsModel model, string png)
        {
            // Three 310-pixel views with FlowLayoutPanel's default 3-pixel margins need 3 × 316 =
            // 948 pixels, which fits in 960. The views are 300 high plus margins, which fits in
            // 320.
            using (var form = new Form { Text = "Scope statistics", ClientSize = new Size(960, 320) })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
                var general = new General { Size = new Size(310, 300) };
                var graphic = new Graphic { Size = new Size(310, 300) };
                var targets = new Targets { Size = new Size(310, 300) };
                panel.Controls.AddRange(new Control[] { general, graphic, targets });
                form.Controls.Add(panel);
                form.Show();
                general.GeneralValue = model.General;
                graphic.GraphicValue = model.GraphicSettings;
                targets.TargetValue = model.Targets;
                // Messages are pumped for about 400 ms (20 × 20 ms) so that the views have painted
                // before the screen is copied.
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                // The window as it is on the screen (the X display under Xvfb).
                using (var bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                        graphics.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, form.ClientSize);
                    // The file is always written as PNG, whatever its extension.
                    bitmap.Save(png, ImageFormat.Png);
                }
                Console.WriteLine("views saved to " + png);
            }
        }
    }
}
