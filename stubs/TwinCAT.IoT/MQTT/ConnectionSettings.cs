// Stand-in for the MQTT connection settings of the IoT communication library
// (TwinCAT.IoT.MQTT.ConnectionSettings): the broker a client connects to, kept as given and
// written to and read from its XML text.
using System;
using System.Xml.Linq;

namespace TwinCAT.IoT.MQTT
{
    /// <summary>The broker of an MQTT connection. Its text form is a ConnectionSettings
    /// element.</summary>
    public class ConnectionSettings
    {
        public const int DefaultBrokerPort = 1883;

        public ConnectionSettings()
        {
            Broker = string.Empty;
            BrokerPort = DefaultBrokerPort;
            UserID = PasswordCrypted = CA_Certificate = Cert_Certificate = Key_Certificate = Key_PwdCrypted = string.Empty;
        }

        public string Broker { get; set; }

        public int BrokerPort { get; set; }

        /// <summary>The user, the password as the settings hold it, and the TLS certificates.</summary>
        public string UserID { get; set; }
        public string PasswordCrypted { get; set; }
        public bool WithCertificates { get; set; }
        public string CA_Certificate { get; set; }
        public string Cert_Certificate { get; set; }
        public string Key_Certificate { get; set; }
        public string Key_PwdCrypted { get; set; }

        public ConnectionSettings Clone() => (ConnectionSettings)MemberwiseClone();

        /// <summary>Writes the settings as a ConnectionSettings element.</summary>
        public void Write(out string text)
        {
            text = new XElement("ConnectionSettings",
                new XElement("Broker", Broker ?? string.Empty),
                new XElement("BrokerPort", BrokerPort)).ToString();
        }

        /// <summary>Reads what Write writes; a missing port is the default port.</summary>
        public static ConnectionSettings FromString(string text)
        {
            XElement root = XElement.Parse(text);
            int port;
            return new ConnectionSettings
            {
                Broker = (string)root.Element("Broker") ?? string.Empty,
                BrokerPort = int.TryParse((string)root.Element("BrokerPort"), out port) ? port : DefaultBrokerPort
            };
        }

        /// <summary>Same broker (host names without regard to case) and port.</summary>
        public bool IsEqualTo(ConnectionSettings other)
        {
            return other != null && BrokerPort == other.BrokerPort
                && string.Equals(Broker, other.Broker, StringComparison.OrdinalIgnoreCase);
        }
    }
}
