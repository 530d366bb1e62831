/*
 * Shows the progress and status reported by an IProgressEvents source in a tool strip progress
 * bar, and hides the bar again after a quiet period. ProgressProvider subscribes to the source's
 * progress and status events. Each handler moves to the UI thread through the hosted ProgressBar
 * when needed, then shows the bar, sets its value or tooltip, and restarts one shared timer. If
 * the timer fires with no newer update, the bar is hidden and reset to zero.
 */
namespace TwinCAT.BaseUI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using TwinCAT.Core;

    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public class ToolStripProgressProviderBar : System.Windows.Forms.ToolStripProgressBar
    {
        private IProgressEvents _events;
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Idle time in milliseconds before the bar hides itself, so it stays up for five seconds
        /// after the last update.
        /// </summary>
        static private int DEFAULT_TIME = 5000;
        /// <summary>
        /// Initializes a new instance of a <see cref="ToolStripProgressProviderBar"/> class.
        /// </summary>
        public ToolStripProgressProviderBar() : base()
        {
            this._timer.Tick += new EventHandler(_timer_Tick);
            // The timer starts disabled; only a progress or status update starts it.
            this._timer.Enabled = false;
            this._timer.Interval = DEFAULT_TIME;
            this.Style = ProgressBarStyle.Continuous;
            this.Enabled = true;
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="ToolStripProgressProviderBar"/> class.
        /// </summary>
        public ToolStripProgressProviderBar(IProgressEventProvider provider)
            : this()
        {
            // This runs after this(), so the timer is already set up before any event can arrive.
            this.ProgressProvider = provider;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:T.ToolStripProgressProviderBar"/> and optionally releases the managed resources.
        /// </summary>
		/// <param name="disposing">Also releases managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // The timer is a managed component, so it is released only on the explicit
                // disposing path.
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes each timeout fire once; the next update starts it again.
            _timer.Stop();
            this.Visible = false;
            this.Value = 0;
        }

        /// <summary>
        /// Sets the progress provider.
        /// </summary>
        /// <value>The progress provider.</value>
        public IProgressEvents ProgressProvider
        {
            // The value must not be null, because the new source is subscribed to directly. The
            // previous source is unsubscribed first, so replacing it doesn't leave this bar
            // handling events from both.
            set
            {
                // If we are replacing a IProgressEvents
                if (this._events != null)
                {
                    // Unsubscribe events
                    this._events.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.progressProvider_ProgressChanged);
                    this._events.StatusChanged -= new EventHandler<StatusChangedEventArgs>(_events_StatusChanged);
                }
                this._events = value;
                this._events.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.progressProvider_ProgressChanged);
                this._events.StatusChanged += new EventHandler<StatusChangedEventArgs>(_events_StatusChanged);
            }
        }

        private void _events_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Do we need to be on the GUI thread?
            if (this.ProgressBar.InvokeRequired == true)
            {
                Action<string> func = new Action<string>(val =>
                {
                    OnStatusChanged(val);
                });
                // BeginInvoke posts the update without waiting, so the thread raising the event is
                // not blocked by the UI thread.
                this.ProgressBar.BeginInvoke(func, e.Status);
                return;
            }
            OnStatusChanged(e.Status);
        }

        private void OnStatusChanged(string status)
        {
            // Update it
            this.Visible = true;
            this.ToolTipText = status;
            // Stop followed by Start restarts the full interval rather than keeping the remaining
            // time of an earlier update.
            _timer.Stop();
            _timer.Start();
        }

        private void progressProvider_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Do we need to be on the GUI thread?
            if (this.ProgressBar.InvokeRequired == true)
            {
                Action<double> func = new Action<double>(val =>
                {
                    OnProgressChanged(val);
                });
                this.ProgressBar.BeginInvoke(func, e.ProgressPercentage);
                return;
            }
            OnProgressChanged(e.ProgressPercentage);
        }

        private void OnProgressChanged(double raw)
        {
            int oldValue = this.Value;

            this.Visible = true;

            double value = 0;
            double diff = this.Maximum - this.Minimum;
            // Maps a 0–100 percentage onto the bar's range; for example, Minimum 0, Maximum 200
            // and raw 37.5 give 0 + 37.5 * 200 / 100 = 75.
            value = this.Minimum + raw * diff / 100;

            // The cast truncates toward zero, so 74.9 becomes 74.
            this.Value = (int)value;
            _timer.Stop();
            _timer.Start();
        }
    }
}
