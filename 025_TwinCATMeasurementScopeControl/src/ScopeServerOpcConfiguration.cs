/*
 * Form that hosts one step control in panel1, chosen by its constructor. The address-only
 * constructor adds the authentication control unless the identity type is Anonymous. The full
 * constructor, which the not-trusted exception constructor calls, adds the certificate trust
 * control instead. Each step control closes the form through its change event. The caller reads
 * userData and cancelClicked once the form has closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    public partial class ScopeServerOpcConfiguration : Form
    {
        private OpcUaAddress address;
        /// <summary>
        /// Remains null unless the full constructor runs, so the address-only path passes null on.
        /// </summary>
        private AmsNetId amsNetId = null;
        /// <summary>
        /// Defaults to true, so the authentication control added by the address-only constructor
        /// connects locally.
        /// </summary>
        private bool useLocalServer = true;

        private string commonName = "";
        private string thumbprint = "";
        private string validFrom = "";
        private string validTo = "";

        /// <summary>
        /// Public flags read by the caller: userData is set when the authentication step finishes,
        /// cancelClicked when trust is cancelled.
        /// </summary>
        public bool userData = false;
        public bool cancelClicked = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeServerOpcConfiguration"/> class.
        /// </summary>
        public ScopeServerOpcConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeServerOpcConfiguration"/> class.
        /// </summary>
        /// <param name="addr">OPC UA Adress of the Server.</param>
        public ScopeServerOpcConfiguration(OpcUaAddress addr)
        {
            address = addr;
            InitializeComponent();
            // Anonymous identities need no user name or password, so the panel stays empty and the
            // form shows only its background.
            if (!addr.IdentityType.Equals(OpcUaIdentityType.Anonymous))
            {
                AddAuthentificationControl();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeServerOpcConfiguration"/> class.
        /// </summary>
        /// <param name="exception">Wrong Credentials Exception.</param>
        public ScopeServerOpcConfiguration(OpcWrongCredentialsException exception): this (exception.OpcAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeServerOpcConfiguration" /> class.
        /// </summary>
        /// <param name="addr">OPC UA Adress of the Server.</param>
        public ScopeServerOpcConfiguration(OpcUaAddress addr, bool useLocalServer, string amsNetId, string commonName, string thumbprint, string validFrom, string validTo)
        {
            InitializeComponent();
            this.address = addr;
            this.useLocalServer = useLocalServer;
            // The exception constructor passes exception.AmsNetId.ToString(), which is parsed back
            // here.
            this.amsNetId = new AmsNetId(amsNetId);
            this.commonName = commonName;
            this.thumbprint = thumbprint;
            this.validFrom = validFrom;
            this.validTo = validTo;
            // Must come after the fields are set, since the trust control is built from them.
            AddControls();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeServerOpcConfiguration"/> class.
        /// </summary>
        /// <param name="exception">Server not trusted Exception.</param>
        public ScopeServerOpcConfiguration(OpcServerNotTrustedException exception) : this(exception.OpcAddress,
            exception.LocalServer, exception.AmsNetId.ToString(), exception.CommonName, exception.ThumbPrint, exception.ValidFrom, exception.ValidTo)
        {
        }

        private void AddControls()
        {
            OpcTrustServerCert opcTrustServerCert = new OpcTrustServerCert(address.ServerUrl, address.EndpointName, useLocalServer, amsNetId, commonName, thumbprint, validFrom, validTo);
            this.panel1.Controls.Add(opcTrustServerCert);
            // Closing the form is tied to CloseUI turning true.
            opcTrustServerCert.CloseUIChanged += TrustServerCertControl_CloseUIChanged;
            opcTrustServerCert.TrustCanceled += TrustServerCertControl_TrustCanceled;
        }


        private void AddAuthentificationControl()
        {
            OpcAuthentification opcAuthentification = new OpcAuthentification(address, useLocalServer, amsNetId);
            this.panel1.Controls.Add(opcAuthentification);
            opcAuthentification.NextChanged += AuthentificationControl_NextChanged_ready;
        }

        /// <summary>
        /// Sets userData and closes without checking Next. NextChanged only fires on a change, and
        /// the Ok button only ever sets Next to true.
        /// </summary>
        private void AuthentificationControl_NextChanged_ready(object sender, EventArgs e)
        {
            userData = true;
            this.Close();
        }

        private void TrustServerCertControl_TrustCanceled(object sender, EventArgs e)
        {
            // Cancel sets CloseUI before raising this event, so the close handler runs first. The
            // flag is still set on this instance for the caller to read.
            cancelClicked = true;
        }

        private void TrustServerCertControl_CloseUIChanged(object sender, EventArgs e)
        {
            // Closes only when the change turned CloseUI on.
            if(((OpcTrustServerCert)sender).CloseUI)
                this.Close();
        }



        /// <summary>
        /// When Next is true, replaces the authentication control in panel1 with a new trust
        /// control and wires its close and cancel events.
        /// </summary>
        private void AuthentificationControl_NextChanged(object sender, EventArgs e)
        {
            // Built, and its ADS client connected, before Next is checked.
            OpcTrustServerCert opcTrustServerCert = new OpcTrustServerCert(address.ServerUrl, address.EndpointName, useLocalServer, amsNetId, commonName, thumbprint, validFrom, validTo);
            if (((OpcAuthentification)sender).Next)
            {
                userData = true;
                this.panel1.Controls.Remove((OpcAuthentification)sender);
                this.panel1.Controls.Add(opcTrustServerCert);
                opcTrustServerCert.CloseUIChanged += TrustServerCertControl_CloseUIChanged;
                opcTrustServerCert.TrustCanceled += TrustServerCertControl_TrustCanceled;
            }
        }
    }
}
