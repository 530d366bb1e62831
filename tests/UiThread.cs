using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Runs every test body that creates windows on one long-lived thread, as a WinForms program does:
    /// Mono's X11 driver does not take windows from changing threads, and its WinForms synchronization
    /// context posts to the thread that first created a control. So this thread creates one before any
    /// test does, and no test creates a control on another thread (a splash makes its own).
    /// </summary>
    internal static class UiThread
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static UiThread()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in Work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "test windows" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
