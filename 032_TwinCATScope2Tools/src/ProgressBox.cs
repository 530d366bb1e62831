using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Modal progress window of WinForms hosts: runs a work on a background worker, shows the
    /// progress it reports and lets the user cancel it.
    /// </summary>
    public class ProgressBox : Form
    {
        /// <summary>
        /// The work reports progress through the worker, checks its CancellationPending and sets
        /// e.Cancel when it stops early; it returns whether it succeeded.
        /// </summary>
        public delegate bool WorkDelegate(BackgroundWorker worker, DoWorkEventArgs e);

        private readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private readonly ProgressBar progressBar;
        private readonly Button cancelButton;

        private ProgressBox(string title, int maximum, WorkDelegate work)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 80);
            progressBar = new ProgressBar { Bounds = new Rectangle(10, 10, 300, 20), Maximum = maximum };
            cancelButton = new Button { Bounds = new Rectangle(235, 45, 75, 25), Text = "Cancel" };
            cancelButton.Click += (s, e) => worker.CancelAsync();
            Controls.Add(progressBar);
            Controls.Add(cancelButton);
            worker.DoWork += (s, e) => e.Result = work(worker, e);
            worker.ProgressChanged += (s, e) => progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, e.ProgressPercentage));
            worker.RunWorkerCompleted += (s, e) => DialogResult = e.Cancelled ? DialogResult.Cancel : e.Error == null && (bool)e.Result ? DialogResult.OK : DialogResult.Abort;
            Shown += (s, e) => worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs the work: in the modal box when show is set, else at once on this thread. Gives OK
        /// when the work succeeded, Cancel when it was cancelled, Abort when it failed or threw.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string title, int maximum, WorkDelegate work, bool show)
        {
            using (var box = new ProgressBox(title, maximum, work))
            {
                if (show)
                    return box.ShowDialog(owner);
                var e = new DoWorkEventArgs(null);
                bool done;
                try
                {
                    done = work(box.worker, e);
                }
                catch (Exception)
                {
                    return DialogResult.Abort;
                }
                return e.Cancel ? DialogResult.Cancel : done ? DialogResult.OK : DialogResult.Abort;
            }
        }
    }
}
