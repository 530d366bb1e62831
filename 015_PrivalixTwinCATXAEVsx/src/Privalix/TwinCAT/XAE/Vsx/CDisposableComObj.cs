/*
 * Holds one COM object behind its runtime callable wrapper and releases it at a known point.
 * Attach releases whatever was held before and records the wrapper's reference count for the new
 * object. Dispose or the finalizer releases it again. TraceRelease then compares the count left
 * after release with the recorded one and logs a warning through the trace source when they
 * disagree. Detach returns the object without releasing it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

using Vsx = Microsoft.VisualStudio.Shell.Interop;

using TwinCAT.Tracing;

namespace Privalix.TwinCAT.XAE.Vsx
{
    public abstract class CDisposableComObj<ComClass> : IDisposable
        where ComClass : class
    {
        #region instance management
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so Ids count up from 1
        /// separately for each ComClass.
        /// </summary>
        private static int sId;
        internal readonly TcTraceSource ts;
        internal int Id = ++CDisposableComObj<ComClass>.sId;
        /// <summary>
        /// RCW count read when the current instance was attached, or 0 when none is held;
        /// TraceRelease expects the count after release to be exactly one less.
        /// </summary>
        internal int RefCountOnAttach;

        public ComClass Instance { get; set; }

        internal int RcwRef
        {
            // CRcwRef.Get leaves the count unchanged; negative results mean null, a non-COM object
            // or a failed probe.
            get { return CRcwRef.Get(Instance); }
        }
        #endregion

        #region constructors & destruction

        protected CDisposableComObj(TcTraceSource ts)
        {
            this.ts = ts;
        }

        protected CDisposableComObj(TcTraceSource ts, ComClass Instance)
        {
            this.ts = ts;
            Attach(Instance);
        }

        ~CDisposableComObj() { Dispose(false); }
        #endregion

        #region attach/detach/release and traces
        public ComClass Detach()
        {
            var oi = Instance;
            // The field is cleared without releasing, so a later Dispose or Attach will not
            // release the returned object; the caller now owns it.
            Instance = default(ComClass);
            return oi;
        }

        public void Attach(ComClass instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // IMPORTANT release this objects
            int r = Release();
            TraceRelease(r);

            RefCountOnAttach = 0;
            if (instance != null)
            {
                // Example: an object read as 1 here and later released with no other holders makes
                // Release return 0, and 0 + 1 equals 1, so no warning is traced.
                RefCountOnAttach = CRcwRef.Get(instance);
                Instance = instance;
            }
        }

        private int Release()
        {
            // -1 means nothing was held; with RefCountOnAttach at 0, -1 + 1 = 0 and TraceRelease
            // stays silent.
            int rc = -1;
            if (Instance != null)
            {
                // ReleaseComObject returns the count left after decrementing; clearing the field
                // keeps the same wrapper from being released twice.
                rc = Marshal.ReleaseComObject(Instance);
                Instance = default(ComClass);
            }

            return rc;
        }

        private void TraceRelease(int RefCount)
        {
            if ((RefCount + 1) != RefCountOnAttach)
            {
                ts.TraceWarning("Type={0} Id={1} RefCount={2}, RefCountOnAttach={3}", this.GetType(), Id, RefCount, RefCountOnAttach);
            }
        }
        #endregion


        #region IDispose implementation

        protected bool IsDisposed
        {
            get { return _isDisposed; }
        }
        private bool _isDisposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            try
            {
                if (!IsDisposed)
                {
                    int rc = Release();

                    if (isDisposing)
                    {
                        TraceRelease(rc);
                    }

                    RefCountOnAttach = 0;
                }
            }
            finally
            {
                // Set in finally so the object counts as disposed even if Release throws, and any
                // later Dispose call does nothing.
                _isDisposed = true;
            }
        }

        #endregion
    }
}
