/*
 * Shows a fixed-size, borderless about window whose whole surface is a single ProductControl. Each
 * public property of the form reads and writes the matching property of that control, so the form
 * keeps no display state of its own. The constructor builds the control with designer defaults,
 * then replaces the caption with a resource format filled in with the product name from the
 * application info service. Key presses reach the form first: Escape closes it with Cancel, and
 * Return closes it with OK if the control validates.
 */
namespace TwinCAT.BaseUI
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using TwinCAT.BaseUI.Properties;
    using TwinCAT.PlugInFramework;
    using TwinCAT.Services;

    /// <summary>
    /// Dialog showing the product information.
    /// </summary>
    public class AboutDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Component container released by Dispose when non-null; InitializeComponent creates the
        /// product control directly and does not place it in this container.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// The only child control; it fills the client area and backs every property below, so it
        /// must exist before any of them is used, which InitializeComponent ensures by running
        /// first in the constructor.
        /// </summary>
        private ProductControl productControl1;

        /// <summary>
        /// Create an instance of the <see cref="AboutDialog"/>
        /// </summary>
        public AboutDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must run after InitializeComponent: that method sets a fixed caption, and the
            // formatted caption assigned next replaces it.
            string productName = SingletonPlugIn<ApplicationInfoService>.Instance.ProductName;
            // The resource string is used as a composite format with the product name as its only
            // argument, formatted with the current culture.
            Text = string.Format( CultureInfo.CurrentCulture, Resources.AboutDialog_Text, productName );
        }

        /// <summary>
        /// Create an instance of the <see cref="AboutDialog"/>
        /// </summary>
        public AboutDialog( Image aboutImage )
            : this()
        {
            // A null image keeps the value set by the parameterless constructor, which is null
            // from InitializeComponent, so passing null behaves like calling the other
            // constructor.
            if ( aboutImage != null )
            {
                // Image forwards to the product control, so the picture is stored on that control
                // rather than on the form.
                Image = aboutImage;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the managed path disposes the container; when disposing is false it is skipped
            // and only the base class cleans up.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            // Always reached, so the form and its child controls are released by the Form
            // implementation even when components is null.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Layout is suspended while the child control and form settings are applied, then resumed
        /// without an immediate layout pass. KeyPreview is what lets OnKeyDown see Escape and
        /// Return before the focused child does; border, control box and taskbar entry are switched
        /// off, so those keys are the only close path defined here. AutoScaleMode None keeps the
        /// 640 by 457 pixel size and the info rectangle unscaled at any screen DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.productControl1 = new ProductControl();
            this.SuspendLayout();
            this.productControl1.CopyrightText = null;
            this.productControl1.Dock = DockStyle.Fill;
            this.productControl1.Image = null;
            this.productControl1.InfoRectangle = new Rectangle( 383, 253, 246, 174 );
            this.productControl1.LinkAddress = "www.privalix.example";
            this.productControl1.LinkText = "Privalix Automation GmbH & Co. KG";
            this.productControl1.Location = new Point( 0, 0 );
            this.productControl1.Margin = new Padding( 5, 5, 3, 3 );
            this.productControl1.Name = "productControl1";
            this.productControl1.ProductVersionText = null;
            this.productControl1.ShowCopyright = true;
            this.productControl1.ShowLink = true;
            this.productControl1.ShowProductName = true;
            this.productControl1.ShowProductVersion = false;
            this.productControl1.ShowSerialKey = true;
            this.productControl1.ShowTimeLimit = false;
            this.productControl1.ShowVersion = true;
            this.productControl1.ShowTwinCATVersion = true;
            this.productControl1.Size = new Size( 640, 457 );
            this.productControl1.TabIndex = 1;
            this.productControl1.TimeLimitText = null;
            this.productControl1.VersionText = null;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size( 640, 457 );
            this.ControlBox = false;
            this.Controls.Add( this.productControl1 );
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.Text = "About TwinCAT Simulation Manager";
            this.ResumeLayout( false );
        }

        protected override void OnKeyDown( KeyEventArgs e )
        {
            // The base call raises the KeyDown event first, so subscribers see every key,
            // including the two that close the dialog.
            base.OnKeyDown( e );

            // Close on Escape, validate and close on Return
            if ( e.KeyCode == Keys.Escape )
            {
                // DialogResult is set before Close so a caller of ShowDialog receives Cancel.
                this.DialogResult = DialogResult.Cancel;
                Close();
                e.Handled = true;
            }
            else if ( e.KeyCode == Keys.Return )
            {
                // If validation fails the dialog stays open, but the key is still marked handled
                // below so the Return press goes no further.
                if ( productControl1.Validate() )
                {
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Background image, shown by the product control
        /// </summary>
        public override Image BackgroundImage
        {
            // Overrides the form's background image so the value lives on the product control;
            // this getter returns the same object as Image.
            get
            {
                return productControl1.Image;
            }
            set
            {
                productControl1.Image = value;
            }
        }

        /// <summary>
        /// Same backing value as BackgroundImage: both names read and write the product control's
        /// Image, so setting one changes the other.
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public Image Image
        {
            get
            {
                return productControl1.Image;
            }
            set
            {
                productControl1.Image = value;
            }
        }


        /// <summary>
        /// Rectangle handed unchanged to the product control; the designer default is at (383, 253)
        /// with a size of 246 by 174.
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public Rectangle InfoRectangle
        {
            get
            {
                return productControl1.InfoRectangle;
            }
            set
            {
                productControl1.InfoRectangle = value;
            }
        }

        /// <summary>
        /// Show the product name in the license window
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowProductName
        {
            get
            {
                return productControl1.ShowProductName;
            }
            set
            {
                productControl1.ShowProductName = value;
            }
        }

        /// <summary>
        /// Show link to the homepage in the about dialog
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowLink
        {
            get
            {
                return productControl1.ShowLink;
            }
            set
            {
                productControl1.ShowLink = value;
            }
        }

        /// <summary>
        /// Show the copyright on the about dialog
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowCopyright
        {
            get
            {
                return productControl1.ShowCopyright;
            }
            set
            {
                productControl1.ShowCopyright = value;
            }
        }

        /// <summary>
        /// Show the file version
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowVersion
        {
            get
            {
                return productControl1.ShowVersion;
            }
            set
            {
                productControl1.ShowVersion = value;
            }
        }

        /// <summary>
        /// Show the product version
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowProductVersion
        {
            // Starts false from InitializeComponent, as does ShowTimeLimit; the other Show flags
            // start true.
            get
            {
                return productControl1.ShowProductVersion;
            }
            set
            {
                productControl1.ShowProductVersion = value;
            }
        }

        /// <summary>
        /// Show the serial key in the license window
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowSerialKey
        {
            get
            {
                return productControl1.ShowSerialKey;
            }
            set
            {
                productControl1.ShowSerialKey = value;
            }
        }

        /// <summary>
        /// Show the twincat version
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowTwinCATVersion
        {
            get
            {
                return productControl1.ShowTwinCATVersion;
            }
            set
            {
                productControl1.ShowTwinCATVersion = value;
            }
        }

        /// <summary>
        /// Show the time limit in the license window
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public bool ShowTimeLimit
        {
            get
            {
                return productControl1.ShowTimeLimit;
            }
            set
            {
                productControl1.ShowTimeLimit = value;
            }
        }

        /// <summary>
        /// Name of the product that is displayed on the license window
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string ProductName
        {
            // Form's own ProductName is not virtual, so this property hides it: code holding an
            // AboutDialog reference gets the product control's value, while code holding a Control
            // or Form reference still gets the inherited one.
            get
            {
                return productControl1.ProductName;
            }
            set
            {
                productControl1.ProductName = value;
            }
        }

        /// <summary>
        /// Text of the link on the license window
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string LinkText
        {
            get
            {
                return productControl1.LinkText;
            }
            set
            {
                productControl1.LinkText = value;
            }
        }

        /// <summary>
        /// Address the link points to
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string LinkAddress
        {
            get
            {
                return productControl1.LinkAddress;
            }
            set
            {
                productControl1.LinkAddress = value;
            }
        }

        /// <summary>
        /// Text of the copyright on the about dialog
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string CopyrightText
        {
            get
            {
                return productControl1.CopyrightText;
            }
            set
            {
                productControl1.CopyrightText = value;
            }
        }

        /// <summary>
        /// Text shown for the version
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string VersionText
        {
            get
            {
                return productControl1.VersionText;
            }
            set
            {
                productControl1.VersionText = value;
            }
        }

        /// <summary>
        /// Text shown for the product version
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string ProductVersionText
        {
            get
            {
                return productControl1.ProductVersionText;
            }
            set
            {
                productControl1.ProductVersionText = value;
            }
        }

        /// <summary>
        /// Serial key
        /// </summary>
        [
        Browsable( true ),
        Category( "About Dialog" )
        ]
        public string SerialKeyText
        {
            // Read-only here: the serial key text can only be supplied through the product control
            // itself.
            get
            {
                return productControl1.SerialKeyText;
            }
        }
    }
}
