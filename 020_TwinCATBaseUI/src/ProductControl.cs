using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

using TwinCAT.BaseUI.Properties;
using TwinCAT.Utilities.UI;
using System.ComponentModel;

namespace TwinCAT.BaseUI
{
    using TwinCAT.Services;

    /// <summary>
    /// Displays the product information of the about dialog.
    /// </summary>
    public class ProductControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblProductName;
        private System.Windows.Forms.LinkLabel lblLink;
        private System.Windows.Forms.Label lblVersionHeader;
        private System.Windows.Forms.Label lblCopyright;
        /// <summary>
        /// Holds every text row and is moved and sized through InfoRectangle, so callers can place
        /// the information area on the background image.
        /// </summary>
        private System.Windows.Forms.Panel pnlInfo;
        private System.Windows.Forms.Label lblVersionText;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelLabels;
        private System.Windows.Forms.Panel panelVersion;
        private System.Windows.Forms.Panel panelProductversion;
        private System.Windows.Forms.Panel panelTwinCATVersion;
        private Label labelProdVersionHeader;
        private Label labelProdVersionText;
        private Panel panelSerialKey;
        private Label labelKeyHeader;
        private Panel panelTimeLimit;
        private Label labelTimeLimitHeader;
        private Label labelTimeLimit;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        // License Controls

        private bool _showProductVersion;
        /// <summary>
        /// Starts false, like _showProductVersion; for TwinCAT 2, UpdateLicenseContents switches it
        /// through ShowTimeLimit according to the license's time limitation.
        /// </summary>
        private bool _showTimeLimit;   
        // AboutDialog fields
        private string _productName;
        /// <summary>
        /// These backing fields stay null until a property sets them; OnHandleCreated treats a null
        /// or empty product name or version text as "not set" and fills in defaults.
        /// </summary>
        private string _linkText;
        private string _linkAddress;
        private string _copyrightText;
        private string _versionText;
        private string _productVersionText;
        private string _serialKeyText;
        private string _timeLimitText;
        /// <summary>
        /// These Show flags default to true, while _showProductVersion and _showTimeLimit default
        /// to false; the constructor copies each flag onto its row.
        /// </summary>
        private bool _showProductName = true;
        private bool _showLink = true;
        private bool _showCopyright = true;
        private bool _showVersion = true;
        private bool _showSerialKey = true;
        private bool _showTwinCATVersion = true;
        private Label labelTwinCATVersion;
        private Label labelTwinCATVersionHeader;
        private TextBox textBoxProductKey;

        /// <summary>
        /// PoductControl
        /// </summary>
        public ProductControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Written to the field rather than through ShowSerialKey, so OnShowSerialKeyChanged
            // and its license refresh do not run while the control is still being built.
            _showSerialKey = LicenseService.SupportsLicensing;// Set visibility of license field.
            // InitializeComponent leaves every row visible, so each flag is applied here to hide
            // the rows that start off.
            lblProductName.Visible = _showProductName;
            lblLink.Visible = _showLink;
            lblCopyright.Visible = _showCopyright;
            panelVersion.Visible = _showVersion;
            // Adjust license controls visibility.
            panelTimeLimit.Visible = _showTimeLimit;
            panelProductversion.Visible = _showProductVersion;
            panelSerialKey.Visible = _showSerialKey;
            panelTwinCATVersion.Visible = _showTwinCATVersion;

            // Set Default Values
            LinkText = Resources.AboutDialog_LinkName;
            // LinkText above registered the link while _linkAddress was still null; setting the
            // address afterwards rebuilds the link so that it spans the whole text and carries
            // this address.
            LinkAddress = Resources.AboutDialog_LinkAddress;
        }
        /// <summary>
        /// PoductControl
        /// </summary>
        public ProductControl(System.Drawing.Image aboutImage) : this()
        {
            // A null image is ignored, so OnHandleCreated can still load a default image from
            // disk.
            if (aboutImage != null)
                this.Image = aboutImage;
        }

        /// <summary>
        /// On key down.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape or Return closes the hosting form; base.OnKeyDown still runs afterwards, so
            // handlers attached to KeyDown still see the key.
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
                if (ParentForm != null)
                    ParentForm.Close();

            base.OnKeyDown(e);
        }
        /// <summary>
        /// On Handle created.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // The base call comes first so that handle-created subscribers run before the defaults
            // below are applied.
            base.OnHandleCreated(e);
            if (DesignModeEvaluator.ProcessingMode)
            {
                // A default image is looked up only when the caller supplied none; if no file is
                // found, the background stays empty.
                if (Image == null)
                {
                    string defaultImage = GetDefaultImage();
                    if (defaultImage != null)
                        Image = System.Drawing.Image.FromFile(defaultImage);
                }

                // Caller-set values win; ApplicationService only fills a product name or version
                // text that is still null or empty.
                if (_productName == null || _productName == string.Empty)
                    ProductName = ApplicationService.ProductName;
                if (_versionText == null || _versionText == string.Empty)
                    VersionText = ApplicationService.ProductVersion.ToString(3);

                // Unlike the name and version, the TwinCAT version label is always overwritten
                // here, as a three-field version string.
                labelTwinCATVersion.Text = ApplicationService.TwinCATVersion.ToString(3);

                // The license services are queried only when at least one license row (key or time
                // limit) is wanted.
                if (_showSerialKey || _showTimeLimit)
                    UpdateLicenseContents();

            }
        }
        /// <summary>
        /// Gets the default product about image.
        /// </summary>
        /// <returns></returns>
        private static string GetDefaultImage()
        {
            string defaultImage = null;
            // The candidates are tried in this fixed order in BaseUIModule.DllDirectoryPath; the
            // first file that exists is returned as a full path, and null is returned if none
            // exists. For example, if only About.png and About.bmp are present, About.png wins.
            string[] filenames = new string[] { "About.jpg", "About.gif", "About.png", "About.bmp" };
            string basePath = BaseUIModule.DllDirectoryPath; 
            for (int i = 0; i < filenames.Length; i++)
            {
                string filePath = Path.Combine(basePath, filenames[i]);
                if (File.Exists(filePath))
                {
                    defaultImage = filePath;
                    break;
                }
            }
            return defaultImage;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag for disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed components container is released, and only when called from Dispose
            // rather than from a finalizer.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblProductName = new Label();
            lblLink = new LinkLabel();
            lblVersionHeader = new Label();
            lblCopyright = new Label();
            pnlInfo = new Panel();
            flowLayoutPanelLabels = new FlowLayoutPanel();
            panelVersion = new Panel();
            lblVersionText = new Label();
            panelProductversion = new Panel();
            labelProdVersionText = new Label();
            labelProdVersionHeader = new Label();
            panelSerialKey = new Panel();
            textBoxProductKey = new TextBox();
            labelKeyHeader = new Label();
            panelTimeLimit = new Panel();
            labelTimeLimit = new Label();
            labelTimeLimitHeader = new Label();
            panelTwinCATVersion = new Panel();
            labelTwinCATVersion = new Label();
            labelTwinCATVersionHeader = new Label();
            pnlInfo.SuspendLayout();
            flowLayoutPanelLabels.SuspendLayout();
            panelVersion.SuspendLayout();
            panelProductversion.SuspendLayout();
            panelSerialKey.SuspendLayout();
            panelTimeLimit.SuspendLayout();
            panelTwinCATVersion.SuspendLayout();
            SuspendLayout();
            // 
            // lblProductName
            // 
            lblProductName.BackColor = Color.Transparent;
            lblProductName.Dock = DockStyle.Top;
            lblProductName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblProductName.Location = new Point(0, 0);
            lblProductName.Name = "lblProductName";
            lblProductName.Size = new Size(246, 30);
            lblProductName.TabIndex = 0;
            lblProductName.Text = "Product Name";
            lblProductName.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblLink
            // 
            lblLink.BackColor = Color.Transparent;
            lblLink.Location = new Point(3, 8);
            lblLink.Name = "lblLink";
            lblLink.Size = new Size(500, 22);
            lblLink.TabIndex = 2;
            lblLink.TabStop = true;
            lblLink.Text = "Privalix GmbH";
            lblLink.TextAlign = ContentAlignment.MiddleLeft;
            lblLink.LinkClicked += linkLabel1_LinkClicked;
            // 
            // lblVersionHeader
            // 
            lblVersionHeader.BackColor = Color.Transparent;
            lblVersionHeader.Dock = DockStyle.Left;
            lblVersionHeader.Location = new Point(0, 0);
            lblVersionHeader.Name = "lblVersionHeader";
            lblVersionHeader.Size = new Size(88, 22);
            lblVersionHeader.TabIndex = 0;
            lblVersionHeader.Text = "Version:";
            lblVersionHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblCopyright
            // 
            lblCopyright.BackColor = Color.Transparent;
            lblCopyright.Location = new Point(3, 30);
            lblCopyright.Name = "lblCopyright";
            lblCopyright.Size = new Size(500, 22);
            lblCopyright.TabIndex = 3;
            lblCopyright.Text = "Copyright (c) 2012";
            lblCopyright.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlInfo
            // 
            pnlInfo.BackColor = Color.Transparent;
            pnlInfo.Controls.Add(flowLayoutPanelLabels);
            pnlInfo.Controls.Add(lblProductName);
            pnlInfo.Location = new Point(383, 253);
            pnlInfo.Name = "pnlInfo";
            pnlInfo.Size = new Size(246, 174);
            pnlInfo.TabIndex = 7;
            // 
            // flowLayoutPanelLabels
            // 
            flowLayoutPanelLabels.BackColor = Color.Transparent;
            flowLayoutPanelLabels.Controls.Add(lblLink);
            flowLayoutPanelLabels.Controls.Add(lblCopyright);
            flowLayoutPanelLabels.Controls.Add(panelVersion);
            flowLayoutPanelLabels.Controls.Add(panelProductversion);
            flowLayoutPanelLabels.Controls.Add(panelSerialKey);
            flowLayoutPanelLabels.Controls.Add(panelTimeLimit);
            flowLayoutPanelLabels.Controls.Add(panelTwinCATVersion);
            flowLayoutPanelLabels.Dock = DockStyle.Fill;
            flowLayoutPanelLabels.Location = new Point(0, 30);
            flowLayoutPanelLabels.Name = "flowLayoutPanelLabels";
            flowLayoutPanelLabels.Padding = new Padding(0, 8, 0, 0);
            flowLayoutPanelLabels.Size = new Size(246, 144);
            flowLayoutPanelLabels.TabIndex = 1;
            // 
            // panelVersion
            // 
            panelVersion.Controls.Add(lblVersionText);
            panelVersion.Controls.Add(lblVersionHeader);
            panelVersion.Location = new Point(3, 52);
            panelVersion.Margin = new Padding(3, 0, 3, 0);
            panelVersion.Name = "panelVersion";
            panelVersion.Size = new Size(500, 22);
            panelVersion.TabIndex = 4;
            // 
            // lblVersionText
            // 
            lblVersionText.BackColor = Color.Transparent;
            lblVersionText.Dock = DockStyle.Fill;
            lblVersionText.Location = new Point(88, 0);
            lblVersionText.Name = "lblVersionText";
            lblVersionText.Size = new Size(412, 22);
            lblVersionText.TabIndex = 1;
            lblVersionText.Text = "Version:";
            lblVersionText.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelProductversion
            // 
            panelProductversion.Controls.Add(labelProdVersionText);
            panelProductversion.Controls.Add(labelProdVersionHeader);
            panelProductversion.Location = new Point(3, 74);
            panelProductversion.Margin = new Padding(3, 0, 3, 0);
            panelProductversion.Name = "panelProductversion";
            panelProductversion.Size = new Size(500, 22);
            panelProductversion.TabIndex = 5;
            // 
            // labelProdVersionText
            // 
            labelProdVersionText.Dock = DockStyle.Fill;
            labelProdVersionText.Location = new Point(88, 0);
            labelProdVersionText.Name = "labelProdVersionText";
            labelProdVersionText.Size = new Size(412, 22);
            labelProdVersionText.TabIndex = 1;
            labelProdVersionText.Text = "Prod.Version";
            labelProdVersionText.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelProdVersionHeader
            // 
            labelProdVersionHeader.Dock = DockStyle.Left;
            labelProdVersionHeader.Location = new Point(0, 0);
            labelProdVersionHeader.Name = "labelProdVersionHeader";
            labelProdVersionHeader.Size = new Size(88, 22);
            labelProdVersionHeader.TabIndex = 0;
            labelProdVersionHeader.Text = "Product Version: ";
            labelProdVersionHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelSerialKey
            // 
            panelSerialKey.Controls.Add(textBoxProductKey);
            panelSerialKey.Controls.Add(labelKeyHeader);
            panelSerialKey.Location = new Point(3, 96);
            panelSerialKey.Margin = new Padding(3, 0, 3, 0);
            panelSerialKey.Name = "panelSerialKey";
            panelSerialKey.Size = new Size(500, 22);
            panelSerialKey.TabIndex = 0;
            // 
            // textBoxProductKey
            // 
            textBoxProductKey.BackColor = Color.White;
            textBoxProductKey.Dock = DockStyle.Left;
            textBoxProductKey.Location = new Point(88, 0);
            textBoxProductKey.Margin = new Padding(3, 5, 3, 3);
            textBoxProductKey.Name = "textBoxProductKey";
            textBoxProductKey.Size = new Size(100, 20);
            textBoxProductKey.TabIndex = 1;
            textBoxProductKey.Validating += textBoxProductKey_Validating;
            textBoxProductKey.Validated += textBoxProductKey_Validated;
            // 
            // labelKeyHeader
            // 
            labelKeyHeader.Dock = DockStyle.Left;
            labelKeyHeader.Location = new Point(0, 0);
            labelKeyHeader.Name = "labelKeyHeader";
            labelKeyHeader.Size = new Size(88, 22);
            labelKeyHeader.TabIndex = 0;
            labelKeyHeader.Text = "Product Key: ";
            labelKeyHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelTimeLimit
            // 
            panelTimeLimit.Controls.Add(labelTimeLimit);
            panelTimeLimit.Controls.Add(labelTimeLimitHeader);
            panelTimeLimit.Location = new Point(3, 118);
            panelTimeLimit.Margin = new Padding(3, 0, 3, 0);
            panelTimeLimit.Name = "panelTimeLimit";
            panelTimeLimit.Size = new Size(500, 22);
            panelTimeLimit.TabIndex = 1;
            // 
            // labelTimeLimit
            // 
            labelTimeLimit.Dock = DockStyle.Fill;
            labelTimeLimit.Location = new Point(88, 0);
            labelTimeLimit.Name = "labelTimeLimit";
            labelTimeLimit.Size = new Size(412, 22);
            labelTimeLimit.TabIndex = 1;
            labelTimeLimit.Text = "DATE";
            labelTimeLimit.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelTimeLimitHeader
            // 
            labelTimeLimitHeader.Dock = DockStyle.Left;
            labelTimeLimitHeader.Location = new Point(0, 0);
            labelTimeLimitHeader.Name = "labelTimeLimitHeader";
            labelTimeLimitHeader.Size = new Size(88, 22);
            labelTimeLimitHeader.TabIndex = 0;
            labelTimeLimitHeader.Text = "Time Limit: ";
            labelTimeLimitHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelTwinCATVersion
            // 
            panelTwinCATVersion.Controls.Add(labelTwinCATVersion);
            panelTwinCATVersion.Controls.Add(labelTwinCATVersionHeader);
            panelTwinCATVersion.Location = new Point(3, 140);
            panelTwinCATVersion.Margin = new Padding(3, 0, 3, 0);
            panelTwinCATVersion.Name = "panelTwinCATVersion";
            panelTwinCATVersion.Size = new Size(500, 22);
            panelTwinCATVersion.TabIndex = 1;
            // 
            // labelTwinCATVersion
            // 
            labelTwinCATVersion.Dock = DockStyle.Fill;
            labelTwinCATVersion.Location = new Point(88, 0);
            labelTwinCATVersion.Name = "labelTwinCATVersion";
            labelTwinCATVersion.Size = new Size(412, 22);
            labelTwinCATVersion.TabIndex = 7;
            labelTwinCATVersion.Text = "Version";
            labelTwinCATVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelTwinCATVersionHeader
            // 
            labelTwinCATVersionHeader.Dock = DockStyle.Left;
            labelTwinCATVersionHeader.Location = new Point(0, 0);
            labelTwinCATVersionHeader.Name = "labelTwinCATVersionHeader";
            labelTwinCATVersionHeader.Size = new Size(88, 22);
            labelTwinCATVersionHeader.TabIndex = 6;
            labelTwinCATVersionHeader.Text = "TwinCAT:";
            labelTwinCATVersionHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ProductControl
            // 
            BackgroundImageLayout = ImageLayout.Zoom;
            Controls.Add(pnlInfo);
            Margin = new Padding(5, 5, 3, 3);
            Name = "ProductControl";
            Size = new Size(640, 457);
            pnlInfo.ResumeLayout(false);
            flowLayoutPanelLabels.ResumeLayout(false);
            panelVersion.ResumeLayout(false);
            panelProductversion.ResumeLayout(false);
            panelSerialKey.ResumeLayout(false);
            panelSerialKey.PerformLayout();
            panelTimeLimit.ResumeLayout(false);
            panelTwinCATVersion.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion

        #region Display Events
        /// <summary>
        /// LinkData is the address stored by OnLinkTextChanged or OnLinkAddressChanged;
        /// Process.Start opens it, and a link without string data does nothing.
        /// </summary>
        private void linkLabel1_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e)
        {
            string linkName = e.Link.LinkData as string;
            if (linkName != null)
                System.Diagnostics.Process.Start(linkName);
        }
        #endregion

        #region Overrides
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Validate raises the key box's Validating event; when that handler sets e.Cancel
            // after a rejected key, Validate returns false and the dialog stays open.
            if(this.Validate())
                this.ParentForm.Close();
        }

        private void textBoxProductKey_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (LicenseService != null)
                {
                    // Nothing is written when the product is already licensed or licensing is
                    // unsupported, so the typed text is simply left as it is.
                    if (LicenseService.IsProductLicensed || !LicenseService.SupportsLicensing)
                        return;

                    // The key is upper-cased before it is handed to the license service, so input
                    // in lower case or mixed case is accepted the same way.
                    string serialKey = textBoxProductKey.Text.ToUpper();
                    ILicenseSetTc2 licenseService = (ILicenseSetTc2)LicenseService;
                    LicenseType outType = LicenseType.MainLicense;
                    // SetProductLicense is called only when the main-license check succeeds; the
                    // license type returned in outType is not used afterwards.
                    if (LicenseService.TryCheckRequiredLicense(LicenseType.MainLicense, out outType))
                        licenseService.SetProductLicense(serialKey);
                }
            }
            catch (Exception ex)
            {
                // Any failure from the service is shown to the user, and the Cancel flag keeps
                // focus in the key box so the dialog cannot close through OnClick.
                MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.Cancel = true;
                ILicenseSetTc2 setLicenseService = (ILicenseSetTc2)LicenseService;
                // The box is reset to the key the service currently holds; the explicit assignment
                // to the box covers the case where SerialKeyText already had that value, because
                // its setter then does nothing.
                SerialKeyText = setLicenseService.ProductKey;
                textBoxProductKey.Text = SerialKeyText;
            }
        }

        private void textBoxProductKey_Validated(object sender, EventArgs e)
        {
            try
            {
                // Runs only after validation has passed, so the rows reflect any key the service
                // has just accepted.
                UpdateLicenseContents();
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion

        #region License Properties
        /// <summary>
        /// Refreshes the key box and the time-limit row from the license service, choosing its path
        /// by ApplicationService.TwinCATVersion.Major. Nothing happens when the application service
        /// is null.
        /// </summary>
        private void UpdateLicenseContents()
        {
            if (ApplicationService != null)
            {
                // In the TwinCAT 2 path, the key, the read-only state and the time-limit
                // visibility are all derived from the ILicenseSetTc2 and ILicenseLimitations views
                // of the service. Either view is null if the service does not implement it.
                if (ApplicationService.TwinCATVersion.Major == 2)
                {
                    if (LicenseService != null)
                    {
                        ILicenseSetTc2 tc2Service = (LicenseService as ILicenseSetTc2);
                        ILicenseLimitations timeLimitationAdapter = (LicenseService as ILicenseLimitations);
                        // Licenses are reloaded before IsProductLicensed is read, so a key set
                        // during validation is reflected here.
                        LicenseService.ReloadLicenses();
                        if (LicenseService.IsProductLicensed)
                        {
                            if (tc2Service != null)
                            {
                                string productKey = tc2Service.ProductKey;
                                // Keeps the first five characters and appends a mask. For example,
                                // "ABCDE-FGHI-JKLM" (15 characters) becomes Remove(5, 10) =
                                // "ABCDE", then "ABCDEXXXX-XXXX".
                                string tmp = productKey.Remove(5, productKey.Length - 5);
                                tmp += "XXXX-XXXX";
                                SerialKeyText = tmp;
                            }
                            else
                                SerialKeyText = Resources.ProductControl_Licensed;

                            // Once the product is licensed the key cannot be edited, whichever
                            // text is shown.
                            textBoxProductKey.ReadOnly = true;
                        }
                        else if(LicenseService.SupportsLicensing && tc2Service != null)
                        {
                            // Editing is allowed only when licensing is supported and the TwinCAT
                            // 2 setter interface is available, and the box starts with the
                            // service's current key.
                            textBoxProductKey.ReadOnly = false;
                            SerialKeyText = tc2Service.ProductKey;
                        }
                        else
                        {
                            // Without a way to set a key, the box is read-only and shows the
                            // not-licensed text.
                            textBoxProductKey.ReadOnly = true;
                            SerialKeyText = Resources.ProductControl_NotLicensed;
                        }

                        // ShowTimeLimit both shows or hides the row and raises its event; the row
                        // text is updated either way, to a short date or to the no-time-limit
                        // text.
                        if (timeLimitationAdapter != null && timeLimitationAdapter.IsTimeLimited)
                        {
                            ShowTimeLimit = true;
                            TimeLimitText = timeLimitationAdapter.TimeLimit.ToShortDateString();
                        }
                        else
                        {
                            ShowTimeLimit = false;
                            TimeLimitText = Resources.ProductControl_NoTimeLimit;
                        }
                    }
                }
                    else// TwinCAT3
                    {
                        // For every version other than 2, the key is never editable; the box only
                        // reports whether the product is licensed.
                        if (ShowSerialKey)
                        {
                            textBoxProductKey.ReadOnly = true;

                            if (LicenseService.IsProductLicensed)
                                SerialKeyText = Resources.ProductControl_Licensed;
                            else
                                SerialKeyText = Resources.ProductControl_NotLicensed;
                        }
                        // In this path nothing turns ShowTimeLimit on, so the row is filled only
                        // if the caller has already enabled it.
                        if (ShowTimeLimit)
                        {
                            ILicenseServiceTc3 tc3service = (ILicenseServiceTc3)LicenseService;
                            if (tc3service != null && tc3service.LicenseInfos != null && tc3service.LicenseInfos.Length > 0)
                            {
                                // Starts from the no-time-limit text and scans the license entries
                                // from the last to the first. The first entry whose Level equals
                                // 596 supplies the expiry date, and the loop stops there; if no
                                // entry matches, the default text stays.
                                TimeLimitText = Resources.ProductControl_NoTimeLimit;
                                for (int j = tc3service.LicenseInfos.Length - 1; j >= 0; j--)
                                {
                                    if (tc3service.LicenseInfos[j].Level == 596)
                                    {
                                        TimeLimitText = tc3service.LicenseInfos[j].ExpireTime.ToShortDateString();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
       
        #endregion

        #region Services
        /// <summary>
        /// Each access fetches the plug-in singleton instance again, so the control never keeps its
        /// own reference to either service.
        /// </summary>
        private ILicenseCheck LicenseService { get { return TwinCAT.PlugInFramework.SingletonPlugIn<TwinCAT.Services.LicenseService>.Instance; } }
        private TwinCAT.Services.ApplicationInfoService ApplicationService { get { return TwinCAT.PlugInFramework.SingletonPlugIn<TwinCAT.Services.ApplicationInfoService>.Instance; } }
        #endregion

        #region Properties
        #region Overrides
        /// <summary>
        /// Gets or sets the background image displayed in the control.
        /// </summary>
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set
            {
                // A non-null image resizes the whole control to the image's size before the image
                // is assigned; null leaves the size unchanged.
                if (value != null)
                    Size = value.Size;
                base.BackgroundImage = value;
            }
        }
        #endregion Overrides

        #region AboutDialog Properties
        /// <summary>
        /// Gets or sets the image displayed on the form.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        public System.Drawing.Image Image
        {
            // Image goes through BackgroundImage, so setting it also resizes the control to fit
            // the picture.
            get { return BackgroundImage; }
            set { BackgroundImage = value; }
        }

        /// <summary>
        /// Gets or sets the rectangle for the product information area.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        public System.Drawing.Rectangle InfoRectangle
        {
            // Maps directly onto pnlInfo's location and size, in the control's client coordinates.
            get { return new Rectangle(pnlInfo.Location, pnlInfo.Size); }
            set
            {
                pnlInfo.Location = new Point(value.X, value.Y);
                pnlInfo.Size = value.Size;
            }
        }

        /// <summary>
        /// Gets or sets whether the product name is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(true)]
        public bool ShowProductName
        {
            get { return _showProductName; }
            set
            {
                // As with every setter of this kind in the control, assigning the current value
                // does nothing: the control is not touched and no event is raised.
                if (_showProductName != value)
                {
                    _showProductName = value;
                    OnShowProductNameChanged();
                }
            }
        }

        public event EventHandler ShowProductNameChanged;

        protected internal virtual void OnShowProductNameChanged()
        {
            // The label is updated before subscribers are notified, so handlers see the new state.
            lblProductName.Visible = _showProductName;
            if (ShowProductNameChanged != null)
            ShowProductNameChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the product website link is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(true)]
        public bool ShowLink
        {
            get { return _showLink; }
            set
            {
                if (_showLink != value)
                {
                    _showLink = value;
                    OnShowLinkChanged();
                }
            }
        }

        public event EventHandler ShowLinkChanged;

        protected internal virtual void OnShowLinkChanged()
        {
            lblLink.Visible = _showLink;
            if (ShowLinkChanged != null)
                ShowLinkChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the copyright information is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(true)]
        public bool ShowCopyright
        {
            get { return _showCopyright; }
            set
            {
                if (_showCopyright != value)
                {
                    _showCopyright = value;
                    OnShowCopyrightChanged();
                }
            }
        }

        public event EventHandler ShowCopyrightChanged;

        protected internal virtual void OnShowCopyrightChanged()
        {
            lblCopyright.Visible = _showCopyright;
            if (ShowCopyrightChanged != null)
                ShowCopyrightChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the product version is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(true)]
        public bool ShowVersion
        {
            get { return _showVersion; }
            set
            {
                if (_showVersion != value)
                {
                    _showVersion = value;
                    OnShowVersionChanged();
                }
            }
        }

        public event EventHandler ShowVersionChanged;

        protected internal virtual void OnShowVersionChanged()
        {
            // Hides the whole version row, header included, not just the text.
            panelVersion.Visible = _showVersion;
            if (ShowVersionChanged != null)
                ShowVersionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the product version is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(false)]
        public bool ShowProductVersion
        {
            get { return _showProductVersion; }
            set
            {
                if (_showProductVersion != value)
                {
                    _showProductVersion = value;
                    OnShowProductVersionChanged();
                }
            }
        }

        public event EventHandler ShowProductVersionChanged;

        protected internal virtual void OnShowProductVersionChanged()
        {
            // The product version row starts hidden and appears only when this flag is set to
            // true.
            panelProductversion.Visible = _showProductVersion;
            if (ShowProductVersionChanged != null)
                ShowProductVersionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the serial key is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(true)]
        public bool ShowSerialKey
        {
            get { return _showSerialKey; }
            set
            {
                if (_showSerialKey != value)
                {
                    _showSerialKey = value;
                    OnShowSerialKeyChanged();
                }
            }
        }

        public event EventHandler ShowSerialKeyChanged;

        protected internal virtual void OnShowSerialKeyChanged()
        {
            // Turning the key row on triggers a license refresh, so the row never shows stale key
            // text; turning it off only hides the row.
            panelSerialKey.Visible = _showSerialKey;
            if (_showSerialKey)
                UpdateLicenseContents();
            if (ShowSerialKeyChanged != null)
                ShowSerialKeyChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the time limit is shown.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        [DefaultValue(false)]
        public bool ShowTimeLimit
        {
            get { return _showTimeLimit; }
            set
            {
                if (_showTimeLimit != value)
                {
                    _showTimeLimit = value;
                    OnShowTimeLimitChanged();
                }
            }
        }

        public event EventHandler ShowTimeLimitChanged;

        protected internal virtual void OnShowTimeLimitChanged()
        {
            // Changed here by callers and, for TwinCAT 2, by UpdateLicenseContents.
            panelTimeLimit.Visible = _showTimeLimit;
            if (ShowTimeLimitChanged != null)
                ShowTimeLimitChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    OnProductNameChanged();
                }
            }
        }

        public event EventHandler ProductNameChanged;

        protected internal virtual void OnProductNameChanged()
        {
            // A null name leaves the label empty; OnHandleCreated later replaces a null or empty
            // name with ApplicationService.ProductName.
            lblProductName.Text = _productName;
            if (ProductNameChanged != null)
                ProductNameChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets whether the TwinCAT version is shown.
        /// </summary>
        public bool ShowTwinCATVersion
        {
            get { return _showTwinCATVersion; }
            set
            {
                // Unlike the other Show flags, this one raises no change event and only toggles
                // the TwinCAT version row.
                if (_showTwinCATVersion != value)
                {
                    _showTwinCATVersion = value;
                    panelTwinCATVersion.Visible = _showTwinCATVersion;
                }
            }
        }

        /// <summary>
        /// Gets or sets the link text.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        public string LinkText
        {
            get { return _linkText; }
            set
            {
                if (_linkText != value)
                {
                    _linkText = value;
                    OnLinkTextChanged();
                }
            }
        }

        public event EventHandler LinkTextChanged;

        protected internal virtual void OnLinkTextChanged()
        {
            // The link range always spans the whole new text and carries the current _linkAddress;
            // a null text clears the label but leaves the previous link entries in place.
            lblLink.Text = _linkText;
            if (_linkText != null)
            {
                lblLink.Links.Clear();
                lblLink.Links.Add(0, _linkText.Length, _linkAddress);
            }

            if (LinkTextChanged != null)
                LinkTextChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the link address.
        /// </summary>
        /// <remarks>The link address can be anything that a Process.Start(<paramref name="Address"/>) will accept.</remarks>
        [Browsable(true)]
        [Category("About Dialog")]
        public string LinkAddress
        {
            get { return _linkAddress; }
            set
            {
                if (_linkAddress != value)
                {
                    _linkAddress = value;
                    OnLinkAddressChanged();
                }
            }
        }

        public event EventHandler LinkAddressChanged;

        protected internal virtual void OnLinkAddressChanged()
        {
            // The link is rebuilt over the current text so that a click opens the new address;
            // while the text is null, the address is only stored.
            if (_linkText != null)
            {
                lblLink.Links.Clear();
                lblLink.Links.Add(0, _linkText.Length, _linkAddress);
            }

            if (LinkAddressChanged != null)
                LinkAddressChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the copyright text.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        public string CopyrightText
        {
            get { return _copyrightText; }
            set
            {
                if (_copyrightText != value)
                {
                    _copyrightText = value;
                    OnCopyrightTextChanged();
                }
            }
        }

        public event EventHandler CopyrightTextChanged;

        protected internal virtual void OnCopyrightTextChanged()
        {
            lblCopyright.Text = _copyrightText;
            if (CopyrightTextChanged != null)
            CopyrightTextChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the version text.
        /// </summary>
        /// <example>Version: 1.2.3</example>
        [Browsable(true)]
        [Category("About Dialog")]
        public string VersionText
        {
            get { return _versionText; }
            set
            {
                if (_versionText != value)
                {
                    _versionText = value;
                    OnVersionTextChanged();
                }
            }
        }

        public event EventHandler VersionTextChanged;

        protected internal virtual void OnVersionTextChanged()
        {
            lblVersionText.Text = _versionText;
            if (VersionTextChanged != null)
            VersionTextChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the product version text.
        /// </summary>
        /// <example>Version: 1.2.3</example>
        [Browsable(true)]
        [Category("About Dialog")]
        public string ProductVersionText
        {
            get { return _productVersionText; }
            set
            {
                if (_productVersionText != value)
                {
                    _productVersionText = value;
                    OnProductVersionTextChanged();
                }
            }
        }

        public event EventHandler ProductVersionTextChanged;

        protected internal virtual void OnProductVersionTextChanged()
        {
            labelProdVersionText.Text = _productVersionText;
            if (ProductVersionTextChanged != null)
                ProductVersionTextChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the serial key text.
        /// </summary>
        [Browsable(true)]
        [Category("About Dialog")]
        public string SerialKeyText
        {
            get { return _serialKeyText; }
            // The setter is private, so this text changes only through the control's own license
            // refresh and validation.
            private set
            {
                if (_serialKeyText != value)
                {
                    _serialKeyText = value;
                    OnSerialKeyTextChanged();
                }
            }
        }

        public event EventHandler SerialKeyTextChanged;

        protected internal virtual void OnSerialKeyTextChanged()
        {
            // Reads the property, so the box always shows exactly the stored key text, masked or
            // plain.
            textBoxProductKey.Text = SerialKeyText;
            if (SerialKeyTextChanged != null)
                SerialKeyTextChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike the other text properties, this one is public to set and carries no designer
        /// attributes; UpdateLicenseContents also writes it.
        /// </summary>
        public string TimeLimitText
        {
            get { return _timeLimitText; }
            set
            {
                if (_timeLimitText != value)
                {
                    _timeLimitText = value;
                    OnTimeLimitTextChanged();
                }
            }
        }

        public event EventHandler TimeLimitTextChanged;

        protected internal virtual void OnTimeLimitTextChanged()
        {
            // Only the text changes here; whether the row is visible is decided by ShowTimeLimit.
            labelTimeLimit.Text = _timeLimitText;
            if (TimeLimitTextChanged != null)
                TimeLimitTextChanged.Invoke(this, EventArgs.Empty);
        }
        #endregion AboutDialog Properties
        #endregion Properties
    }
}
