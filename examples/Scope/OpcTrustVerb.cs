using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The trust of an OPC UA server's certificate sent to the local scope server: the
    /// configuration form shows the certificate; "save" ticks keeping it in the trust list, then
    /// Trust (or "cancel") answers the server.
    /// </summary>
    public class OpcTrustVerb : IVerb
    {
        public string Name => "opctrust";
        public string Usage => "<serverUrl> <endpoint> <commonName> <thumbprint> [save] [cancel]  (certificate trust dialog, what the scope server receives)";

        public int Run(string[] args)
        {
            using (new ScopeServer.ScopeServer(AmsNetId.Local))
            {
                var address = new OpcUaAddress { ServerUrl = args[0], EndpointName = args[1], IdentityType = OpcUaIdentityType.Anonymous };
                // The certificate is shown as valid from today for one year.
                using (var form = new ScopeServerOpcConfiguration(address, true, AmsNetId.Local.ToString(), args[2], args[3], DateTime.Today.ToShortDateString(), DateTime.Today.AddYears(1).ToShortDateString()))
                {
                    form.Show();
                    // "save" and "cancel" are matched against every argument, wherever they
                    // appear.
                    if (args.Contains("save"))
                        ((CheckBox)form.Controls.Find("checkBoxTrustList", true)[0]).Checked = true;
                    ((Button)form.Controls.Find(args.Contains("cancel") ? "buttonCancel" : "buttonTrust", true)[0]).PerformClick();
                    Application.DoEvents();
                    Console.WriteLine("cancelled: " + form.cancelClicked);
                }
                AdsDevice server = AdsRouter.Devices.First(d => d.Address.Port == ScopeServer.ScopeServer.Port);
                // The values in this record are not compared; it only gives the length to read.
                byte[] expected = new OpcServerSettings(args[0] + " " + args[1], false, false).ToBytes();
                try
                {
                    var received = new OpcServerSettings(new AdsStream(server.Read(29995, 0, expected.Length)));
                    Console.WriteLine($"server received: {received.serverName}, trusted {received.serverTrusted}, saved {received.certSaved}");
                }
                catch (AdsErrorException)
                {
                    Console.WriteLine("server received nothing");
                }
            }
            return 0;
        }
    }
}
