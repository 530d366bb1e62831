/*
 * Shows a borderless splash form with a status line and a progress bar on its own background STA
 * thread, and all of it is driven through static members. ShowSoftly or ShowImmediatly start that
 * thread through createUIThread, which blocks the caller until the form's handle exists; the
 * thread then runs the form's message loop until the form closes. A 50 ms WinForms timer on the
 * splash thread copies the shared status text, steps Opacity by a signed increment to fade in or
 * out, and recomputes the progress rectangle. The close calls only change the status and the
 * increment, or marshal Close onto the splash thread. Dispose resets the shared static state to
 * Closed so a later show can start a new thread. Public show and close calls are serialized on one
 * static lock, while per-instance values are read and written under a lock on the form itself.
 */
namespace TwinCAT.BaseUI
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using System.Threading;
    using System.Reflection;
    using TwinCAT.Core;

    /// <summary>
    /// At most one instance is held in _self at a time; the constructor is private, so instances
    /// come only from CreateSplash.
    /// </summary>
    public class SplashScreen : Form
    {
        /// <summary>
        /// When true, the constructor gives the form a Fixed3D border instead of none; it must be
        /// set before a splash is created to have any effect.
        /// </summary>
        public static bool DebugMode = false;
        #region Ctor, Dtor

        /// <summary>
        /// Serializes ShowImmediatly, ShowSoftly, CloseImmediatly and CloseSoftly, so the status
        /// checks and status changes in these methods don't interleave across threads.
        /// </summary>
        static object _externalSynchronizer = new object();
        /// <summary>
        /// The form starts fully transparent with the timer already running; createSplashAsync then
        /// sets the starting opacity, and the timer's increment decides from there whether the form
        /// fades.
        /// </summary>
        SplashScreen()
        {
            InitializeComponent();
            if (DebugMode == true)
            {
                FormBorderStyle = FormBorderStyle.Fixed3D;
            }
            // The serial key is hidden by default here; CreateSplash overrides this from
            // ShowSerialKey, but only when a SplashImage is set.
            productControl.ShowSerialKey = false;
            this.Enabled = true; // can't aware me the splash screen should look disabled
            Opacity = 0;
            timer1.Interval = TIMER_INTERVAL;
            timer1.Start();
        }

        /// <summary>
        /// Lets the splash appear without taking focus from whichever window is active.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        #endregion

        #region Modis

        /// <summary>
        /// Modifies the status
        /// </summary>
        /// <param name="status"></param>
        static void SetStatus(SplashStatus status)
        {
            if (status == _status) return;
            _status = status;
        }

        /// <summary>
        /// show the splash screen immediately (no blending)
        /// </summary>
        public static void ShowImmediatly()
        {
            // Opened and Closing are left alone. A splash still Opening is pushed straight to full
            // opacity, and a Closed one gets a new UI thread that shows the form at opacity 1 with
            // no fade.
            lock (_externalSynchronizer)
            {
                if (_status == SplashStatus.Opened)
                {
                    return;
                }

                if (_status == SplashStatus.Closing)
                {
                    return;
                }

                if (_status == SplashStatus.Opening)
                {
                    setOpacityAsync(1.0, 0.05);
                }
                else if (_status == SplashStatus.Closed)
                {
                    createUIThread(false);
                }
                // Status becomes Opened only after createUIThread has returned, that is, after the
                // form's handle exists.
                SetStatus(SplashStatus.Opened);
            }
        }

        /// <summary>
        /// Must be called with _externalSynchronizer held. It throws unless the status is Opening
        /// or Closed and no splash thread exists, so a second thread can't start before Dispose has
        /// cleared _threadUI.
        /// </summary>
        private static void createUIThread(bool soft)
        {
            if ((_status != SplashStatus.Opening) &&
                (_status != SplashStatus.Closed))
            {
                throw new ErrorException("SplashScreen Wrong Status");
            }
            if (_threadUI != null)
            {
                throw new ErrorException("SplashScreen Thread already started");
            }
            SetStatus(SplashStatus.Opening);


            // Remembers the main window's active control, if it can still take focus, so that
            // activateMainWindow can give focus back to it when the splash is disposed.
            Control ctrlMain = ProgressSplashService.ActiveMainWindowControl;
            if (ctrlMain != null && !ctrlMain.IsDisposed && ctrlMain.Enabled && ctrlMain.Visible)
            {
                _focusedMainFormControl = ProgressSplashService.ActiveMainWindowControl;
            }
            else
            {
                _focusedMainFormControl = null;
            }

            if (soft == true)
            {
                _threadUI = createThread(new ThreadStart(createSplashSoftly));
            }
            else
            {
                _threadUI = createThread(new ThreadStart(createSplashImmediately));
            }
            // Blocks the caller until OnHandleCreated signals createdEvent, or until a failure
            // before the handle existed signals it; the Reset re-arms the event for the next
            // creation.
            _threadUI.Start();
            createdEvent.WaitOne();
            createdEvent.Reset();

        }

        /// <summary>
        /// Show the (already) created splash screen with a 'blend-in' effect
        /// </summary>
        public static void ShowSoftly()
        {
            // Does nothing while Opened, Opening or Closing. From Closed it starts a thread whose
            // form begins at opacity 0 and is faded in by the timer.
            lock (_externalSynchronizer)
            {
                if ((_status == SplashStatus.Opened) ||
                    (_status == SplashStatus.Opening))
                {
                    return;
                }

                if (_status == SplashStatus.Closing)
                {
                    return;
                }
                createUIThread(true);
                SetStatus(SplashStatus.Opened);
            }
        }

        /// <summary>
        /// Closes the splash screen immediately
        /// </summary>
        public static void CloseImmediatly()
        {
            lock (_externalSynchronizer)
            {
                CloseImmediatlyInternal();
            }
        }
        /// <summary>
        /// Callers hold _externalSynchronizer, except timer1_Tick, which calls this from the splash
        /// thread once a fade-out reaches zero opacity.
        /// </summary>
        private static void CloseImmediatlyInternal()
        {
            if (_status == SplashStatus.Closed)
            {
                return;
            }

            // Status stays Closing until Dispose sets it to Closed, which happens after the form
            // is closed on the splash thread and disposed.
            SetStatus(SplashStatus.Closing);
            SplashScreen splashScreen = _self;
            MethodInvoker inv = new MethodInvoker(delegate
            {
                splashScreen.Close();
            });

            // Close must run on the thread that owns the form, so it is marshalled with Invoke,
            // which waits for it. Without a handle nothing is sent, and an
            // InvalidOperationException raised when the handle is lost mid-call is ignored.
            if (splashScreen != null && !splashScreen.IsDisposed && splashScreen.IsHandleCreated)
            {
                try
                {
                    splashScreen.Invoke(inv);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Closes the splash screen with a 'blend-out' effect
        /// </summary>
        public static void CloseSoftly()
        {
            lock (_externalSynchronizer)
            {
                // Only sets Closing and flips the increment negative; the timer does the fade and
                // closes the form once Opacity reaches zero.
                if (_status == SplashStatus.Closing) return;
                if (_status == SplashStatus.Closed) return;
                try
                {
                    SetStatus(SplashStatus.Closing);
                    triggerBlending();
                }
                finally
                {
                }
            }
        }
        /// <summary>
        /// Stores the increment under the form's lock and sets Opacity on the splash thread with
        /// BeginInvoke, without waiting. Before a handle exists, Opacity is set directly. Nothing
        /// happens when no splash exists.
        /// </summary>
        private static void setOpacityAsync(double opacity, double opacityInc)
        {
            SplashScreen splashScreen = _self;
            if (splashScreen != null)
            {
                lock (splashScreen)
                {
                    splashScreen._opacityIncrement = opacityInc;

                    Action<double> eh = (double inc) =>
                    {
                        splashScreen.Opacity = inc;
                    };

                    if (splashScreen.IsHandleCreated)
                    {
                        splashScreen.BeginInvoke(eh, new object[] { opacity });
                    }
                    else
                    {
                        splashScreen.Opacity = opacity;
                    }
                }

            }
        }
        private static void triggerBlending()
        {
            SplashScreen splashScreen = _self;
            if (splashScreen != null)
            {
                lock (splashScreen)
                {
                    if (!splashScreen.IsDisposed)
                    {
                        // A negative increment marks a fade-out. With _opacityDecrement at 0.08
                        // and a 50 ms tick, full opacity falls to zero in about 13 ticks, roughly
                        // 650 ms.
                        splashScreen._opacityIncrement = -splashScreen._opacityDecrement;
                    }
                }
            }
        }


        /// <summary>
        /// Same as CloseImmediatly, including taking the static lock.
        /// </summary>
        public static void Destroy()
        {
            CloseImmediatly();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Signed per-tick opacity step shared with the timer. A positive value fades in (0.05
        /// reaches full opacity in 20 ticks, about one second), a negative value fades out;
        /// IsBlendingIn and IsBlendingOut read its sign.
        /// </summary>
        double _opacityIncrement = 0.05;
        double _opacityDecrement = 0.08;

        /// <summary>
        /// Besides releasing components, this is where the shared static state is torn down. Focus
        /// goes back to the main window, and _threadUI and _self are cleared so createUIThread and
        /// createSplashAsync won't throw next time. Status then returns to Closed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                activateMainWindow();

                _threadUI = null;
                _self = null;
                SetStatus(SplashStatus.Closed);
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// Queued with BeginInvoke on the main window's thread, so the splash thread doesn't wait.
        /// The saved control is checked again there, since it may have been disposed, disabled or
        /// hidden in the meantime; in that case no control is made active.
        /// </summary>
        void activateMainWindow()
        {
            Form mainForm = ProgressSplashService.MainWindow;
            if (mainForm != null && !mainForm.IsDisposed)
            {
                MethodInvoker mi = new MethodInvoker(
                    delegate
                    {
                        if (_focusedMainFormControl != null &&
                            !_focusedMainFormControl.IsDisposed &&
                            _focusedMainFormControl.Enabled &&
                            _focusedMainFormControl.Visible
                            )
                        {
                            mainForm.ActiveControl = _focusedMainFormControl;
                        }
                        else
                        {
                            mainForm.ActiveControl = null;
                        }
                    });
                mainForm.BeginInvoke(mi);
            }
        }

        #endregion

        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Timer timer1;
        private Panel pnlStatus;
        private const int TIMER_INTERVAL = 50;
        /// <summary>
        /// Progress in percent, 0 to 100. The Progress setter writes it under the form's lock, and
        /// timer1_Tick turns it into a bar width.
        /// </summary>
        private double _completionFraction = 0.0;
        private Panel panelProgress;
        private ProductControl productControl;
        /// <summary>
        /// Filled area of pnlStatus, computed on each tick and drawn by pnlStatus_Paint; it stays
        /// empty until a tick yields a positive width.
        /// </summary>
        private Rectangle _progressRectangle;
        /// <summary>
        /// Counts ticks while the form is fading in or steady; pnlStatus_Paint draws nothing until
        /// the count exceeds 1.
        /// </summary>
        private int _actualTicks;

        private const string REG_KEY_INITIALIZATION = "Initialization";
        private const string REGVALUE_PB_MILISECOND_INCREMENT = "Increment";
        private const string REGVALUE_PB_PERCENTS = "Percents";


        #region InitializeComponent, CreateSplash

        IContainer components;
        /// <summary>
        /// Builds the child controls: the product control fills the top, and a bottom-docked panel
        /// holds the status label and the bordered progress panel. Double-clicks on the form, label
        /// and progress panel reach OnDoubleClick, while a double-click on the product control
        /// hides the form.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panelProgress = new System.Windows.Forms.Panel();
            this.productControl = new ProductControl();
            this.panelProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.Location = new System.Drawing.Point(34, 23);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(544, 16);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            // 
            // pnlStatus
            // 
            this.pnlStatus.BackColor = System.Drawing.Color.Transparent;
            this.pnlStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlStatus.Location = new System.Drawing.Point(36, 48);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(545, 28);
            this.pnlStatus.TabIndex = 1;
            this.pnlStatus.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            this.pnlStatus.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlStatus_Paint);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panelProgress
            // 
            this.panelProgress.Controls.Add(this.pnlStatus);
            this.panelProgress.Controls.Add(this.lblStatus);
            this.panelProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelProgress.Location = new System.Drawing.Point(0, 374);
            this.panelProgress.Name = "panelProgress";
            this.panelProgress.Size = new System.Drawing.Size(602, 101);
            this.panelProgress.TabIndex = 3;
            // 
            // productControl
            // 
            this.productControl.CopyrightText = null;
            this.productControl.Image = null;
            this.productControl.InfoRectangle = new System.Drawing.Rectangle(383, 253, 246, 174);
            this.productControl.LinkAddress = "www.privalix.com";
            this.productControl.LinkText = "Privalix Automation";
            this.productControl.Location = new System.Drawing.Point(0, 0);
            this.productControl.Margin = new System.Windows.Forms.Padding(5, 5, 3, 3);
            this.productControl.Name = "productControl";
            this.productControl.ProductVersionText = null;
            this.productControl.ShowCopyright = true;
            this.productControl.ShowLink = true;
            this.productControl.ShowProductName = true;
            this.productControl.ShowProductVersion = false;
            this.productControl.ShowSerialKey = true;
            this.productControl.ShowTimeLimit = false;
            this.productControl.ShowVersion = true;
            this.productControl.Size = new System.Drawing.Size(602, 362);
            this.productControl.TabIndex = 4;
            this.productControl.TabStop = false;
            this.productControl.TimeLimitText = null;
            this.productControl.VersionText = null;
            this.productControl.Resize += new System.EventHandler(this.productControl_Resize);
            this.productControl.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            // 
            // SplashScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(602, 475);
            this.Controls.Add(this.productControl);
            this.Controls.Add(this.panelProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashScreen";
            this.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            this.panelProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }



        /// <summary>
        /// Runs on the splash thread, so the form is created there and owned by it. The static Show
        /// flags are copied to the product control only when a SplashImage is set, and the
        /// control's size then follows the image; layout then sizes the form around it.
        /// </summary>
        static SplashScreen CreateSplash()
        {
            SplashScreen ss = new SplashScreen();
            ss.BackColor = SplashColor;
            Image img = SplashImage;
            if (img != null)
            {
                ss.productControl.BackgroundImage = SplashImage;
                ss.productControl.Size = SplashImage.Size;
                ss.productControl.ShowCopyright = ShowCopyright;
                ss.productControl.ShowLink = ShowLink;
                ss.productControl.ShowProductName = ShowProductName;
                ss.productControl.ShowProductVersion = ShowProductVersion;
                ss.productControl.ShowSerialKey = ShowSerialKey;
                ss.productControl.ShowTimeLimit = ShowTimeLimit;
                ss.productControl.ShowVersion = ShowVersion;
                ss.productControl.ShowTwinCATVersion = ShowTwinCATVersion;
            }

            ss.layout();
            return ss;
        }

        /// <summary>
        /// The static display flags are read only by CreateSplash, so a change takes effect on the
        /// next splash that is created.
        /// </summary>
        static bool _showCopyright = true;
        /// <summary>
        /// Gets or sets whether the copyright message should be shown on the splash screen or not
        /// </summary>
        public static bool ShowCopyright
        {
            get { return _showCopyright; }
            set { _showCopyright = value; }
        }

        static bool _showLink = true;
        /// <summary>
        /// Gets or sets whether the link should be shown in the upper left
        /// corner or not
        /// </summary>
        public static bool ShowLink
        {
            get { return _showLink; }
            set { _showLink = value; }
        }

        static bool _showProductName = true;
        /// <summary>
        /// Gets or sets wheter the product name (e.g. TwinCAT) is shown on the splash or not
        /// </summary>
        public static bool ShowProductName
        {
            get { return _showProductName; }
            set { _showProductName = value; }
        }

        static bool _showProductVersion = false;
        /// <summary>
        /// Gets or sets wheter the product version is shown on the splash or not
        /// </summary>
        public static bool ShowProductVersion
        {
            get { return _showProductVersion; }
            set { _showProductVersion = value; }
        }

        static bool _showSerialKey = true;
        /// <summary>
        /// Gets or sets whether the serial key should be shown or not
        /// </summary>
        public static bool ShowSerialKey
        {
            get { return _showSerialKey; }
            set { _showSerialKey = value; }
        }


        static bool _showTimeLimit = true;
        /// <summary>
        /// Gets or sets whether the time limit message should be shown on the lower
        /// left corner or not
        /// </summary>
        public static bool ShowTimeLimit
        {
            get { return _showTimeLimit; }
            set { _showTimeLimit = value; }
        }


        static bool _showVersion = true;
        /// <summary>
        /// Gets or sets whether the version number should be shown or not
        /// </summary>
        public static bool ShowVersion
        {
            get { return _showVersion; }
            set { _showVersion = value; }
        }


        static bool _showTwinCATVersion = true;
        /// <summary>
        /// Gets or sets whether the TwinCAT version number should be shown or not
        /// </summary>
        public static bool ShowTwinCATVersion
        {
            get { return _showTwinCATVersion; }
            set { _showTwinCATVersion = value; }
        }


        #endregion


        #region Creation

        // this is the only variable which is allowed to be
        // accessed outside the UI thread
        static SplashScreen _self = null;
        /// <summary>
        /// Main window control that had focus when the splash was created, or null;
        /// activateMainWindow restores it.
        /// </summary>
        static Control _focusedMainFormControl = null;

        /// <summary>
        /// Thread running the splash message loop; it is non-null from createUIThread until
        /// Dispose.
        /// </summary>
        static Thread _threadUI = null;
        /// <summary>
        /// Latest text from SetStatus; the timer copies it to lblStatus on the splash thread.
        /// </summary>
        static string _statusText = String.Empty;

        /// <summary>
        /// Lifecycle state. The show and close methods write it under _externalSynchronizer, and
        /// Dispose sets it back to Closed.
        /// </summary>
        static SplashStatus _status = SplashStatus.Closed;
        /// <summary>
        /// Manual-reset event that makes createUIThread wait until the splash handle exists.
        /// </summary>
        static System.Threading.ManualResetEvent createdEvent = new System.Threading.ManualResetEvent(false);

        static void createSplashImmediately()
        {
            createSplashAsync(false);
        }
        static void createSplashSoftly()
        {
            createSplashAsync(true);
        }
        /// <summary>
        /// Stays on the splash thread until the form closes, because Application.Run keeps pumping
        /// messages there. The transparent flag picks opacity 0 for a timer-driven fade-in, or 1
        /// for an immediate show.
        /// </summary>
        static void createSplashAsync(bool transparent)
        {
            if (_self != null)
            {
                throw new ErrorException("SplashScreen, Splash already created!");
            }
            try
            {
                _self = CreateSplash();

                if (transparent == true)
                {
                    _self.Opacity = 0.0;
                }
                else
                {
                    _self.Opacity = 1.0;
                }

                Application.Run(_self);
            }
            catch (Exception)
            {
                SplashScreen splashScreen = _self;
                // If creation failed before the handle existed, OnHandleCreated never set the
                // event, so it is set here to release the thread waiting in createUIThread; the
                // exception itself is dropped.
                if (splashScreen == null || splashScreen.beforeHandleCreated)
                {
                    createdEvent.Set();
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// Creates a background thread
        /// </summary>
        /// <param name="threadFunction">the thread function delegate</param>
        /// <returns>the thread</returns>
        static Thread createThread(ThreadStart threadFunction)
        {
            // The thread is a background thread, so it won't keep the process alive, and it is
            // STA, as WinForms needs for UI threads.
            Thread thread = new Thread(threadFunction);
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Name = "SplashScreen";
            return thread;
        }
        /// <summary>
        /// Brings the splash screen to the foreground.
        /// </summary>
        public static void BringToFrontAsync()
        {
            // Polls every 200 ms until the handle exists, then runs BringToFront on the splash
            // thread with Invoke, which waits for it. An InvalidOperationException from a closing
            // form is ignored.
            SplashScreen splashScreen = _self;
            if (splashScreen != null)
            {
                while (splashScreen.beforeHandleCreated)
                {
                    Thread.Sleep(200);
                }
                MethodInvoker del = new MethodInvoker(delegate
                {
                    splashScreen.BringToFront();
                });
                try
                {
                    splashScreen.Invoke(del);
                }
                catch (InvalidOperationException)
                {
                }

            }
        }
        /// <summary>
        /// True while a splash instance exists; _self is read again under the instance lock.
        /// </summary>
        public static bool IsUsed
        {
            get
            {
                SplashScreen splashScreen = _self;
                if (splashScreen == null)
                {
                    return false;
                }
                lock (splashScreen)
                {
                    return _self != null;
                }
            }
        }
        /// <summary>
        /// Set to false once the handle exists; BringToFrontAsync polls it, and createSplashAsync
        /// checks it after a failure.
        /// </summary>
        bool beforeHandleCreated = true;
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            beforeHandleCreated = false;
            createdEvent.Set();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Texts of up to 104 characters are kept whole. A longer text keeps its last 100
        /// characters behind a "... " prefix, so a 150-character text becomes 104 characters that
        /// end like the original.
        /// </summary>
        public static void SetStatus(string newStatus, bool setReference)
        {
            if (newStatus.Length <= 104)
            {
                _statusText = newStatus;
            }
            else
            {
                _statusText = String.Format(System.Globalization.CultureInfo.CurrentCulture, "... {0}", newStatus.Substring(newStatus.Length - 100, 100));
            }
        }

        public static void SetStatus(string newStatus)
        {
            SetStatus(newStatus, true);
        }

        #endregion
        #region MembersWithoutException

        /// <summary>
        /// Percent complete, stored on the instance under its lock. With no splash, get returns
        /// 100.0 and set does nothing.
        /// </summary>
        public static double Progress
        {
            get
            {
                SplashScreen splashScreen = _self;
                if (splashScreen != null)
                {
                    lock (splashScreen)
                    {
                        return splashScreen._completionFraction;
                    }
                }
                return 100.0;
            }
            set
            {
                SplashScreen splashScreen = _self;
                if (splashScreen != null)
                {
                    lock (splashScreen)
                    {
                        splashScreen._completionFraction = value;
                    }
                }
            }
        }

        /// <summary>
        /// True while the increment is positive and Opacity is still below 1.
        /// </summary>
        public static bool IsBlendingIn
        {
            get
            {
                SplashScreen splashScreen = _self;
                if (splashScreen != null)
                {
                    lock (splashScreen)
                    {
                        return splashScreen._opacityIncrement > 0 && splashScreen.Opacity < 1;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True while the increment is negative and Opacity is still above 0.
        /// </summary>
        public static bool IsBlendingOut
        {
            get
            {
                SplashScreen splashScreen = _self;
                if (splashScreen != null)
                {
                    lock (splashScreen)
                    {
                        return splashScreen._opacityIncrement < 0 && splashScreen.Opacity > 0;
                    }
                }
                return false;
            }
        }




        /// <summary>
        /// Runs every 50 ms on the splash thread. With a positive increment it counts a tick and
        /// raises Opacity until it reaches 1. With a non-positive increment it lowers Opacity while
        /// it is above 0; once Opacity is 0, it closes the form and skips the progress update.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            lblStatus.Text = _statusText;
            if (_opacityIncrement > 0)
            {
                _actualTicks++;

                if (Opacity < 1)
                {
                    Opacity = Opacity + _opacityIncrement;
                }
            }
            else if (Opacity > 0)
            {
                Opacity = Opacity + _opacityIncrement;
            }
            else
            {
                CloseImmediatlyInternal();
                return;
            }

            if (_self != null)
            {
                if (ShowProgress)
                {
                    // Width is the given percentage of the bar's client width; for example, 25 on
                    // a 580-pixel client width gives floor(580 * 0.25) = 145. A zero width leaves
                    // the previous rectangle in place.
                    int width = (int)Math.Floor(pnlStatus.ClientRectangle.Width * (_completionFraction / 100));
                    int height = pnlStatus.ClientRectangle.Height;
                    int x = pnlStatus.ClientRectangle.X;
                    int y = pnlStatus.ClientRectangle.Y;
                    if (width > 0 && height > 0)
                    {
                        _progressRectangle = new Rectangle(x, y, width, height);
                        pnlStatus.Invalidate(pnlStatus.ClientRectangle);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the stored rectangle with a horizontal blue gradient. Nothing is drawn before the
        /// second tick or while no rectangle has been computed.
        /// </summary>
        private void pnlStatus_Paint(object sender, PaintEventArgs e)
        {
            if (ShowProgress)
            {
                if ((e.ClipRectangle.Width > 0) && (_actualTicks > 1) && (_progressRectangle != Rectangle.Empty)
    )
                {
                    System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(_progressRectangle,
                        Color.FromArgb(50, 50, 200), Color.FromArgb(150, 150, 255), System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                    e.Graphics.FillRectangle(brush, _progressRectangle);
                    brush.Dispose();
                }
            }
        }

        private void SplashScreen_DoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick();
        }
        /// <summary>
        /// <para>
        /// Called whenever the user double clicks on the SplashScreen.</para><para>
        ///  Override OnDoubleClick to run you own code.</para>
        /// </summary>

        protected virtual void OnDoubleClick()
        {
        }
        static bool showProgress = true;
        /// <summary>
        /// With progress shown, the client area is the product control plus the progress panel,
        /// e.g. 602 x (362 + 101) = 602 x 463 at designer sizes. The label and the bar then span
        /// the width less 10 pixels on each side. Otherwise the panel is hidden and the form
        /// matches the product control; this runs again on every product control resize.
        /// </summary>
        void layout()
        {
            Size wantedSize;
            if (showProgress)
            {
                // show progress bas
                wantedSize = new Size(productControl.Size.Width, productControl.Height + panelProgress.Height);
                lblStatus.Size = new Size(wantedSize.Width - 20, lblStatus.Height);
                lblStatus.Location = new Point(10, lblStatus.Location.Y);
                pnlStatus.Size = new Size(wantedSize.Width - 20, pnlStatus.Height);
                pnlStatus.Location = new Point(10, pnlStatus.Location.Y);
                panelProgress.Visible = true;

            }
            else
            {
                // hide progress bar
                wantedSize = productControl.Size;
                panelProgress.Visible = false;
            }
            ClientSize = wantedSize;

        }
        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void productControl_Resize(object sender, EventArgs e)
        {
            layout();
        }

        /// <summary>
        /// Read by layout, timer1_Tick and pnlStatus_Paint; layout applies it only when the form is
        /// built or the product control resizes.
        /// </summary>
        public static bool ShowProgress
        {
            get { return showProgress; }
            set
            {
                if (showProgress != value)
                {
                    showProgress = value;
                }
            }
        }

        static Image splashImage = null;
        /// <summary>
        /// Setting a different image while a splash exists pushes it to the product control's
        /// BackgroundImage on the splash thread; CreateSplash also uses it for the next splash.
        /// </summary>
        public static Image SplashImage
        {
            get { return splashImage; }
            set
            {
                if (value != splashImage)
                {
                    splashImage = value;
                    if (_self != null)
                    {
                        setSplashImage(value);
                    }

                }
            }
        }
        private delegate void setSplashImageDel(System.Drawing.Image image);
        /// <summary>
        /// When called from another thread it calls itself through Invoke, so the assignment runs
        /// on the splash thread. Callers check that _self is non-null first.
        /// </summary>
        static void setSplashImage(System.Drawing.Image value)
        {
            if (_self.InvokeRequired)
            {
                Delegate del = new setSplashImageDel(setSplashImage);
                _self.Invoke(del, new object[] { value });
            }
            else
            {
                if (_self.productControl.BackgroundImage != value)
                {
                    _self.productControl.BackgroundImage = value;
                }
            }
        }
        static Color splashColor;
        /// <summary>
        /// Works like SplashImage: a change reaches a live splash through setBackColor, and
        /// CreateSplash applies the color to each new splash.
        /// </summary>
        public static Color SplashColor
        {
            get { return splashColor; }
            set
            {
                if (value != splashColor)
                {
                    splashColor = value;
                    if (_self != null)
                    {
                        setBackColor(value);
                    }

                }
            }
        }
        private delegate void setBackColorDel(System.Drawing.Color value);
        static void setBackColor(System.Drawing.Color value)
        {
            if (_self.InvokeRequired)
            {
                Delegate del = new setBackColorDel(setBackColor);
                _self.Invoke(del, new object[] { value });
            }
            else
            {
                _self.BackColor = value;
            }
        }
        /// <summary>
        /// Keeps the progress panel's background the same as the form's.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                panelProgress.BackColor = value;
                base.BackColor = value;
            }
        }
        /// <summary>
        /// The form's BackgroundImage is routed to the product control's Image property rather than
        /// to the form itself.
        /// </summary>
        public override Image BackgroundImage
        {
            get
            {
                return productControl.Image;
            }
            set
            {
                productControl.Image = value;
            }
        }
        #endregion


    }
}
