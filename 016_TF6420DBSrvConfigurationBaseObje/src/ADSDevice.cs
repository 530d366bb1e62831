using System;
using System.ComponentModel;
using TwinCAT.Ads;
using System.Xml.Serialization;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    /// <summary>
    /// ADS - Maschine
    /// </summary>
    public class ADSDevice : IADSDevice, INotifyPropertyChanged, IXmlSerializable
    {
        #region Felder
        /// <summary>
        /// ADS - Device ID
        /// </summary>
        private uint _ID;
        /// <summary>
        /// Name des ADS Devices
        /// </summary>
        private string _Name = "";
        /// <summary>
        /// Ads Net ID der Maschine
        /// </summary>
        private AmsNetId _DeviceNetID = new AmsNetId("127.0.0.1.1.1");
        /// <summary>
        /// Text form of DeviceNetID. It starts empty while DeviceNetID starts at the local default,
        /// so NetID reads and is written as empty until one of the two properties is set.
        /// </summary>
        private string _NetID = string.Empty;
        /// <summary>
        /// Ads Port der Maschine
        /// </summary>
        private uint _DevicePort = 851;
        /// <summary>
        /// Timeout
        /// </summary>
        private int _Timeout = 2000;
        /// <summary>
        /// Verbindungsart zur ADS Maschine
        /// </summary>
        private E_ConnectionType _ConnType = E_ConnectionType.bySymbolName;
        /// <summary>
        /// Gibt an ob Objekt temporär erstellt wurde
        /// </summary>
        private bool _Temporary;
        #endregion

        #region Eigenschaften
        /// <summary>
        /// Gets or sets die ads Device Id
        /// </summary>
        /// <value>Die Id ids vom Typ uint</value>
        public uint ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // ID raises no PropertyChanged, unlike the other settable properties, so bound
                // views do not refresh when only the ID changes.
                _ID = value;
            }
        }

        /// <summary>
        /// Gets or sets der Name des Devices
        /// </summary>
        /// <value>Der Name</value>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                this.NotifyPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Gets or sets die Ads Net ID
        /// </summary>
        public AmsNetId DeviceNetID
        {
            get
            {
                return _DeviceNetID;
            }
            set
            {
                // A null value is stored as given and leaves the NetID text unchanged. Any other
                // value overwrites the NetID text with its ToString form, without raising a NetID
                // notification.
                _DeviceNetID = value;
                if (value != null)
                {
                    _NetID = value.ToString();
                }
                this.NotifyPropertyChanged("DeviceNetID");
            }
        }
        /// <summary>
        /// Gets or sets die Net Id
        /// </summary>
        public string NetID
        {
            get
            {
                return _NetID;
            }
            set
            {
                // The text is kept even when it does not parse, so NetID and DeviceNetID can
                // differ. "5.1.2.3.1.1" also replaces DeviceNetID; "abc" leaves the previous
                // DeviceNetID in place.
                _NetID = value;
                this.NotifyPropertyChanged("NetID");
                AmsNetId id;
                // On success the DeviceNetID setter runs. It writes id.ToString() back into _NetID
                // and raises DeviceNetID after NetID has already been raised.
                if (AmsNetId.TryParse(_NetID, out id))
                {
                    this.DeviceNetID = id;
                }
            }
        }
        /// <summary>
        /// Gets or sets der ADS Port
        /// </summary>
        /// <value>Der Port</value>
        public uint DevicePort
        {
            get
            {
                return _DevicePort;
            }
            set
            {
                _DevicePort = value;
                this.NotifyPropertyChanged("DevicePort");
            }
        }
        /// <summary>
        /// Gets or sets der Timeout in ms 
        /// </summary>
        /// <value>Der Timeout</value>
        public int Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                _Timeout = value;
                this.NotifyPropertyChanged("Timeout");
            }
        }
        /// <summary>
        /// Gets or sets die Verbindungsmethode ADS zu SPS
        /// </summary>
        public E_ConnectionType ConnectionType
        {
            get
            {
                return _ConnType;
            }
            set
            {
                _ConnType = value;
                this.NotifyPropertyChanged("ConnectionType");
            }
        }
        public bool Temporary
        {
            get
            {
                return _Temporary;
            }
            set
            {
                // Raises no PropertyChanged.
                _Temporary = value;
            }
        }
        public E_DBSrvObjType Type
        {
            get
            {
                return E_DBSrvObjType.ADSDevice;
            }
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Gibt ein Ads Client Objekt zurück
        /// </summary>
        /// <returns></returns>
        public TcAdsClient CreateTcClient()
        {
            // Connect uses the stored AmsNetId, not the NetID text, so an unparsable NetID string
            // has no effect here.
            TcAdsClient cl = new TcAdsClient(AdsClientSettings.Default);
            // The port is cast to int, so only values up to int.MaxValue pass through unchanged;
            // the default 851 stays 851.
            cl.Connect(this._DeviceNetID, (int)(this._DevicePort));
            // The timeout is set after Connect, so it applies to the calls made on the returned
            // client. The caller owns the client and has to dispose it.
            cl.Timeout = this.Timeout;
            return cl;
        }

        /// <summary>
        /// Returns die Instanz als string (Name ("ID=..."))
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example: Name "Press" and ID 3 give Press ("ID=3").
            return string.Format("{0} (\"ID={1}\")", this.Name, this.ID);
        }

        /// <summary>
        /// Kopiert die Daten dieser Instanz in das als Parameter übergebene Objekt
        /// </summary>
        /// <param name="adsDev">Ein IADSDevice Objekt</param>
        public void Copy(IADSDevice adsDev)
        {
            // A null target is ignored.
            if (adsDev != null)
            {
                adsDev.ConnectionType = this.ConnectionType;
                // On an ADSDevice target this also refreshes the NetID text when the value is not
                // null, so NetID is not copied separately.
                adsDev.DeviceNetID = this.DeviceNetID;
                adsDev.DevicePort = this.DevicePort;
                adsDev.ID = this.ID;
                adsDev.Name = this.Name;
                adsDev.Temporary = this.Temporary;
                adsDev.Timeout = this.Timeout;
            }
        }
        /// <summary>
        /// Gibt an ob das übergebene Objet identisch ist
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Only an object whose runtime type is exactly ADSDevice can compare equal. The same
            // four connection fields as in the typed overload then decide.
            if (obj.GetType() == typeof(IADSDevice) || obj.GetType() == typeof(ADSDevice))
            {
                IADSDevice sdev = obj as IADSDevice;
                return this.NetID == sdev.NetID && this.DevicePort == sdev.DevicePort && this.ConnectionType == sdev.ConnectionType && this.Timeout == sdev.Timeout;
            }
            return false;
        }

        /// <summary>
        /// Gibt an ob das übergebene Objet identisch ist
        /// </summary>
        /// <param name="adsDev"></param>
        /// <returns></returns>
        public bool Equals(IADSDevice adsDev)
        {
            // Only connection fields are compared. ID, Name and Temporary are ignored, so two
            // devices with different names can be equal. adsDev must not be null.
            return this.NetID == adsDev.NetID && this.DevicePort == adsDev.DevicePort && this.ConnectionType == adsDev.ConnectionType && this.Timeout == adsDev.Timeout;
        }
        /// <summary>
        /// Hash Code Provider
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return (this.NetID ?? string.Empty).GetHashCode() ^ this.DevicePort.GetHashCode() ^ this.ConnectionType.GetHashCode() ^ this.Timeout.GetHashCode();
        }

        #endregion
        #region Methoden PropertyChange
        /// <summary>
        /// PropertyChanged Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Methode um das PropertChanged Event zu feuern
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            // Skips raising when nobody is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IXmlSerializable-Implementierung
        /// <summary>
        /// Liest die ADSDevice Instanz aus der XML Datenquelle ein
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Child elements may come in any order, and missing ones keep their current values.
            // NetID goes through its setter, which rebuilds DeviceNetID from the text. Enum names
            // are matched ignoring case. The loop runs until the device's end tag, which is then
            // read, or the end of the input; every other node is read as an end element.
            reader.ReadStartElement("ADSDevice");
            while (reader.MoveToContent() != System.Xml.XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.IsStartElement("ID"))
                    this.ID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Name"))
                    this.Name = reader.ReadElementString();
                else if (reader.IsStartElement("NetID"))
                    this.NetID = reader.ReadElementString();
                else if (reader.IsStartElement("DevicePort"))
                    this.DevicePort = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Timeout"))
                    this.Timeout = Int32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("ConnectionType"))
                    this.ConnectionType = (E_ConnectionType)Enum.Parse(typeof(E_ConnectionType), reader.ReadElementString(), true);
                else if (reader.IsStartElement("Temporary"))
                    this.Temporary = Boolean.Parse(reader.ReadElementString());
                else
                    reader.ReadEndElement();
            }
            if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                reader.ReadEndElement();
        }
        /// <summary>
        /// Schreibt die Eigenschfaten der ADS Device Instanz in die XML Datenquelle
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Element names and formats must match ReadXml. Only the NetID text is written;
            // DeviceNetID is rebuilt from it when reading.
            writer.WriteElementString("ID", this.ID.ToString());
            writer.WriteElementString("Name", this.Name);
            writer.WriteElementString("NetID", this.NetID);
            writer.WriteElementString("DevicePort", this.DevicePort.ToString());
            writer.WriteElementString("Timeout", this.Timeout.ToString());
            writer.WriteElementString("ConnectionType", this.ConnectionType.ToString());
            writer.WriteElementString("Temporary", this.Temporary.ToString());
        }
        /// <summary>
        /// interne Schema
        /// </summary>
        /// <returns></returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        #endregion

    }
}
