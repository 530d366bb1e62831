namespace TwinCAT.BaseUI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using TwinCAT.Core;

    /// <summary>
    /// Status-strip label that shows the latest status text and clears it when its timer ticks.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
    public class ToolStripStatusProviderLabel : System.Windows.Forms.ToolStripStatusLabel
    {
        private IProgressEvents _events;
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        static private int DEFAULT_TIME = 5000;

        /// <summary>
        /// Initializes a new instance of a <see cref="ToolStripStatusProviderLabel"/> class.
        /// </summary>
        public ToolStripStatusProviderLabel()
        {
            this._timer.Tick += new EventHandler(_timer_Tick);
            this._timer.Enabled = false;
            this._timer.Interval = DEFAULT_TIME;
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            this._timer.Stop();
            // The label stays in place; only its text is emptied.
            this.Text = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="ToolStripStatusProviderLabel"/> class.
        /// </summary>
        public ToolStripStatusProviderLabel(IProgressEventProvider provider)
        {
            // This constructor does not chain to the parameterless one, so it repeats the timer
            // setup itself.
            this.ProgressProvider = provider;
            this._timer.Tick += new EventHandler(_timer_Tick);
            this._timer.Enabled = false;
            this._timer.Interval = DEFAULT_TIME;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:T.ToolStripStatusProviderLabel"/> and optionally releases the managed resources.
        /// </summary>
		/// <param name="disposing">Also releases managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the progress provider.
        /// </summary>
        /// <value>The progress provider.</value>
        public IProgressEvents ProgressProvider
        {
            set
            {
                // If we are replacing a IProgressEvents
                if (this._events != null)
                {
                    // Unsubscribe events
                    this._events.StatusChanged -= new EventHandler<StatusChangedEventArgs>(_events_StatusChanged);
                }
                this._events = value;
                // The value must not be null. Each assignment moves the single subscription to the
                // new provider.
                this._events.StatusChanged += new EventHandler<StatusChangedEventArgs>(_events_StatusChanged);
            }
        }

        private void _events_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Do we need to be on the GUI thread?
            if (this.Parent.InvokeRequired == true)
            {
                // ToolStripStatusLabel is not a Control, so the owning strip decides the thread.
                // The label must be on a ToolStrip before the first event, because Parent is null
                // until then. BeginInvoke posts the update and returns without waiting.
                Action<string> func = new Action<string>(status =>
                {
                    OnStatusChanged(e.Status);
                });
                this.Parent.BeginInvoke(func, e.Status);
                return;
            }
            OnStatusChanged(e.Status);
        }

        private void OnStatusChanged(string status)
        {
            // Update it
            this.Text = status;
            // After the five-second interval the tick clears the text again.
            _timer.Stop();
            _timer.Start();
        }

    }
}
