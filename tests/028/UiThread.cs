using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

namespace Tests.Charting
{
    /// <summary>
    /// Runs test bodies that create windows on one long-lived thread, as a WinForms program
    /// does; Mono's X11 driver does not take windows from changing threads.
    /// </summary>
    internal static class UiThread
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        private static readonly Thread Thread;

        static UiThread()
        {
            Thread = new Thread(() =>
            {
                foreach (Action action in Work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "test windows" };
            Thread.SetApartmentState(ApartmentState.STA);
            Thread.Start();
        }

        /// <summary>
        /// Ends the thread once the window tests are done, before the test host shuts down.
        /// </summary>
        public static void Stop()
        {
            Work.CompleteAdding();
            Thread.Join();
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

    [CollectionDefinition("Windows")]
    public class WindowsCollection : ICollectionFixture<WindowsFixture>
    {
    }

    public class WindowsFixture : IDisposable
    {
        public void Dispose()
        {
            UiThread.Stop();
        }
    }
}
