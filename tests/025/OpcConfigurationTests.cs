using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The OPC UA configuration of an acquisition: credentials and certificate trust reach
    /// the scope server (stand-in, local target, port 14001) at index groups 29996 and 29995.
    /// </summary>
    [Collection("Scope client")]
    public class OpcConfigurationTests
    {
        private static readonly OpcUaAddress Anonymous = new OpcUaAddress { ServerUrl = "opc.tcp://127.0.0.1:4840", EndpointName = "Plant1" };

        /// <summary>
        /// This is the ADS device registered on the scope server's port. Each test opens its own
        /// server, so this picks the live one.
        /// </summary>
        private static AdsDevice Server => AdsRouter.Devices.First(d => d.Address.Port == ScopeServer.ScopeServer.Port);

        private static void Click(Control form, string button) => ((Button)form.Controls.Find(button, true)[0]).PerformClick();

        /// <summary>
        /// The form's answers are read back from index group 29995. Without a write there, the read
        /// fails.
        /// </summary>
        private static OpcServerSettings Trust(params string[] clicks)
        {
            var form = new ScopeServerOpcConfiguration(Anonymous, true, AmsNetId.Local.ToString(), "CN=Plant1", "AB12", "1.1.2026", "1.1.2027");
            form.Show();
            foreach (string click in clicks)
                if (click == "checkBoxTrustList") ((CheckBox)form.Controls.Find(click, true)[0]).Checked = true;
                else Click(form, click);
            // cancelClicked must be set exactly when Cancel was among the clicks.
            Assert.Equal(clicks.Contains("buttonCancel"), form.cancelClicked);
            form.Dispose();
            // The read length comes from settings with the same server name and both flags false.
            // Only the flags differ from what the form sends, so the length matches.
            int length = new OpcServerSettings("opc.tcp://127.0.0.1:4840 Plant1", false, false).ToBytes().Length;
            return new OpcServerSettings(new AdsStream(Server.Read(29995, 0, length)));
        }

        [Fact]
        public void CredentialsGoToTheScopeServerWithThePasswordTyped()
        {
            UiThread.Run(() =>
            {
                using (new ScopeServer.ScopeServer(AmsNetId.Local))
                {
                    var address = new OpcUaAddress { ServerUrl = Anonymous.ServerUrl, EndpointName = "Plant1", UserName = "operator", IdentityType = OpcUaIdentityType.UserName };
                    var form = new ScopeServerOpcConfiguration(address);
                    form.Show();
                    // The password is typed into the form and is not part of the address. The
                    // server must receive exactly this text.
                    form.Controls.Find("textBoxPassword", true)[0].Text = "s3cret";
                    Click(form, "buttonNext");
                    Assert.True(form.userData);
                    form.Dispose();
                    // The read length is that of the same address and password, so the read covers
                    // the whole record the form wrote.
                    int length = new OpcAuthentificationSettings(address, "s3cret").ToBytes().Length;
                    var received = new OpcAuthentificationSettings(new AdsStream(Server.Read(29996, 0, length)));
                    Assert.Equal(new[] { "opc.tcp://127.0.0.1:4840", "Plant1", "operator", "s3cret" },
                        new[] { received.serverurl, received.endpoint, received.userName, received.password });
                }
            });
        }

        [Fact]
        public void TrustAndTheTrustListChoiceGoToTheScopeServer()
        {
            UiThread.Run(() =>
            {
                using (new ScopeServer.ScopeServer(AmsNetId.Local))
                {
                    OpcServerSettings received = Trust("checkBoxTrustList", "buttonTrust");
                    Assert.Equal("opc.tcp://127.0.0.1:4840 Plant1", received.serverName);
                    Assert.True(received.serverTrusted);
                    Assert.True(received.certSaved);
                }
            });
        }

        [Fact]
        public void KeepingTheCertificateBeforeTrustSendsItUntrustedAndCancelSendsNothingMore()
        {
            UiThread.Run(() =>
            {
                using (new ScopeServer.ScopeServer(AmsNetId.Local))
                {
                    OpcServerSettings received = Trust("checkBoxTrustList", "buttonCancel");
                    Assert.False(received.serverTrusted);
                    Assert.True(received.certSaved);
                }
                // A fresh server has nothing at 29995. Cancel alone writes nothing, so the read
                // throws.
                using (new ScopeServer.ScopeServer(AmsNetId.Local))
                    Assert.Throws<AdsErrorException>(() => Trust("buttonCancel"));
            });
        }
    }
}
