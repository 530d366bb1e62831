/*
 * Control that asks the user to trust an OPC UA server certificate. Its full constructor connects
 * an ADS client to port 14001, either locally or on the given AMS Net ID. The Trust button and the
 * trust-list check box each write the server name and endpoint, the trust flag and the save flag
 * to index group 29995, offset 0. Trust and Cancel both set CloseUI, whose change event the host
 * uses to close the form. Details shows the stored certificate strings in a modal
 * CertDetailsWindow.
 */
using System;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    internal partial class OpcTrustServerCert : UserControl
    {
        /// <summary>
        /// Stays false until Trust is clicked, so check-box writes made before that send false.
        /// </summary>
        private bool serverTrusted;
        /// <summary>
        /// Mirrors the check box state and is sent with every write.
        /// </summary>
        private bool certSaved;

        private string serverName;
        private string endpoint;

        private bool closeUI = false;

        /// <summary>
        /// Connected only by the full constructor; the parameterless one leaves it unconnected.
        /// </summary>
        TcAdsClient adsClient = new TcAdsClient();

        /// <summary>
        /// Kept only to fill the details window; nothing here reads them otherwise.
        /// </summary>
        string commonName = "";
        string thumbprint = "";
        string validFrom = "";
        string validTo = "";

        public OpcTrustServerCert()
        {
            InitializeComponent();
        }

        public OpcTrustServerCert(string serverName, string endpoint, bool useLocalServer, AmsNetId amsNetId, string commonName, string thumbprint, string validFrom, string validTo)
        {
            InitializeComponent();
            // Goes through the property so the text box is filled as well.
            this.ServerName = serverName;
            this.Endpoint = endpoint;
            this.commonName = commonName;
            this.thumbprint = thumbprint;
            this.validFrom = validFrom;
            this.validTo = validTo;
            // A local server is reached on port 14001 of the local router; otherwise the same port
            // on amsNetId.
            if(useLocalServer)
            {
                adsClient.Connect(14001);
            }
            else
            {
                adsClient.Connect(amsNetId, 14001);
            }

        }

        public string ServerName
        {
            get
            {
                return serverName;
            }

            set
            {
                serverName = value;
                this.textBoxServerName.Text = serverName;
            }
        }

        public string Endpoint
        {
            get
            {
                return endpoint;
            }

            set
            {
                endpoint = value;
                this.textBoxEndpoint.Text = endpoint;
            }
        }

        /// <summary>
        /// Occurs when TrustCanceled
        /// </summary>
        public event EventHandler TrustCanceled;

        /// <summary>
        /// Gets or sets the closeUI Value.
        /// </summary>
        /// <value>
        /// The closeUI Value.
        /// </value>
        public bool CloseUI
        {
            get
            {
                return closeUI;
            }

            set
            {
                // The event fires only on a real change, so setting true a second time raises
                // nothing.
                if (closeUI != value)
                {
                    closeUI = value;
                    OnCloseUIChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when the value of the CloseUI Property has changed
        /// </summary>
        public event EventHandler CloseUIChanged;

        /// <summary>
        /// Raises the CloseUIChanged event
        /// </summary>
        /// <remarks>
        /// This method is used to raise the CloseUIChanged event. Inheriting controls should use this rather than
        /// the event statement so that derived controls can override it and perform work in the overridden method.
        /// </remarks>
        protected internal virtual void OnCloseUIChanged()
        {
            if (this.CloseUIChanged != null)
            {
                this.CloseUIChanged(this, System.EventArgs.Empty);
            }
        }

        private void buttonTrust_Click(object sender, EventArgs e)
        {
            serverTrusted = true;
            CloseUI = true;
            // CloseUI is set before this write, so the host's close handler runs first. The key
            // joins name and endpoint with one space, e.g. "A" and "B" give "A B".
            adsClient.Write(29995, 0, new OpcServerSettings(serverName + " " + endpoint, serverTrusted, certSaved).ToAdsStream());
        }

        private void checkBoxTrustList_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxTrustList.Checked)
            {
                certSaved = true;
            }
            else
            {
                certSaved = false;
            }
            // Every toggle writes at once rather than waiting for Trust.
            adsClient.Write(29995, 0, new OpcServerSettings(serverName + " " + endpoint, serverTrusted, certSaved).ToAdsStream());
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CloseUI = true;
            // Runs after the CloseUIChanged handlers have already run from the line above.
            TrustCanceled(this, EventArgs.Empty);
        }

        private void buttonDetails_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the details window is closed.
            CertDetailsWindow win = new CertDetailsWindow(commonName, thumbprint, validFrom, validTo);
            win.ShowDialog();
        }
    }
}
