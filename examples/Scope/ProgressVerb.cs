using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.BaseUI;
using TwinCAT.PlugInFramework;

namespace Examples.Scope
{
    /// <summary>
    /// Loads the progress services into the plug-in container, runs the named steps (name:share in percent)
    /// under the progress splash and then on a background worker whose progress bars and status label show
    /// the main progress.
    /// </summary>
    public class ProgressVerb : IVerb
    {
        public string Name => "progress";
        public string Usage => "<step:percent>... [snapshot.png]  (e.g. Load:40 Check:60)";

        public int Run(string[] args)
        {
            // The last argument ending in .png is the snapshot. Every other argument must be
            // step:percent, or parsing throws.
            string shot = args.LastOrDefault(a => a.EndsWith(".png", StringComparison.OrdinalIgnoreCase));
            // Invariant culture makes "40.5" parse the same under every locale.
            var steps = args.Where(a => a != shot).Select(a => a.Split(':')).Select(p => Tuple.Create(p[0], double.Parse(p[1], CultureInfo.InvariantCulture))).ToList();
            ServiceContainer container = ServiceContainer.Current;
            // The container must be composed and connected before the singleton progress service
            // is taken below.
            container.Compose(typeof(ProgressSplashService).Assembly);
            container.Connect(null);
            Console.WriteLine("plug-ins: " + string.Join(", ", container.PlugIns.Select(p => p.PlugInName)));

            // The form is made first: under Mono the UI synchronization context belongs to the first UI thread.
            var form = new Form { Text = "Progress", Width = 400, Height = 120 };
            var worker = new ProgressBackgroundWorker(SingletonPlugIn<MainProgressService>.Instance);
            var bar = new ProgressProviderBar { ProgressProvider = worker, Dock = DockStyle.Top };
            var strip = new StatusStrip();
            var stripBar = new ToolStripProgressProviderBar { ProgressProvider = worker };
            var label = new ToolStripStatusProviderLabel { ProgressProvider = worker };
            strip.Items.AddRange(new ToolStripItem[] { label, stripBar });
            form.Controls.Add(bar);
            form.Controls.Add(strip);
            form.Show();
            // The splash is disposed before the worker starts, so the two do not report at the
            // same time.
            using (var splash = new ProgressSplash())
            {
                foreach (var step in steps)
                    splash.GetSubProgress(step.Item2).SetProgress(100, step.Item1);
                Console.WriteLine("splash shown: {0}, progress: {1} %, status: '{2}'", splash.IsUsed, splash.ProgressPercentage, splash.Status);
            }

            // All steps but the last complete, and the last gets the remaining share at 50 %. With
            // no steps, Last throws here and the error arrives in RunWorkerCompleted.
            worker.DoWork += (s, e) =>
            {
                foreach (var step in steps.Take(steps.Count - 1))
                    worker.GetSubProgress(step.Item2).SetProgress(100, step.Item1);
                worker.GetAvailableSubProgress().SetProgress(50, steps.Last().Item1);
            };
            worker.RunWorkerCompleted += (s, e) => { if (e.Error != null) Console.WriteLine("error: " + e.Error); };
            var seen = new System.Collections.Generic.List<double>();
            // ProgressChanged and RunWorkerCompleted come back through the UI message loop, which
            // is why the pumping below is needed before reading results.
            worker.ProgressChanged += (s, e) => seen.Add(e.ProgressPercentage);
            worker.RunWorkerAsync();
            // Waits up to five seconds for the worker, then pumps a further 200 ms so queued
            // progress events and painting run before values are read.
            Ui.Pump(5000, () => !worker.IsBusy);
            Ui.Pump(200);
            Console.WriteLine("worker progress: " + string.Join(" ", seen));
            Console.WriteLine("main progress: {0} %, bar: {1}, status bar: {2}, status: '{3}'", SingletonPlugIn<MainProgressService>.Instance.ProgressPercentage, bar.Value, stripBar.Value, label.Text);
            Ui.Save(form, shot);
            form.Close();
            Console.WriteLine("shut down: " + container.Shutdown(ShutdownReason.ApplicationExit, null));
            return 0;
        }
    }
}
