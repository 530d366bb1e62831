/*
 * Lets a dialog pick a local Ethernet card and enter a gateway IP, then turns the choice into an
 * MbxGatewaySettings object when OK is pressed. Init lists the Ethernet cards with their first
 * IPv4 address and preselects the card whose address equals the given settings' LocalIP. The
 * dialog binds to LocalNetworkCards, SelectedLocalNetworkCard and MailboxGatewayIP. OnOkButton
 * runs ValidateInputs, which fills MbxGateWaySettings, and only then hands over to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    class MbxGatewaySettingViewModel : DMDialogVMBase
    {
        public MbxGatewaySettingViewModel()
        {
        }

        public MbxGatewaySettingViewModel(Privalix.TcMbxGateway.MbxGatewaySettings mbxSettings)
        {
            this.Init(mbxSettings);
        }

        /// <summary>
        /// Maps each Ethernet interface to its display text; Init fills it only while it is still
        /// null.
        /// </summary>
        Dictionary<NetworkInterface, string> localNetworkCards;

        NetworkInterface selNetWork;

        string mbxGatewayIP;

        private void Init(Privalix.TcMbxGateway.MbxGatewaySettings mbxSettings)
        {
            if (this.localNetworkCards == null)
            {
                this.localNetworkCards = new Dictionary<NetworkInterface, string>();
                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var i in interfaces)
                {
                    if (i.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        // The display text falls back from Name to Id to the interface's ToString,
                        // skipping any that is null or empty.
                        var desc = string.IsNullOrEmpty(i.Name) ? string.IsNullOrEmpty(i.Id) ? i.ToString() : i.Id : i.Name;
                        // The card's first IPv4 unicast address, or null when it has none;
                        // ValidateInputs later stores the same address as LocalIP.
                        var ftAddr = i.GetIPProperties()?.UnicastAddresses?.FirstOrDefault(a => a.Address?.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address;


                        // When both sides are null, as with no settings and a card without IPv4,
                        // they count as equal and that card is selected. If several cards match,
                        // the last one in the loop wins.
                        if (object.Equals(ftAddr, mbxSettings?.LocalIP))
                        {
                            this.selNetWork = i;
                        }
                        // Cards with an IPv4 address show it in parentheses after their name.
                        var ftDesc = ftAddr == null ? desc : $"{desc} ({ftAddr.ToString()})";
                        this.localNetworkCards.Add(i, ftDesc);
                    }
                }
            }

            this.mbxGatewayIP = mbxSettings?.GatewayIP?.ToString();
        }

        public Privalix.TcMbxGateway.MbxGatewaySettings MbxGateWaySettings { get; private set; }

        public Dictionary<NetworkInterface, string> LocalNetworkCards
        {
            get { return this.localNetworkCards; }
        }

        public NetworkInterface SelectedLocalNetworkCard
        {
            get
            {
                return this.selNetWork;
            }
            set
            {
                SetProperty(ref this.selNetWork, value, "SelectedLocalNetworkCard");
            }
        }

        public string MailboxGatewayIP
        {
            get
            {
                return this.mbxGatewayIP;
            }
            set
            {
                SetProperty(ref this.mbxGatewayIP, value, "MailboxGatewayIP");
            }
        }

        internal override async Task OnOkButton()
        {
            //Validate the inputs
            if (this.ValidateInputs())
            {
                await base.OnOkButton();
            }
        }

        private bool ValidateInputs()
        {
            // Returns true only when a card is selected, the gateway text parses as an IP address
            // and the card has an IPv4 address. The error box appears only for a missing card or
            // empty text.
            if (this.selNetWork != null && !string.IsNullOrEmpty(this.mbxGatewayIP))
            {
                var ftAddr = this.selNetWork.GetIPProperties()?.UnicastAddresses?.FirstOrDefault(a => a.Address?.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address;
                var gwAddr = (IPAddress)null;
                if (System.Net.IPAddress.TryParse(this.mbxGatewayIP, out gwAddr) && ftAddr != null)
                {
                    this.MbxGateWaySettings = new Privalix.TcMbxGateway.MbxGatewaySettings() { LocalIP = ftAddr, GatewayIP = gwAddr };
                    return true;
                }
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "Input is wrong.", "Mailbox gateway settings", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }
    }
}
