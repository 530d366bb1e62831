/*
 * Runs background work while reporting progress and status through an optional progress indicator,
 * and marshals indicator access onto the synchronization context captured when the worker was
 * constructed. Public members used by the work code call SynchronizationContext.Send, which blocks
 * the calling thread until a private on* helper has run on that context and handed its result back
 * through a captured local. Indicator events are likewise re-raised on that context with this
 * worker as sender. Two flags coordinate the indicator with BackgroundWorker's own ReportProgress
 * path so a value written from one side is not pushed back from the other.
 */
namespace TwinCAT.BaseUI
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using TwinCAT.Core;
    using ProgressChangedEventArgs = TwinCAT.Core.ProgressChangedEventArgs;

    /// <summary>
    /// Construct it on the thread that should receive events, usually the UI thread: the captured
    /// context is used for every Send, and members that call Send need it to be non-null.
    /// </summary>
    public class ProgressBackgroundWorker : BackgroundWorker, IProgressProvider, IProgressEvents
    {
        /// <summary>
        /// The synchronization context that is used to marshal the events
        /// to the synchronization context of the control the object is 
        /// bound to that usually created this background worker.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Optional; most members check it for null and then return 0, return an empty status or do
        /// nothing, but the sub-progress members require it to be set.
        /// </summary>
        private IProgressEventProvider _progressIndicator;

        /// <summary>
        /// True only while OnProgressChanged runs; tells the setters not to call ReportProgress
        /// from inside that handler, which would re-enter it.
        /// </summary>
        private bool _backgroundWorkerProgressChanged;
        /// <summary>
        /// Set by the percentage setter while it writes to the indicator; while it is true,
        /// OnProgressChanged does not copy its truncated integer percentage back into the
        /// indicator.
        /// </summary>
        private bool _progressProviderProgressChanged;

        public ProgressBackgroundWorker()
            : base()
        {
            // ReportProgress throws when WorkerReportsProgress is false, and the progress setters
            // call it, so both options are switched on for every instance.
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;

            // Null on a thread without a synchronization context, such as a plain thread-pool
            // thread.
            _context = SynchronizationContext.Current;
        }

        public ProgressBackgroundWorker( IProgressEventProvider progress )
            : base()
        {
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;

            _context = SynchronizationContext.Current;

            // Subscribes immediately, matching what the ProgressIndicator setter does.
            _progressIndicator = progress;
            if ( _progressIndicator != null )
            {
                _progressIndicator.ProgressChanged += new EventHandler<ProgressChangedEventArgs>( _progressIndicator_ScaledProgressChanged );
                _progressIndicator.StatusChanged += new EventHandler<StatusChangedEventArgs>( _progressIndicator_StatusChanged );
            }
        }

        protected override void Dispose( bool disposing )
        {
            // Unsubscribing with new delegate instances works because delegate equality compares
            // target and method; this drops the indicator's references to this worker before the
            // component is disposed.
            if ( _progressIndicator != null )
            {
                _progressIndicator.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>( _progressIndicator_ScaledProgressChanged );
                _progressIndicator.StatusChanged -= new EventHandler<StatusChangedEventArgs>( _progressIndicator_StatusChanged );
            }

            base.Dispose( disposing );
        }

        public IProgressEventProvider ProgressIndicator
        {
            get
            {
                return _progressIndicator;
            }

            set
            {
                // The old indicator is detached first so events from a replaced indicator no
                // longer reach this worker; assigning null only detaches.
                if ( _progressIndicator != null )
                {
                    _progressIndicator.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>( _progressIndicator_ScaledProgressChanged );
                    _progressIndicator.StatusChanged -= new EventHandler<StatusChangedEventArgs>( _progressIndicator_StatusChanged );
                }

                _progressIndicator = value;

                if ( _progressIndicator != null )
                {
                    _progressIndicator.ProgressChanged += new EventHandler<ProgressChangedEventArgs>( _progressIndicator_ScaledProgressChanged );
                    _progressIndicator.StatusChanged += new EventHandler<StatusChangedEventArgs>( _progressIndicator_StatusChanged );
                }
            }
        }

        private void _progressIndicator_StatusChanged( object sender, StatusChangedEventArgs e )
        {
            // Send waits until the handler has run on the captured context, so the thread that
            // changed the status is blocked while status listeners run.
            _context.Send( delegate( object state )
            {
                EventHandler<StatusChangedEventArgs> del = new EventHandler<StatusChangedEventArgs>( onStatusChanged );
                del( this, e );
            }, null );
        }

        private void _progressIndicator_ScaledProgressChanged( object sender, ProgressChangedEventArgs e )
        {
            // Same marshalling as for status; the indicator as sender is replaced by this worker
            // when the event is re-raised.
            _context.Send( delegate( object state )
            {
                EventHandler<ProgressChangedEventArgs> del = new EventHandler<ProgressChangedEventArgs>( onScaledProgressChanged );
                del( this, e );
            }, null );
        }

        private void onScaledProgressChanged( object sender, ProgressChangedEventArgs e )
        {
            // This ProgressChanged is the event declared in this class, which hides
            // BackgroundWorker.ProgressChanged; the base event is raised separately from
            // OnProgressChanged.
            if ( ProgressChanged != null )
            {
                ProgressChanged( sender, e );
            }
        }

        private void onStatusChanged( object sender, StatusChangedEventArgs e )
        {
            if ( StatusChanged != null )
            {
                StatusChanged( sender, e );
            }
        }

        protected override void OnDoWork( DoWorkEventArgs e )
        {
            if ( _progressIndicator != null )
            {
                // Runs on the worker thread before the DoWork handler, resetting the indicator
                // range to 0 through 100.
                _progressIndicator.Init( 0.0f, 100.0f );
            }

            base.OnDoWork( e );
        }

        protected override void OnRunWorkerCompleted( RunWorkerCompletedEventArgs e )
        {
            if ( _progressIndicator != null )
            {
                // RunWorkerCompleted is raised after success, cancellation or an exception alike,
                // so the indicator reads 100 in each case before completion handlers run.
                _progressIndicator.ProgressPercentage = 100.0f;
            }

            base.OnRunWorkerCompleted( e );
        }

        protected override void OnProgressChanged( System.ComponentModel.ProgressChangedEventArgs e )
        {
            // The flag stays set through base.OnProgressChanged, so setters triggered by its
            // handlers skip ReportProgress.
            _backgroundWorkerProgressChanged = true;
            try
            {
                if ( _progressIndicator != null && !_progressProviderProgressChanged )
                {
                    // Example: ReportProgress(40) from the work sets the indicator to 40, which
                    // fires the indicator's ProgressChanged and so reaches this worker's own
                    // ProgressChanged subscribers.
                    _progressIndicator.ProgressPercentage = e.ProgressPercentage;
                }

                // Raises BackgroundWorker's ProgressChanged event, which is separate from the
                // event of the same name declared in this class.
                base.OnProgressChanged( e );
            }
            finally
            {
                // Cleared in finally even if a handler throws, so later setters are not left
                // unable to report.
                _backgroundWorkerProgressChanged = false;
            }
        }

        #region IProgress Members

        public IProgressProvider GetSubProgress( double percentage )
        {
            IProgressProvider ret = null;
            // The closure writes ret on the context thread, and Send returns only after that, so
            // reading ret next sees the written value.
            _context.Send( delegate( object state )
            {
                getSubProgressHandler h = new getSubProgressHandler( onGetSubProgress );
                ret = h( percentage );
            }, null );

            return ret;
        }

        IProgressProvider onGetSubProgress( double percentage )
        {
            // No null check: a sub-progress request needs an indicator assigned.
            return _progressIndicator.GetSubProgress( percentage );
        }

        public IProgressProvider GetSubProgress( double startPercentage, double endPercentage )
        {
            IProgressProvider ret = null;
            _context.Send( delegate( object state )
            {
                getSubProgressHandler2 h = new getSubProgressHandler2( onGetSubProgress2 );
                ret = h( startPercentage, endPercentage );
            }, null );

            return ret;
        }

        IProgressProvider onGetSubProgress2( double startPercentage, double endPercentage )
        {
            return _progressIndicator.GetSubProgress( startPercentage, endPercentage );
        }

        /// <summary>
        /// Hidden from designer serialization because the value is read live from the indicator and
        /// has no setter to restore.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double AvailableSubProgressPercentage
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetAvailableSubProgressPercentage );
                    ret = h();
                }, null );

                return ret;
            }
        }

        double onGetAvailableSubProgressPercentage()
        {
            return _progressIndicator.AvailableSubProgressPercentage;
        }

        public IProgressProvider GetAvailableSubProgress()
        {
            IProgressProvider ret = null;
            _context.Send( delegate( object state )
            {
                getAvailableSubProgressHandler h = new getAvailableSubProgressHandler( onGetAvailableSubProgress );
                ret = h();
            }, null );

            return ret;
        }

        IProgressProvider onGetAvailableSubProgress()
        {
            return _progressIndicator.GetAvailableSubProgress();
        }

        void onInit( double startValue, double stopValue )
        {
            if ( _progressIndicator != null )
            {
                _progressIndicator.Init( startValue, stopValue );
            }
        }

        /// <summary>
        /// This call causes the start and stop value to change
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="stopValue"></param>
        public void Init( double startValue, double stopValue )
        {
            // This is the marshalled counterpart of the Init call that OnDoWork makes directly on
            // the worker thread.
            _context.Send( delegate( object state )
            {
                initHandler h = new initHandler( onInit );
                h( startValue, stopValue );
            }, null );
        }

        void onReset()
        {
            if ( _progressIndicator != null )
            {
                _progressIndicator.Reset();
            }
        }

        public void Reset()
        {
            _context.Send( delegate( object state )
            {
                resetHandler h = new resetHandler( onReset );
                h();
            }, null );
        }

        #region StatusProperty
        void onSetStatus( string status )
        {
            if ( _progressIndicator != null )
            {
                _progressIndicator.Status = status;
            }
        }

        string onGetStatus()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.Status;
            }
            // Without an indicator the status reads as empty rather than null.
            return string.Empty;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string Status
        {
            get
            {
                string ret = string.Empty;
                _context.Send( delegate( object state )
                {
                    getStatusHandler h = new getStatusHandler( onGetStatus );
                    ret = h();
                }, null );

                return ret;
            }

            set
            {
                _context.Send( delegate( object state )
                {
                    setStatusHandler h = new setStatusHandler( onSetStatus );
                    h( value );
                }, null );
            }
        }
        #endregion

        #region ScaledProgressProperty
        void onSetScaledProgress( double scaledProgress )
        {
            _progressProviderProgressChanged = false;
            try
            {
                if ( _progressIndicator != null )
                {
                    _progressIndicator.ScaledProgress = scaledProgress;
                }
                // Already on the context thread, so the percentage is read through
                // onGetProgressPercentage directly instead of another Send; the cast truncates, so
                // 57.9 is reported as 57.
                if ( !_backgroundWorkerProgressChanged )
                {
                    // report progress from within the dispatchers message loop
                    ReportProgress( (int)onGetProgressPercentage() );
                }
            }
            finally
            {
                _progressProviderProgressChanged = false;
            }
        }

        double onGetScaledProgress()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.ScaledProgress;
            }
            return 0;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double ScaledProgress
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetScaledProgress );
                    ret = h();
                }, null );

                return ret;
            }

            set
            {
                _context.Send( delegate( object state )
                {
                    setDoubleHandler h = new setDoubleHandler( onSetScaledProgress );
                    h( value );
                }, null );
            }
        }
        #endregion

        #region ProgressPercentageProperty
        void onSetProgressPercentage( double progress )
        {
            // Set before the indicator write so that an OnProgressChanged reached during this
            // method does not overwrite the value just set with its truncated integer.
            _progressProviderProgressChanged = true;
            try
            {
                if ( _progressIndicator != null )
                {
                    _progressIndicator.ProgressPercentage = progress;
                }

                if ( !_backgroundWorkerProgressChanged )
                {
                    // Reads back through the public property, which goes through Send again; the
                    // cast truncates, so 99.6 is reported as 99 to BackgroundWorker listeners.
                    ReportProgress( (int)ProgressPercentage );
                }
            }
            finally
            {
                // Cleared in finally so an exception from the indicator or from ReportProgress
                // does not leave the flag set.
                _progressProviderProgressChanged = false;
            }
        }

        double onGetProgressPercentage()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.ProgressPercentage;
            }
            // 0 when no indicator is attached; the other value getters below use the same default.
            return 0;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double ProgressPercentage
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetProgressPercentage );
                    ret = h();
                }, null );

                return ret;
            }

            set
            {
                _context.Send( delegate( object state )
                {
                    setDoubleHandler h = new setDoubleHandler( onSetProgressPercentage );
                    h( value );
                }, null );
            }
        }
        #endregion

        #region StartValueProperty
        double onGetStartValue()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.StartValue;
            }
            return 0;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double StartValue
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetStartValue );
                    ret = h();
                }, null );

                return ret;
            }
        }
        #endregion

        #region EndValueProperty

        double onGetEndValue()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.EndValue;
            }
            return 0;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double EndValue
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetEndValue );
                    ret = h();
                }, null );

                return ret;
            }
        }
        #endregion

        #region StartPercentageProperty
        double onGetStartPercentage()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.StartPercentage;
            }
            return 0;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double StartPercentage
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetStartPercentage );
                    ret = h();
                }, null );

                return ret;
            }
        }
        #endregion

        #region EndPercentageProperty
        double onGetEndPercentage()
        {
            if ( _progressIndicator != null )
            {
                return _progressIndicator.EndPercentage;
            }
            return 0;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double EndPercentage
        {
            get
            {
                double ret = 0d;
                _context.Send( delegate( object state )
                {
                    getDoubleHandler h = new getDoubleHandler( onGetEndPercentage );
                    ret = h();
                }, null );

                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Event fired when the progress of the job changes
        /// </summary>
        public event EventHandler<TwinCAT.Core.ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Re-raised on the captured context with this worker as sender whenever the indicator
        /// changes its status.
        /// </summary>
        public event EventHandler<TwinCAT.Core.StatusChangedEventArgs> StatusChanged;

        #endregion


        public void ProgressFinalize()
        {
            // Marshalled like any percentage write, so the indicator receives 100, and
            // ReportProgress(100) follows when this is not called from inside OnProgressChanged.
            this.ProgressPercentage = 100.0;
        }

        public void SetProgress( double percentage, string status )
        {
            // Percentage and status go out in two separate Send calls, so listeners can see the
            // new percentage with the old status in between.
            this.ProgressPercentage = percentage;
            this.Status = status;
        }

        public void SetProgressScaled( double scaled, string status )
        {
            // Same two-step order as SetProgress, starting with the scaled value.
            this.ScaledProgress = scaled;
            this.Status = status;
        }

        /// <summary>
        /// Private delegate types used only to wrap the on* helpers inside the anonymous methods
        /// passed to Send; invoking one is equivalent to calling the helper directly.
        /// </summary>
        private delegate TwinCAT.Core.IProgressProvider getSubProgressHandler( double percentage );

        private delegate TwinCAT.Core.IProgressProvider getSubProgressHandler2( double startPercentage, double endPercentage );

        private delegate TwinCAT.Core.IProgressProvider getAvailableSubProgressHandler();

        private delegate void initHandler( double startValue, double stopValue );

        private delegate void resetHandler();
        private delegate void setStatusHandler( string status );

        private delegate void setDoubleHandler( double scaledProgress );

        private delegate string getStatusHandler();

        private delegate double getDoubleHandler();

    }
}
