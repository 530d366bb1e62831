/*
 * A view-model base that holds a license state, starts it at Full, and raises a property-change
 * notification only when the value actually changes. It also uses the dispose pattern: the public
 * Dispose and the finalizer both call the virtual Dispose(bool), which a flag guards.
 */
using System;
using System.Collections.Generic;

using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.Scope.API.LayerControlModels
{
    public class VSToolWindowModelBase :ModelBase,IDisposable
    {
        private LayerLicenseState _LayerControlLicenseState;

        public LayerLicenseState LayerControlLicenseState
        {
            get { return _LayerControlLicenseState; }
            set
            {
                // Assigning an equal value does nothing, so listeners hear only real changes.
                if (_LayerControlLicenseState != value)
                {
                    _LayerControlLicenseState = value;
                    OnLayerControlLicenseStateChanged();
                }
            }
        }
        /// <summary>
        /// Overrides can add work on change, but skipping the base call drops the PropertyChanged
        /// notification.
        /// </summary>
        protected virtual void OnLayerControlLicenseStateChanged()
        {
            RaisePropertyChanged(nameof(LayerControlLicenseState));
        }

        public VSToolWindowModelBase()
        {
            LayerControlLicenseState = LayerLicenseState.Full;
        }

        protected virtual IEnumerable<VSToolWindowModelBase> GetSubMember()
        {
            yield return null;
        }
        protected bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Once set, the flag makes repeated calls return early; overrides should check it
            // before releasing anything.
            disposed = true;
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            // After explicit disposal, this stops the finalizer from calling Dispose(false) later.
            GC.SuppressFinalize(this);
        }
        ~VSToolWindowModelBase()
        {
            Dispose(disposing: false);
        }
    }


}
