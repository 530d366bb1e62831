using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using TwinCAT.Core;
using TwinCAT.PlugInFramework;
using TwinCAT.Services;
using TwinCAT.Utilities;

namespace TwinCAT.BaseUI
{
    /// <summary>
    /// Class handling the ProgressSplash screen.
    /// </summary>
    [Export(typeof(IProgressIndicator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
    public class ProgressSplashService : ProgressIndicator, IProgressIndicator, INonModalIndicator, IProgressProvider, IPlugIn, IGetService, IPlugInMetadata, IDisposable
    {

        #region Fields

        /// <summary>
        /// Set by the first Dispose() call so that later calls do nothing.
        /// </summary>
        protected bool disposed;
        private string status = string.Empty;

        /// <summary>
        /// When true, showing and hiding always take the immediate path, whatever the caller
        /// passes.
        /// </summary>
        private bool suppressFading = false;

        private System.Drawing.Color backColor;
        private System.Drawing.Image backImage;

        /// <summary>
        /// True between a successful Show and a successful Hide.
        /// </summary>
        private bool isUsed;

        #endregion		//	Fields


        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressSplashService()
            : base()
        {
            // The image is loaded before Init resets status and progress.
            InitDefaultImage();
            this.Init(0, 100.0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressSplashService(System.Drawing.Image backImage, System.Drawing.Color backColor)
        {
            // This constructor uses the image and colour as given and does not look for an image
            // file.
            this.backImage = backImage;
            this.backColor = backColor;
            this.Init(0, 100.0);
        }

        private void InitDefaultImage()
        {
            string appDir = ApplicationInfo.ApplicationDirectory;

            // A BMP in the application directory takes precedence. The JPG with the same base name
            // is used only when no BMP exists. Without either file, backImage stays null and
            // backColor keeps its default value.
            string file = Path.Combine(appDir, "ProgressSplash.bmp");
            string file1 = Path.ChangeExtension(file, ".jpg");
            Color tileColor = Color.FromArgb(160, 169, 176);

            if (File.Exists(file))
            {
                Bitmap bitmap = new Bitmap(file);
                // The top-left pixel becomes the background colour, so the area around the image
                // matches its edge. The bitmap is kept as backImage and is not disposed here.
                backColor = bitmap.GetPixel(0, 0);
                backImage = bitmap;
            }
            else if (File.Exists(file1))
            {
                Bitmap bitmap = new Bitmap(file1);
                backColor = bitmap.GetPixel(0, 0);
                backImage = bitmap;
            }
            this.Init(0, 100.0);
        }

        /// <summary>
        /// The finalizer passes false, and Dispose(false) does nothing. The splash screen is
        /// therefore destroyed only through Dispose(), which OnDisconnection also calls.
        /// </summary>
        ~ProgressSplashService()
        {
            Dispose(false);
        }


        /// <summary>
        /// Shows or hides console debug info
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return SplashScreen.DebugMode;
            }
            set
            {
                SplashScreen.DebugMode = value;
            }
        }


        private static ApplicationInfoService ApplicationInfo
        {
            get
            {
                // Application directory and main window are both read through this shared
                // singleton plug-in.
                return SingletonPlugIn<ApplicationInfoService>.Instance;
            }
        }


        /// <summary>
        /// Gets the parent <see cref="Form"/>, which will be used as reference component for the
        /// message boxes to synchronize them with the model thread.
        /// </summary>
        public static Form MainWindow
        {
            get
            {
                return ApplicationInfo.MainWindow;
            }
        }


        /// <summary>
        /// Gets the currently focused <see cref="Control"/> of the main window, or null if none is focused.
        /// </summary>
        public static Control ActiveMainWindowControl
        {
            get
            {
                List<Control> ctrls = new List<Control>();

                Form parent = MainWindow;
                if (parent != null)
                {
                    // Children are searched before the control itself, so a focused nested control
                    // comes ahead of its containers in the list. Without a main window the result
                    // is null.
                    addActiveControls(parent.Controls, ctrls);
                }

                if (ctrls.Count > 0)
                {
                    return ctrls[0];
                }

                return null;
            }
        }

        private static void addActiveControls(Control.ControlCollection rootControls, List<Control> activeControls)
        {
            foreach (Control ctrl in rootControls)
            {
                addActiveControls(ctrl.Controls, activeControls);

                if (ctrl.Focused == true)
                {
                    activeControls.Add(ctrl);
                }
            }
        }

        /// <summary>
        /// Clears status and progress on every Init, before the base class sets up the start..stop
        /// range.
        /// </summary>
        public override void Init(double startValue, double stopValue)
        {
            this.Status = string.Empty;
            this.ProgressPercentage = 0;

            base.Init(startValue, stopValue);
        }

        /// <summary>
        /// Indicates if this instance should display the image without fading.
        /// </summary>
        public bool SuppressFading
        {
            get
            {
                return suppressFading;
            }
            set
            {
                suppressFading = value;
            }
        }

        #region additional properties

        /// <summary>
        /// Gets the background colour used in the Progress Splash.
        /// </summary>
        public System.Drawing.Color BackColor
        {
            get
            {
                return backColor;
            }
        }

        /// <summary>
        /// Gets the background image used in the Progress Splash.
        /// </summary>
        public System.Drawing.Image BackImage
        {
            get
            {
                return backImage;
            }
        }

        #endregion

        #region IStatusProgressService Members

        /// <summary>
        /// Receives the value already scaled by the base class and passes it on to the splash
        /// screen unchanged.
        /// </summary>
        protected override void OnScaledProgressChanged(double newValue)
        {
            SplashScreen.Progress = newValue;
        }

        public override string Status
        {
            get
            {
                return status;
            }
            set
            {
                // Only a changed text reaches the splash screen. Setting the same text again does
                // nothing.
                if (status != value)
                {
                    status = value;
                    SplashScreen.SetStatus(status);
                }
            }
        }

        #endregion

        #region SplashServiceBase Members

        /// <summary>
        /// Shows the Splash screen GUI.
        /// </summary>
        public void Show()
        {
            Show(false);
        }

        public override void Show(bool immediately)
        {
            try
            {
                // The appearance is applied again on every show. All product, version, licence and
                // link texts are switched off, so only image, colour, progress and status are
                // drawn.
                SplashScreen.SplashColor = backColor;
                SplashScreen.SplashImage = backImage;
                SplashScreen.ShowProgress = true;
                SplashScreen.ShowCopyright = false;
                SplashScreen.ShowLink = false;
                SplashScreen.ShowProductName = false;
                SplashScreen.ShowProductVersion = false;
                SplashScreen.ShowSerialKey = false;
                SplashScreen.ShowTimeLimit = false;
                SplashScreen.ShowVersion = false;
                SplashScreen.ShowTwinCATVersion = false;

                // SuppressFading forces the immediate path even when the caller asks for a soft
                // fade.
                if (this.suppressFading || immediately)
                {
                    SplashScreen.ShowImmediatly();
                }
                else
                {
                    SplashScreen.ShowSoftly();
                }

                // Set only after the splash screen has shown without an exception.
                this.isUsed = true;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Hides the Splash screen GUI.
        /// </summary>
        public void Hide()
        {
            Hide(false);
        }

        public override void Hide(bool immediately)
        {
            try
            {
                if (immediately || suppressFading)
                {
                    SplashScreen.CloseImmediatly();
                }
                else
                {
                    SplashScreen.CloseSoftly();
                }

                // Cleared only after closing succeeded. If closing throws, IsUsed stays true.
                this.isUsed = false;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Splash screen is shown.
        /// </summary>
        public override bool IsUsed
        {
            get
            {
                return this.isUsed;
            }
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // Only explicit disposal destroys the splash screen.
                SplashScreen.Destroy();
            }
        }

        public void Dispose()
        {
            // Repeated calls do nothing. SuppressFinalize keeps the finalizer from running later.
            if (this.disposed == false)
            {
                Dispose(true);

                GC.SuppressFinalize(this);
                this.disposed = true;
            }
        }

        #endregion

        #region IPlugIn members implementation

        protected bool _startupComplete = false;
        protected bool _startupCompleted = false;
        protected bool _connected = false;
        protected Version _plugInVersion = new Version(1, 0, 0, 0);
        protected IServiceContainer _plugInManager;
        private bool _shuttingDown = false;

        /// <summary>
        /// Service identity
        /// </summary>
        public static String ServiceName = "TwinCAT.ProgressSplash";

        private bool _registered = false;

        /// <summary>
        /// Gets a reference to the hosting service manager.
        /// </summary>
        public IServiceContainer PlugInManager
        {
            get
            {
                return _plugInManager;
            }
        }

        /// <summary>
        /// Gets the (unique) name of the service.
        /// </summary>
        public String PlugInName
        {
            get
            {
                return ServiceName;
            }
        }

        /// <summary>
        /// Global version information.
        /// </summary>
        public Version PlugInVersion
        {
            get
            {
                return _plugInVersion;
            }
        }

        /// <summary>
        /// Raised after the host container has finished connecting individual components.
        /// </summary>
        /// <param name="componentContainer"></param>
        /// <param name="connectReason"></param>
        /// <param name="progress">The provider used to report progress.</param>
        public virtual void OnConnection(IServiceContainer componentContainer, ConnectReason connectReason, IProgressProvider progress)
        {
            // Once BeforeDisconnect has run, connecting again is refused with
            // PlugInShutDownException.
            if (_shuttingDown == true)
            {
                throw new PlugInShutDownException(this);
            }

            try
            {
                // The manager stored here backs all GetService, TryGetService and LookupServices
                // calls.
                _plugInManager = componentContainer;

                _connected = true;

                if (Connected != null)
                {
                    Connected(this, new PlugInEventArgs(this));
                }
            }
            finally
            {
                // This sits in a finally block, so the host sees the step as 100 percent done even
                // when a Connected handler throws.
                if (progress != null)
                {
                    progress.ProgressPercentage = 100;
                }
            }
        }



        /// <summary>
        /// Raised after all plug-ins calling OnConnectionCompleted()
        /// </summary>
        /// <param name="progress">The provider used to report progress.</param>
        public virtual void OnStartupComplete(IProgressProvider progress)
        {
            if (_shuttingDown == true)
            {
                throw new PlugInShutDownException(this);
            }

            _startupComplete = true;

            if (progress != null)
            {
                progress.ProgressPercentage = 100;
            }
        }

        /// <summary>
        /// Gets is the service is ready to do its work
        /// </summary>
        public bool IsPlugInReady
        {
            get
            {
                // Ready only after both start-up steps have run and before BeforeDisconnect.
                return _startupComplete && _startupCompleted && !_shuttingDown;
            }
        }

        /// <summary>
        /// Raised after the host container has finished loading, connecting, and starting all components.
        /// </summary>
        /// <param name="progress">The provider used to report progress.</param>
        public virtual void OnStartupCompleted(IProgressProvider progress)
        {
            // Order rule: OnStartupComplete must have run first. Otherwise this throws
            // ErrorException naming the plug-in.
            if (_startupComplete == false)
            {
                throw new ErrorException(string.Format(CultureInfo.CurrentCulture, "OnStartupComplete not called for PlugIn '{0}'", PlugInName));
            }

            if (_shuttingDown == true)
            {
                throw new PlugInShutDownException(this);
            }

            try
            {
                _startupCompleted = true;

                if (Started != null)
                {
                    Started(this, new PlugInEventArgs(this));
                }
            }
            finally
            {
                // Reported in finally, so progress completes even when a Started handler throws.
                if (progress != null)
                {
                    progress.ProgressPercentage = 100;
                }
            }
        }

        /// <summary>
        /// Gets the if the service is being shut down
        /// </summary>
        public bool IsPlugInShuttingDown
        {
            get
            {
                return _shuttingDown;
            }
        }

        /// <summary>
        /// Informs the component, that the host container, if disconnecting and destroying itself.
        /// </summary>
		/// <param name="progress">The provider that will report progress.</param>
        public virtual void OnDisconnection(IProgressProvider progress)
        {
            try
            {
                // Resets the lifecycle flags, so IsPlugInReady, IsStartupComplete and
                // IsStartupCompleted read false after disconnection.
                _shuttingDown = false;

                _plugInManager = null;

                _startupComplete = false;
                _startupCompleted = false;

                _registered = false;

                if (Disconnected != null)
                {
                    Disconnected(this, new PlugInEventArgs(this));
                }

                // Disposing last means Disconnected handlers still find the splash screen in
                // place.
                Dispose();
            }
            finally
            {
                if (progress != null)
                {
                    progress.ProgressPercentage = 100;
                }
            }
        }


        /// <summary>
        /// Asks the plug-in service if it is save to shutdown
        /// </summary>
        public virtual bool QueryShutdown(ShutdownReason shutdownReason, ShutDownQueryHint commandMode, IProgressProvider progress)
        {
            // Never refuses shutdown; progress is reported as complete first.
            if (progress != null)
            {
                progress.ProgressPercentage = 100;
            }

            return true;
        }

        /// <summary>
        /// Gets if OnStartupComplete was finished
        /// </summary>
        public bool IsStartupComplete
        {
            get
            {
                return _startupComplete;
            }
        }

        /// <summary>
        /// Gets if PlugIn is loaded and all OnStartupComplete was finished
        /// </summary>
        public bool IsStartupCompleted
        {
            get
            {
                return _startupCompleted;
            }
        }

        /// <summary>
        /// Gets or sets whether the plug-in is registered.
        /// </summary>
        public bool Registered
        {
            get
            {
                return _registered;
            }
            set
            {
                _registered = value;
            }
        }


         public  void BeforeStartupComplete() 
        {
        }



        /// <summary>
        /// This method is called just before disconnecting all plug-ins.
        /// </summary>
        public virtual void BeforeDisconnect()
        {
            // Set before Disconnecting is raised, so handlers already see IsPlugInShuttingDown as
            // true.
            _shuttingDown = true;

            if (Disconnecting != null)
            {
                Disconnecting(this, new PlugInEventArgs(this));
            }
        }

        #endregion

        #region IPlugInMetadata members

        /// <summary>
        /// Gets whether the service registers itself in the environment.
        /// </summary>
        public bool IsSelfRegistering
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the unique guid of the plugin
        /// </summary>
        public Guid PlugInGuid
        {
            get
            {
                // A fixed identity used when the container looks this plug-in up by guid. A new
                // Guid object is built on each read, but the value never changes.
                return new Guid("A60B73C0-883D-435d-A12D-3405D9D1A7D3");
            }
        }

        #endregion

        #region IGetService Members

        /// <summary>
        /// Is called if the component was connected
        /// </summary>
        public event EventHandler<PlugInEventArgs> Connected;

        /// <summary>
        /// Is called if the component was started, i.e. all components are connected
        /// </summary>
        public event EventHandler<PlugInEventArgs> Started;

        /// <summary>
        /// Is called if the component is about to be disconnected
        /// </summary>
        public event EventHandler<PlugInEventArgs> Disconnecting;

        /// <summary>
        /// Is called if the component was disconnected
        /// </summary>
        public event EventHandler<PlugInEventArgs> Disconnected;

        /// <summary>
        /// Returns a PlugIn component providing the serviceName is registered by the container.
        /// </summary>
        /// <param name="serviceName">The name of the service, as specified by the components PlugInName() method.</param>
        /// <returns>The requested service or null.</returns>
        public IPlugIn GetService(String serviceName)
        {
            // Requires a connected manager. Before OnConnection and after OnDisconnection,
            // _plugInManager is null and this lookup throws NullReferenceException.
            return _plugInManager.GetService(serviceName);
        }

        /// <summary>
        /// Returns a PlugIn component providing the type is registered by the container.
        /// </summary>
        /// <param name="type">The type of a service, as specified by the components PlugInName() method.</param>
        /// <returns>The requested service or null.</returns>
        public IPlugIn GetService(Type type)
        {
            return _plugInManager.GetService(type);
        }

        /// <summary>
        /// Returns a plug-in component providing the ID is registered by the container.
        /// </summary>
        /// <param name="guid">The guid of a service, as specified by the components PlugInGuid() method.</param>
        /// <returns>The requested service or null.</returns>
        public IPlugIn GetService(Guid guid)
        {
            return _plugInManager.GetService(guid);
        }

        /// <summary>
        /// Returns the plug-in component providing the serviceName is registered by the container.
        /// </summary>
        /// <param name="serviceName">The name of a service, as specified by the components PlugInName() method.</param>
        /// <param name="service">The requested service or null.</param>
        /// <returns>If the service could be retrieved.</returns>
        public bool TryGetService(String serviceName, out IPlugIn service)
        {
            return _plugInManager.TryGetService(serviceName, out service);
        }

        /// <summary>
        /// Returns the plug-in component providing the serviceType is registered by the container.
        /// </summary>
        /// <param name="guid">The guid of a service, as specified by the components PlugInGuid() method.</param>
        /// <param name="service">The requested service or null.</param>
        /// <returns>If the service could be retrieved.</returns>
        public bool TryGetService(Guid guid, out IPlugIn service)
        {
            return _plugInManager.TryGetService(guid, out service);
        }

        /// <summary>
        /// Returns all PlugIn components that match the given service type.
        /// </summary>
        /// <param name="type">The type of service.</param>
        /// <returns>List of components</returns>
        public IList<IPlugIn> LookupServices(Type type)
        {
            return _plugInManager.LookupServices(type);
        }

        /// <summary>
        /// Tries to find a component of a matching service type.
        /// </summary>
        /// <param name="type">The type of service.</param>
        /// <param name="service">The plugIn component providing this service.</param>
        /// <returns>True if a matching component was found</returns>
        public bool TryGetService(Type type, out IPlugIn service)
        {
            return _plugInManager.TryGetService(type, out service);
        }

        #endregion

    }
}
