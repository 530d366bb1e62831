/*
 * Base for presenters that pass UI marshalling and click notifications upward through events, and
 * guard each callback against running during or after disposal. Invoke raises InvokeEvent so a
 * subscriber can take over the delegate, and runs it directly if no subscriber did.
 * SubConnector_InvokeEvent lets a parent relay a child's request through its own Invoke. Every
 * handler runs inside SaveInvokation, which holds a read lock on a ReaderWriterLockSlim that
 * Dispose tries to take for writing, so disposal waits briefly for running callbacks and later
 * ones are skipped.
 */
using System;
using System.Threading;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;
using System.Windows.Threading;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    public abstract class BasePresenter : IDisposable
    {
        protected abstract MeasurementMemberBase Model { get; }

        protected abstract void Dispose(bool disposing);

        public event EventHandler<InvokeEventArgs> InvokeEvent;
        public event EventHandler<MeasurementMemberBase> Member_Clicked;


        
       
        bool _AutoInvokeDisplayControl;
        /// <summary>
        /// Assigning the current value does nothing; only a real change calls
        /// OnAutoInvokeDisplayControlChanged.
        /// </summary>
        internal bool AutoInvokeDisplayControl
        {
            get { return _AutoInvokeDisplayControl; }
            set
            {
                if (value != _AutoInvokeDisplayControl)
                {
                    _AutoInvokeDisplayControl = value;
                    OnAutoInvokeDisplayControlChanged();
                }
            }
        }
        protected virtual void OnAutoInvokeDisplayControlChanged()
        {
        }
        /// <summary>
        /// A subscriber sets e.Invoked once it has taken over running dg; otherwise dg runs
        /// synchronously on the calling thread.
        /// </summary>
        protected virtual void Invoke(System.Windows.Forms.MethodInvoker dg)
        {
            SaveInvokation(() => {
                InvokeEventArgs e = new InvokeEventArgs(dg);
                if (InvokeEvent != null)
                    InvokeEvent(this, e);
                if (!e.Invoked)
                    dg();
            });
        }
        /// <summary>
        /// Meant to be attached to a child presenter's InvokeEvent; the nested SaveInvokation
        /// inside Invoke enters the read lock again, which the recursion policy permits.
        /// </summary>
        protected virtual void SubConnector_InvokeEvent(object sender, InvokeEventArgs e)
        {
            SaveInvokation(() =>
            {
                Invoke(e.Method);
                // Marking the child's arguments as invoked stops the child from also running the
                // delegate itself.
                e.Invoked = true;
            });
        }

        protected virtual void SubPresenter_Clicked(object sender, MeasurementMemberBase e)
        {
            SaveInvokation(() =>
            {
                if (Member_Clicked != null)
                    Member_Clicked(this, e);
            });
        }
        /// <summary>
        /// Both chart click overloads report this presenter's own Model, not the clicked element.
        /// </summary>
        protected virtual void ChartElement_Clicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            SaveInvokation(() =>
            {
                if (Member_Clicked != null)
                    Member_Clicked(this, Model);
            });
            
        }
        protected virtual void ChartElement_Clicked(object sender, TwinCAT.Scope2.Charting.ChartingBase.HandledMouseEventArgs e)
        {
            SaveInvokation(() =>
            {
                if (Member_Clicked != null)
                    Member_Clicked(this, Model);
                // Handled is set only when the guard lets the work run, so a click after disposal
                // stays unhandled.
                e.Handled = true;
            });

        }
        /// <summary>
        /// Method to reduce concurrency errors and errors caused because the control is already disposed while invokation is called
        /// </summary>
        /// <param name="work"></param>
        protected void SaveInvokation(Action work)
        {
            try
            {
                if (EnterInvokation())
                {
                    work();
                }
            }
            finally
            {
                ExitInvokation();
            }

        }
        /// <summary>
        /// Called prior to invokation
        /// </summary>
        /// <returns>if it is allowed to invoke</returns>
        bool EnterInvokation()
        {
            if (Disposed || isDisposing)
                return false;
            
            // Callbacks raised on the thread that holds the write lock during Dispose are skipped.
            if(_OpenInvokationLock.IsWriteLockHeld)
                return false;

            // Waits up to 100 ms; if disposal holds the write lock longer, the work is dropped
            // instead of blocking.
            if (!_OpenInvokationLock.TryEnterReadLock(100))
                return false;
            // Checked again because disposal may have started while waiting for the lock.
            return !Disposed && !isDisposing;
        }
        /// <summary>
        /// Called after invokation
        /// </summary>
        void ExitInvokation()
        {
            if (Disposed || isDisposing)
                return;

            if (_OpenInvokationLock.IsReadLockHeld)
                _OpenInvokationLock.ExitReadLock();
        }

        ReaderWriterLockSlim _OpenInvokationLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// querries if the node was already disposed
        /// </summary>
        public bool Disposed
        { get { return disposed; } }
        protected bool disposed = false;

        protected bool isDisposing = false;

        /// <summary>
        /// The finalizer calls Dispose(false) without using the lock.
        /// </summary>
        ~BasePresenter()
        {
            Dispose(false);
        }
        /// <summary>
        /// Disposes the element
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (disposed)
                    return;

                isDisposing = true;

                // Waits at most 50 ms for running callbacks to release their read locks;
                // Dispose(true) runs even if the write lock was not obtained.
                _OpenInvokationLock.TryEnterWriteLock(50);
                Dispose(true);
            }
            finally
            {
                if (_OpenInvokationLock.IsWriteLockHeld)
                    _OpenInvokationLock.ExitWriteLock();
                _OpenInvokationLock.Dispose();
                GC.SuppressFinalize(this);
                isDisposing = false;
            }
        }
    }
}
