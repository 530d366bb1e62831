using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using System.Windows.Forms;
using Examples.Scope;
using Privalix.TcDriveManager2.ScopeAdapter;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;

namespace Examples.DriveManager
{
    /// <summary>
    /// Hands a measured loop response to the autotuning Bode plot as the tuning page does, marks its
    /// crossover, prints bandwidth, gain and phase margins, the channels of the plot's Bode chart
    /// with their points, draws the chart to a PNG if one is named and exports the plot.
    /// </summary>
    public class BodePlotVerb : IVerb
    {
        public string Name => "bodeplot";
        public string Usage => "<response.csv (frequency;closed-loop gain dB;phase;open-loop gain dB;phase)> <out.xml> [chart.png]";

        public int Run(string[] args)
        {
            var response = new DMAutotuningBodePlotFrequencyResponseWrapper();
            // Lines starting with '#' are skipped. Every other line needs at least five
            // ';'-separated numbers with '.' decimals, and a blank or shorter line throws.
            foreach (var v in File.ReadAllLines(args[0]).Where(l => !l.StartsWith("#")).Select(l => l.Split(';').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray()))
                response.SetBodePlotFrequencyResponse(v[0], v[1], v[2], v[3], v[4], 0, 0);
            var plot = new AutotuningBodePlotAdapter();
            // The record set is named after the response file without its extension.
            plot.SetBodeRecordSet(response, Path.GetFileNameWithoutExtension(args[0]));
            var c = plot.DetectCharacteristics(0);
            Console.WriteLine("sets: {0}, points: {1}", plot.GetBodeSetCount(), plot.GetAutotuningBodePlotFrequencyResponseWrapper().FrequencyResponse.Count);
            // A bandwidth that was not detected formats as an empty value.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "bandwidth: {0:0.0} Hz", c.Bandwidth));
            // A missing margin is null and prints as "none".
            Console.WriteLine(c.GainMargin == null ? "gain margin: none" : string.Format(CultureInfo.InvariantCulture, "gain margin: {0:0.00} dB (phase {1:0.00} deg)", c.GainMargin.Item1, c.GainMargin.Item2));
            Console.WriteLine(c.PhaseMargin == null ? "phase margin: none" : string.Format(CultureInfo.InvariantCulture, "phase margin: {0:0.00} deg (gain {1:0.00} dB)", c.PhaseMargin.Item1, c.PhaseMargin.Item2));
            // Bandwidth is nullable, so the marker is only added when a bandwidth was detected.
            if (c.Bandwidth != null)
                plot.AddMarker(c.Bandwidth.Value, "Bandwidth");
            // The cast throws if the plot's editor control is not a ScopeProjectPanel.
            var panel = (ScopeProjectPanel)plot.BodeEditorCtrl;
            foreach (var chart in panel.ScopeProject.SubMember.OfType<XYChart>())
                foreach (var group in chart.SubMember.OfType<AxisGroup>())
                    foreach (var channel in group.Channels)
                        Console.WriteLine("{0} {1} / {2}: {3}, colour {4}", chart.Name, group.Name, channel.Name,
                            string.Join(", ", channel.SubMember.OfType<AcquisitionInterpreter>().Select(i => i.Usage + " " + i.Acquisition.Name + " " + ((Sequence)i.Acquisition).SampleCount + " points")), channel.DisplayColor.Name);
            if (args.Length > 2)
                using (var form = new Form { Width = 800, Height = 500, Text = "bodeplot" })
                {
                    // Filling the 800×500 form gives the charts a real size to draw at.
                    panel.Dock = DockStyle.Fill;
                    form.Controls.Add(panel);
                    // The form is shown and pumped before drawing, so the panel is laid out first.
                    form.Show();
                    Ui.Pump(1000);
                    foreach (ChartPanel chart in ScopePanelVerb.All(panel).OfType<ChartPanel>())
                        using (var bitmap = chart.ChartControl.DrawToBitmap())
                        {
                            // Every chart is saved to the same path, so with several charts the
                            // last one drawn is what remains.
                            bitmap.Save(args[2]);
                            Console.WriteLine("drawn " + chart.ModelChart.Name + ": " + ChartControlsVerb.Drawn(bitmap) + " pixels");
                        }
                    // Disposing a form disposes its controls, so the panel is taken out first; the
                    // plot still uses it for the export below.
                    form.Controls.Remove(panel);
                }
            plot.Export(args[1]);
            Console.WriteLine("exported " + args[1]);
            plot.Dispose();
            return 0;
        }
    }
}
