using System.Collections.Generic;
using System.Threading;
using Examples.Scope;
using TwinCAT.BaseUI;
using TwinCAT.Core;
using TwinCAT.PlugInFramework;
using Xunit;

namespace Tests.BaseUI
{
    [Collection("BaseUI")]
    public class ProgressTests
    {
        [Fact]
        public void ProgressSplashDrivesTheRegisteredSplashService()
        {
            UiThread.Run(() =>
            {
                IPlugIn service;
                // The splash service must already be registered; the cast relies on that plug-in
                // being a ProgressSplashService.
                Assert.True(ServiceContainer.TryGetService(ProgressSplashService.ServiceName, out service));
                var splashService = (ProgressSplashService)service;
                using (var splash = new ProgressSplash())
                {
                    Assert.True(splashService.IsUsed);
                    // The first sub-progress takes 40 % of the whole, so 100 % of it gives 40. The
                    // available one covers the other 60 %, and 50 % of that adds 30, for 70.
                    // Status is the last one set.
                    splash.GetSubProgress(40).SetProgress(100, "Load");
                    splash.GetAvailableSubProgress().SetProgress(50, "Check");
                    Assert.Equal(70, splashService.ProgressPercentage);
                    Assert.Equal("Check", splashService.Status);
                    Assert.Equal(70, SplashScreen.Progress);
                }
                // Disposing the splash releases the service.
                Assert.False(splashService.IsUsed);
                // Pump until the splash screen is gone, so the next test does not start with one
                // open.
                Ui.Pump(3000, () => !SplashScreen.IsUsed);
            });
        }

        [Fact]
        public void HideProgressSplashHidesTheSplashUntilItIsDisposed()
        {
            UiThread.Run(() =>
            {
                IPlugIn service;
                ServiceContainer.TryGetService(ProgressSplashService.ServiceName, out service);
                using (new ProgressSplash())
                {
                    using (new HideProgressSplash())
                    {
                        // While hidden, a nested ProgressSplash does not bring the service back.
                        Assert.False(((ProgressSplashService)service).IsUsed);
                        using (new ProgressSplash())
                            Assert.False(((ProgressSplashService)service).IsUsed);
                    }
                    // Disposing the hider makes the outer splash used again.
                    Assert.True(((ProgressSplashService)service).IsUsed);
                }
                Assert.False(((ProgressSplashService)service).IsUsed);
                Ui.Pump(3000, () => !SplashScreen.IsUsed);
            });
        }

        [Fact]
        public void WorkerMapsSubProgressOntoTheMainProgressAndTheBar()
        {
            UiThread.Run(() =>
            {
                // The worker takes the UI thread's WinForms context, as in a host that made its window first.
                var main = new ProgressIndicator();
                var worker = new ProgressBackgroundWorker(main);
                var seen = new List<double>();
                var statuses = new List<string>();
                // These events and RunWorkerCompleted arrive on this thread, so they need the
                // message pump below; blocking on the event instead would keep them from ever
                // being delivered.
                worker.ProgressChanged += (s, e) => seen.Add(e.ProgressPercentage);
                worker.StatusChanged += (s, e) => statuses.Add(e.Status);
                var form = new System.Windows.Forms.Form();
                var bar = new ProgressProviderBar(main);
                form.Controls.Add(bar);
                form.Show();
                var done = new ManualResetEvent(false);
                worker.DoWork += (s, e) =>
                {
                    worker.GetSubProgress(40).SetProgress(100, "Load");
                    worker.GetAvailableSubProgress().SetProgress(50, "Check");
                };
                worker.RunWorkerCompleted += (s, e) => done.Set();
                worker.RunWorkerAsync();
                Ui.Pump(20000, () => done.WaitOne(0));
                Assert.True(done.WaitOne(0));
                // 40 after "Load", 70 after "Check", then 100 at completion, which adds no status
                // of its own.
                Assert.Equal(new double[] { 40, 70, 100 }, seen);
                Assert.Equal(new[] { "Load", "Check" }, statuses);
                // The bar follows the main indicator to 100.
                Assert.Equal(100, bar.Value);
                form.Close();
            });
        }
    }
}
