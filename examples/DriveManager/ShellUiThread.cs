using System;
using System.Threading;
using System.Windows.Threading;

namespace Examples.DriveManager
{
    /// <summary>
    /// The shell's UI thread while it runs a command: the command's handlers start there and their awaits come back
    /// to it (through the thread's dispatcher, which also runs what other threads hand to the UI). An async handler
    /// tells the thread's synchronization context when it starts and when it has finished; the thread goes on
    /// running the dispatcher until every handler started by the command has finished.
    /// </summary>
    public sealed class ShellUiThread : SynchronizationContext
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private readonly DispatcherFrame frame = new DispatcherFrame();
        private int running;

        /// <summary>Runs the command on this thread and returns its result once its handlers have finished.</summary>
        public static T Run<T>(Func<T> command)
        {
            var ui = new ShellUiThread();
            var previous = Current;
            SetSynchronizationContext(ui);
            try
            {
                T result = command();
                ui.Check();
                Dispatcher.PushFrame(ui.frame);
                return result;
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref running);
            Check();
        }

        /// <summary>Ends the dispatcher's frame, on its thread, once no handler runs (Mono's dispatcher takes a priority first).</summary>
        private void Check() => dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = running > 0));

        public override void Post(SendOrPostCallback d, object state) => dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try { d(state); }
            finally { SetSynchronizationContext(previous); }
        }));

        public override void Send(SendOrPostCallback d, object state) => dispatcher.Invoke(DispatcherPriority.Send, new Action(() => d(state)));
    }
}
