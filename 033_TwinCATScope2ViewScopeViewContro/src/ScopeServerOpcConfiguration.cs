using System;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Configures the Scope Server for an encrypted OPC UA channel: either trusts the certificate
    /// of the OPC UA server (its details shown; the decision goes to the Scope Server, ADS port
    /// 14001, index group 29995) or hands it the user's credentials for the address (index
    /// group 29996). Closing without OK sets cancelClicked.
    /// </summary>
    internal class ScopeServerOpcConfiguration : Form
    {
        private const int ScopeServerPort = 14001;
        private const uint TrustGroup = 29995;
        private const uint CredentialsGroup = 29996;

        private readonly OpcUaAddress address;
        private readonly bool useLocalServer;
        private readonly AmsNetId amsNetId;
        private readonly bool trust;
        private readonly CheckBox saveCertificate = new CheckBox { Text = "Save certificate in the trust list", AutoSize = true };
        private readonly TextBox userName = new TextBox { Width = 220 };
        private readonly TextBox password = new TextBox { Width = 220, UseSystemPasswordChar = true };

        /// <summary>Set when the dialog was closed without OK.</summary>
        public bool cancelClicked = true;

        /// <summary>Asks for the credentials of the address' user.</summary>
        public ScopeServerOpcConfiguration(OpcUaAddress addr)
        {
            address = addr;
            useLocalServer = true;
            userName.Text = addr.UserName;
            Build("OPC UA credentials", new Control[] { new Label { Text = "User name", AutoSize = true }, userName, new Label { Text = "Password", AutoSize = true }, password });
        }

        /// <summary>Asks whether the server's certificate is to be trusted.</summary>
        public ScopeServerOpcConfiguration(OpcUaAddress addr, bool useLocalServer, string amsNetId, string commonName, string thumbprint, string validFrom, string validTo)
        {
            address = addr;
            this.useLocalServer = useLocalServer;
            this.amsNetId = useLocalServer ? null : new AmsNetId(amsNetId);
            trust = true;
            Build("Trust OPC UA server certificate", new Control[] {
                new Label { Text = string.Format("Server: {0} {1}\nCommon name: {2}\nThumbprint: {3}\nValid from {4} to {5}",
                    addr.ServerUrl, addr.EndpointName, commonName, thumbprint, validFrom, validTo), AutoSize = true },
                saveCertificate });
        }

        private void Build(string title, Control[] content)
        {
            Text = title;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
            panel.Controls.AddRange(content);
            var ok = new Button { Text = trust ? "Trust" : "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => Apply();
            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Sends the decision or the credentials to the Scope Server.</summary>
        private void Apply()
        {
            using (var client = new TcAdsClient())
            {
                if (useLocalServer)
                    client.Connect(ScopeServerPort);
                else
                    client.Connect(amsNetId, ScopeServerPort);
                if (trust)
                {
                    client.Write(TrustGroup, 0, new OpcServerSettings(address.ServerUrl + " " + address.EndpointName, true, saveCertificate.Checked).ToAdsStream());
                }
                else
                {
                    address.UserName = userName.Text;
                    client.Write(CredentialsGroup, 0, new OpcAuthentificationSettings(address, password.Text).ToAdsStream());
                }
            }
            cancelClicked = false;
        }
    }
}
