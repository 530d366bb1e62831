/*
 * Shows a borderless splash window for a fixed time and then closes itself. Each constructor first
 * builds the designer controls and then calls an Init overload. These overloads fall back from an
 * explicit file to the default bitmap beside the executable. All of them end in the overload that
 * sets the background image and starts the close timer. When the timer ticks, the form closes,
 * raises Finished and disposes itself. If no image can be found, construction ends in an
 * ArgumentNullException.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TwinCAT.PlugInFramework;

namespace TwinCAT.BaseUI
{
	public partial class StartupForm : Form
	{
		private bool _debugMode = false;

        public const string DefaultBitmapName = "StartupSplash.bmp";
        /// <summary>
        /// The value is in milliseconds because it goes straight into Timer.Interval, so it gives
        /// three seconds.
        /// </summary>
        public const int DefaultTime = 3000;

		public StartupForm()
		{
            InitializeComponent();
            this.Init(DefaultTime);
		}


        public StartupForm(int visibleTime)
        {
            InitializeComponent();
            this.Init(visibleTime);
        }


        public StartupForm(Assembly assembly, string resourceName, int visibleTime)
        {
            InitializeComponent();
            // A null image from the resource loader makes Init throw ArgumentNullException.
            Image img = SingletonPlugIn<TwinCAT.Services.ResourceLoader>.Instance.LoadBitmapFromManifest(assembly, resourceName);
            this.Init(img, visibleTime);
        }



        public StartupForm(Image image, int visibleTime)
        {
            InitializeComponent();
            this.Init(image, visibleTime);
        }



        public StartupForm(string bitmapFile, int visibleTime)
        {
            InitializeComponent();
            this.Init(bitmapFile, visibleTime);
        }


        private void Init(int visibleTime)
        {
            Bitmap image = null;
            // If the default file is missing, image stays null and the call below throws.
            if (File.Exists(StartupForm.DefaultBitmapFile))
            {
                image = new Bitmap(StartupForm.DefaultBitmapFile);
            }
            this.Init(image, visibleTime);
        }


        private void Init(string bitmapFile, int visibleTime)
        {
            Bitmap image = null;
            // A missing file does not fail here but falls back to the default bitmap, which can
            // still throw if that file is missing too.
            if (File.Exists(bitmapFile))
            {
                image = new Bitmap(bitmapFile);
                this.Init(image, visibleTime);
                return;
            }
            this.Init(visibleTime);
        }

        private void Init(Image startupBitmap, int visibleTime)
        {
            if (startupBitmap == null)
            {
                throw new ArgumentNullException("startupBitmap");
            }
            // This fixed grey fills the area that the Zoom image layout leaves uncovered around
            // the bitmap.
            Color color = Color.FromArgb(160, 169, 176);
            this.productControl1.BackColor = color;
            this.productControl1.BackgroundImage = startupBitmap;
            // The WinForms Timer rejects an interval below 1, so visibleTime must be at least 1
            // millisecond.
            this.closeTimer.Interval = visibleTime;
            this.closeTimer.Start();
        }

        public bool DebugMode
        {
		    get 
            {
			    return this._debugMode;
		    }
		    set 
            {
                this._debugMode = value;
            }
        }
        /// <summary>
        /// For an executable in folder D this returns D\StartupSplash.bmp.
        /// </summary>
        public static string DefaultBitmapFile
        {
            get
            {
                string s = System.Windows.Forms.Application.ExecutablePath;
                string folder = Path.GetDirectoryName(s);
                return folder + @"\" + DefaultBitmapName;
            }
        }

        /// <summary>
        /// Finished is raised after Close and before Dispose, so handlers still get a form that has
        /// not been disposed.
        /// </summary>
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
            this.OnStartupSplashFinished();
            this.Dispose();
        }

        public event EventHandler Finished;

        private void OnStartupSplashFinished()
        {
            if (this.Finished != null)
            {
                this.Finished(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returning true lets the splash appear without taking focus from the active window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }


        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// A click closes the form early, but Finished is raised only from the timer tick, so it is
        /// not raised on this path.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            this.Close();
        }
    }
}
