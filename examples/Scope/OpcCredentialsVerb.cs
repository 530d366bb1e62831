using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The OPC UA credentials of an acquisition sent to the local scope server: the configuration
    /// form asks for the user's password, and OK sends name and password to the server.
    /// </summary>
    public class OpcCredentialsVerb : IVerb
    {
        public string Name => "opcauth";
        public string Usage => "<serverUrl> <endpoint> <user> <password>  (credentials dialog, what the scope server receives)";

        public int Run(string[] args)
        {
            // The scope server must be registered with the router while the form sends. Disposing
            // it only after the read keeps the received data readable.
            using (new ScopeServer.ScopeServer(AmsNetId.Local))
            {
                var address = new OpcUaAddress { ServerUrl = args[0], EndpointName = args[1], UserName = args[2], IdentityType = OpcUaIdentityType.UserName };
                using (var form = new ScopeServerOpcConfiguration(address))
                {
                    form.Show();
                    // The controls are found by name. If a name does not exist, indexing the empty
                    // result throws.
                    form.Controls.Find("textBoxPassword", true)[0].Text = args[3];
                    ((Button)form.Controls.Find("buttonNext", true)[0]).PerformClick();
                    // DoEvents lets the click's queued work run before userData is read.
                    Application.DoEvents();
                    Console.WriteLine("user data given: " + form.userData);
                }
                // These bytes only size the read, so the whole serialized record is fetched.
                byte[] sent = new OpcAuthentificationSettings(address, args[3]).ToBytes();
                AdsDevice server = AdsRouter.Devices.First(d => d.Address.Port == ScopeServer.ScopeServer.Port);
                var received = new OpcAuthentificationSettings(new AdsStream(server.Read(29996, 0, sent.Length)));
                Console.WriteLine($"server received: url {received.serverurl}, endpoint {received.endpoint}, user {received.userName}, password {received.password}");
            }
            return 0;
        }
    }
}
