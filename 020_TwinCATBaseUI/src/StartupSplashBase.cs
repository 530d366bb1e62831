using System;
using System.Drawing;

using TwinCAT.Core;

namespace TwinCAT.BaseUI
{
    /// <summary>
    ///  Base class of the splash screen for startup.
    /// </summary>
    class StartupSplashBase : INonModalIndicator, IDisposable
    {
        #region Public statics

        /// <summary>
        /// Toggles the splash screen between debug and release mode.
        /// </summary>
        public static bool DebugMode
        {
            // Forwards to the shared static splash screen, so setting it affects every instance.
            get{ return TwinCAT.BaseUI.SplashScreen.DebugMode;}
            set{ TwinCAT.BaseUI.SplashScreen.DebugMode = value;}
        }

        #endregion
        #region Fields

        /// <summary>
        /// Flag if fading should be suppressed.
        /// </summary>
        bool suppressFading;

        /// <summary>
        /// Background color of the Splash Screen.
        /// </summary>
        Color backColor;

        /// <summary>
        /// Background image of the Splash Screen.
        /// </summary>
        Image backImage;

        /// <summary>
        /// True from Show until Hide or OnDoubleClick; Dispose leaves it unchanged.
        /// </summary>
        bool isUsed = false;

        #endregion

        #region Construction and Destruction
                
        /// <summary>
        /// Only stores the settings; nothing is shown until Show. The image is handed to
        /// SplashScreen and never disposed here.
        /// </summary>
        public StartupSplashBase(Image backImage, Color backColor, bool suppressFading)
        {
            this.backImage = backImage;
            this.backColor = backColor;
            this.suppressFading = suppressFading;
        }
        
        /// <summary>
        /// Dispose(false) does nothing, so the finalizer never touches the shared splash screen.
        /// </summary>
        ~StartupSplashBase()
        {
            this.Dispose(false);
        }
        #endregion

        #region properties
    
        /// <summary>
        /// Get if the hide and show methods have to suppress the fading.
        /// </summary>
        public bool SuppressFading
        {
            get{ return this.suppressFading;}
        }

        /// <summary>
        /// Get the background color.
        /// </summary>
        public Color BackColor
        {
            get{ return this.backColor;}
        }

        /// <summary>
        /// Get the Image.
        /// </summary>
        public Image BackImage
        {
            get{ return this.backImage;}
        }

        #endregion


        
        #region Methods
        
        /// <summary>
        /// Show the Splash Screen without showing the Percent/Value bar on the lower right corner.
        /// </summary>
        public void Show()
        {
            this.Show(false);
        }

        public void BringToFront()
        {
            TwinCAT.BaseUI.SplashScreen.BringToFrontAsync();
        }
        /// <summary>
        /// Show the Splash Screen without showing the Percent/Value bar on the lower right corner.
        /// </summary>
        public void Show(bool immediately)
        {
            // Appearance is set before showing so the splash opens with this instance's color and
            // image, not earlier ones.
            TwinCAT.BaseUI.SplashScreen.SplashColor = this.backColor;
            TwinCAT.BaseUI.SplashScreen.SplashImage = this.backImage;
            TwinCAT.BaseUI.SplashScreen.ShowProgress = false;
            // Fading is skipped if either the instance or the caller asks; with plain bools, |
            // gives the same result as ||.
            if (suppressFading | immediately)
            {
                TwinCAT.BaseUI.SplashScreen.ShowImmediatly();
            }
            else
            {
                TwinCAT.BaseUI.SplashScreen.ShowSoftly();
            }

            isUsed = true;
        }
        
        /// <summary>
        /// Hide the splash screen.
        /// </summary>
        public void Hide()
        {
            this.Hide(false);
        }

        /// <summary>
        /// Hide the splash screen.
        /// </summary>
        /// <param name="immediately">If true, then hide the splash screen without fading.</param>
        public void Hide(bool immediately)
        {
            // Same rule as Show: either flag closes without fading.
            if (immediately || this.suppressFading)
            {
                TwinCAT.BaseUI.SplashScreen.CloseImmediatly();
            }
            else
            {
                TwinCAT.BaseUI.SplashScreen.CloseSoftly();
            }
            isUsed = false;
        }
        
        public bool IsUsed
        {
            get { return isUsed; }
        }
        
        /// <summary>
        /// Fired on double click event.
        /// </summary>
        protected virtual void OnDoubleClick()
        {
            // Uses only the instance's fading setting, like Hide(false).
            if (this.suppressFading)
            {
                TwinCAT.BaseUI.SplashScreen.CloseImmediatly();
            }
            else
            {
                TwinCAT.BaseUI.SplashScreen.CloseSoftly();
            }
            isUsed = false;
        }
        
        #endregion

        #region INonModalIndicator Members

        protected bool disposed = false;

        /// <summary>
        /// Only the disposing path destroys the splash screen.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                TwinCAT.BaseUI.SplashScreen.Destroy();
            }
        }
        /// <summary>
        /// Makes a call to <c>Dispose(true)</c>, that 
        /// properly disposes this instance.
        /// </summary>
        public void Dispose()
        {

            // Repeated calls are no-ops, so Destroy runs at most once per instance.
            if (!this.disposed)
            {
                this.Dispose(true);
                this.disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        #endregion

    }
    
}
