namespace TwinCAT.BaseUI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using TwinCAT.Core;

    /// <summary>
    /// Progress bar that follows the ProgressChanged events of one provider and shows each
    /// percentage clamped to its Minimum..Maximum range.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
    public class ProgressProviderBar : System.Windows.Forms.ProgressBar
    {
        private IProgressEvents _events;


        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressProviderBar"/> class.
        /// </summary>
        public ProgressProviderBar()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressProviderBar"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public ProgressProviderBar(IProgressEventProvider provider)
        {
            this.ProgressProvider = provider;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:T.ProgressProviderBar"/> and optionally releases the managed resources.
        /// </summary>
		/// <param name="disposing">Also releases managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (this._events != null)
            {
                // Unsubscribing stops the provider from holding this control alive and calling
                // into it after disposal. A new delegate with the same target and method removes
                // the existing subscription.
                this._events.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.progressProvider_ProgressChanged);
            }
            this._events = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets the progress provider.
        /// </summary>
        /// <value>The progress provider.</value>
        public IProgressEvents ProgressProvider
        {
            set
            {
                if (this._events != null)
                {
                    this._events.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.progressProvider_ProgressChanged);
                }
                this._events = value;
                // The value must not be null, because subscribing on it would throw. Each
                // assignment moves the single subscription to the new provider.
                this._events.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.progressProvider_ProgressChanged);
            }
        }

        private void progressProvider_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Is this control being destroyed?
            if (this.IsDisposed == true)
            {
                // Yep,
                return;
            }

            // Invoke is synchronous, so the raising thread waits until the UI thread has set
            // Value.
            if (this.InvokeRequired == true)
            {
                // We should invoke this event handler on the correct thread.
                EventHandler<ProgressChangedEventArgs> mi =
                    new EventHandler<ProgressChangedEventArgs>(this.progressProvider_ProgressChanged);
                this.Invoke(mi, new object[] { sender, e });
                return;
            }

            // Need to convert ProgressPercentage to an integer.
            int i = (int)e.ProgressPercentage;
            // Clamp it to our supported value range.
            i = i > this.Maximum ? this.Maximum : i;
            // The cast truncates, so 42.9 becomes 42. With the default range 0..100, 130 becomes
            // 100 and -5 becomes 0. Value throws for numbers outside Minimum..Maximum, which is
            // why both bounds are applied.
            i = i < this.Minimum ? this.Minimum : i;

            this.Value = i;
        }
    }
}
