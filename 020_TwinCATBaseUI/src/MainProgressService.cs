/*
 * Makes one shared main progress indicator available to the rest of the program through the
 * plug-in framework. Each member of IMainProgressService forwards unchanged to a private
 * ProgressIndicator created with the service. Because that inner indicator is never replaced,
 * every caller that imports the service reads and writes the same progress state, status text and
 * event subscriptions. The class adds no logic of its own, so range checks and sub-progress rules
 * are whatever ProgressIndicator enforces.
 */
namespace TwinCAT.BaseUI
{
    using System;
    using System.ComponentModel.Composition;
    using TwinCAT.Core;
    using TwinCAT.PlugInFramework;

    /// <summary>
    /// With CreationPolicy.Shared the composition container gives all importers of
    /// IMainProgressService the same instance, which is what lets separate parts report into one
    /// progress display.
    /// </summary>
    [Export(typeof(IMainProgressService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MainProgressService : SingletonPlugIn<MainProgressService>, IMainProgressService
    {
        #region Vars
        /// <summary>
        /// The base constructor reads this value when an instance is built, so it is a public,
        /// writable static and must be set before the first construction to take effect.
        /// </summary>
        public static string ServiceName = "TwinCAT.MainProgress";
        /// <summary>
        /// Holds all progress state for the service; it is created once per instance and never
        /// reassigned.
        /// </summary>
        private ProgressIndicator _inner = new ProgressIndicator();
        #endregion

        /// <summary>
        /// Registers the service with the base plug-in class under ServiceName, a fixed GUID and
        /// version 1.0.
        /// </summary>
        public MainProgressService()
            :
            base(ServiceName, new Guid("{388A9DF3-3A16-48db-9946-D3F5D8427A6C}"), new Version(1, 0))
        {
        }

        #region IMainProgressService Member

        public void Show(bool immediately)
        {
            this._inner.Show(immediately);
        }

        public void Hide(bool immediatly)
        {
            this._inner.Hide(immediatly);
        }

        #endregion

        #region IProgressIndicator Member


        public bool IsUsed
        {
            get 
            {
                return this._inner.IsUsed;
            }
        }

        /// <summary>
        /// Splitting progress into sub-ranges is done entirely by the inner indicator, so the
        /// returned provider reports into the same shared progress.
        /// </summary>
        public IProgressProvider GetSubProgress(double percentage)
        {
            return this._inner.GetSubProgress(percentage);
        }

        public IProgressProvider GetSubProgress(double startPercentage, double endPercentage)
        {
            return this._inner.GetSubProgress(startPercentage, endPercentage);
        }

        public double AvailableSubProgressPercentage
        {
            get
            {
                return this._inner.AvailableSubProgressPercentage;
            }
        }

        public IProgressProvider GetAvailableSubProgress()
        {
            return this._inner.GetAvailableSubProgress();
        }

        #endregion

        #region IProgressIndicator Member


        /// <summary>
        /// Sets the value range that the inner indicator uses to turn scaled values into
        /// percentages.
        /// </summary>
        public void Init(double startValue, double stopValue)
        {
            this._inner.Init(startValue, stopValue);
        }

        public void Reset()
        {
            this._inner.Reset();
        }

        public string Status
        {
            get
            {
                return this._inner.Status;
            }
            set
            {
                this._inner.Status = value;
            }
        }

        public double ScaledProgress
        {
            get
            {
                return this._inner.ScaledProgress;
            }
            set
            {
                this._inner.ScaledProgress = value;
            }
        }

        public double ProgressPercentage
        {
            get
            {
                return this._inner.ProgressPercentage;
            }
            set
            {
                this._inner.ProgressPercentage = value;
            }
        }

        public double StartValue
        {
            get
            {
                return this._inner.StartValue;
            }
        }

        public double EndValue
        {
            get
            {
                return this._inner.EndValue;
            }
        }

        public double StartPercentage
        {
            get
            {
                return this._inner.StartPercentage;
            }
        }

        public double EndPercentage
        {
            get
            {
                return this._inner.EndPercentage;
            }
        }

        /// <summary>
        /// Handlers are attached to the inner indicator rather than stored here, so the sender a
        /// handler receives is whatever that indicator passes, and removing a handler works only
        /// through this same service instance.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            add
            {
                this._inner.ProgressChanged += value;
            }
            remove
            {
                this._inner.ProgressChanged -= value;
            }
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged
        {
            add
            {
                this._inner.StatusChanged += value;
            }
            remove
            {
                this._inner.StatusChanged -= value;
            }
        }

        public void ProgressFinalize()
        {
            this._inner.ProgressFinalize();
        }

        public void SetProgress(double percentage, string status)
        {
            this._inner.SetProgress(percentage, status);
        }

        public void SetProgressScaled(double scaled, string status)
        {
            this._inner.SetProgressScaled(scaled, status);
        }

        #endregion
    }
}
