using System;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    internal partial class OpcAuthentification : UserControl
    {
        private OpcUaAddress address;
        private string password = "";
        /// <summary>
        /// Each child control opens its own client in its constructor. The credentials control and
        /// the trust control therefore hold separate connections.
        /// </summary>
        private TcAdsClient adsClient = new TcAdsClient();

        private bool next;

        /// <summary>
        /// Occurs when the value of the Next Property has changed
        /// </summary>
        public event EventHandler NextChanged;


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAuthentification"/> class.
        /// </summary>
        /// <param name="addr">OPC UA Adress of the Server.</param>
        public OpcAuthentification(OpcUaAddress addr, bool useLocalServer, AmsNetId amsNetId)
        {
            address = addr;
            InitializeComponent();
            if (useLocalServer)
            {
                // Port 14001 on the local router. The remote branch uses the same port on the
                // given AmsNetId, and amsNetId is ignored here.
                adsClient.Connect(14001);
            }
            else
            {
                adsClient.Connect(amsNetId, 14001);
            }

            // Assigning Text raises TextChanged, which writes the same name back into address.
            textBoxUserName.Text = address.UserName;
            textBoxPassword.Text = "";
        }

        /// <summary>
        /// Gets or sets the next.
        /// </summary>
        /// <value>
        /// The next Value.
        /// </value>
        public bool Next
        {
            get
            {
                return next;
            }

            set
            {
                // NextChanged is raised only on a real change. A second Ok click still writes the
                // settings but raises no event.
                if (next != value)
                {
                    next = value;
                    OnNextChanged();
                }
            }
        }

        /// <summary>
        /// Raises the NextChanged event
        /// </summary>
        /// <remarks>
        /// This method is used to raise the NextChanged event. Inheriting controls should use this rather than
        /// the event statement so that derived controls can override it and perform work in the overridden method.
        /// </remarks>
        protected internal virtual void OnNextChanged()
        {
            if (this.NextChanged != null)
            {
                this.NextChanged(this, System.EventArgs.Empty);
            }
        }

        private void textBoxUserName_TextChanged(object sender, EventArgs e)
        {
            address.UserName = textBoxUserName.Text;
        }

        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            // The password is kept only in this field, never in address. It is sent together with
            // address when Ok is clicked.
            password = textBoxPassword.Text;
        }

        /// <summary>
        /// Handles the Click event of the buttonNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // NextChanged closes the host form before this Write runs. Any error from Write
            // therefore appears after the form has begun to close.
            Next = true;
            // Credentials go to index group 29996, offset 0. Trust settings use 29995.
            adsClient.Write(29996, 0, new OpcAuthentificationSettings(address, password).ToAdsStream());
        }
    }
}
