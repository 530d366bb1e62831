/*
 * Runs a WorkDelegate on the thread pool under a fresh CancellationTokenSource for each DoWork
 * call. Cancel signals that source only while a run is in progress. Any exception from the work is
 * caught and dropped, and afterwards the source is disposed and cleared, so Cancel before or after
 * a run does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TwinCAT.Scope2.Tools
{
    public class ProgressWindowWorkVM : ProgressWindowVMBase
    {
        #region Fields
        private CancellationTokenSource tokenSource;
        private readonly ProgressWindow.WorkDelegate work;
        #endregion // Fields

        #region Constructor
        public ProgressWindowWorkVM(string title, ProgressWindow.WorkDelegate work)
        {
            this.Title = title;
            this.work = work;
        }
        #endregion // Constructor
        #region Methods

        public override void Cancel()
        {
            tokenSource?.Cancel();
        }

        public override async Task DoWork()
        {
            try
            {
                // The source is created here rather than in the constructor so each run gets an
                // unsignalled token.
                tokenSource = new CancellationTokenSource();
                await Task.Run(new Action(_DoWork));
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {

                // The field is cleared before Dispose, so a later Cancel sees null instead of a
                // disposed source.
                var currentSource = tokenSource;
                tokenSource = null;
                currentSource.Dispose();
            }
        }

        private void _DoWork()
        {
            // This runs on a pool thread, and the delegate must check the token for cancellation
            // to stop it.
            work(this, tokenSource.Token);
        }
        #endregion
    }
}
