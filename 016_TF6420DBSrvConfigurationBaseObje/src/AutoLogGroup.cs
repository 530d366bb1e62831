/*
 * Holds the settings of one logging group as a bindable record that points to other configuration
 * objects only by numeric ids: database, table, failover table, ADS device and symbol list. Every
 * settable property stores its value and then raises PropertyChanged with its own name, so a bound
 * view sees each edit. Copy pushes every stored value onto another IAutoLogGroup through its
 * setters. WriteXml emits only the child elements, while ReadXml consumes the enclosing
 * AutoLogGroup start and end tags itself, so the caller or XmlSerializer writes the wrapper but
 * does not read past it.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    /// <summary>
    /// TwinCAT Gruppe
    /// </summary>
    public class AutoLogGroup : IAutoLogGroup, INotifyPropertyChanged, IXmlSerializable
    {
        #region Felder
        /// <summary>
        /// Gruppenname
        /// </summary>
        private string _Name;
        /// <summary>
        /// Gruppen ID
        /// </summary>
        private uint _ID;
        /// <summary>
        /// Schreibrichtung
        /// </summary>
        private E_WriteDirection _WriteDirection;
        /// <summary>
        /// Schreibmodus
        /// </summary>
        private E_WriteMode _WriteMode = E_WriteMode.APPEND;
        /// <summary>
        /// Startmodus
        /// </summary>
        private E_StartMode _StartMode;
        /// <summary>
        /// Protokollmodus
        /// </summary>
        private E_LogMode _LogMode = E_LogMode.cyclic;
        /// <summary>
        /// Parameter des Ringpuffers
        /// </summary>
        private uint _RingBuffParameter;
        /// <summary>
        /// Zykluszeit
        /// </summary>
        private uint _CycleTime = 500;
        /// <summary>
        /// Datenbank Id
        /// </summary>
        private uint _DBID;
        /// <summary>
        /// Datenbank Tabellen Id
        /// </summary>
        private uint _DBTableID;
        /// <summary>
        /// Die Id der VorsorgeTabelle i.d. haupt DB
        /// </summary>
        private uint _FailOverDBTableID;
        /// <summary>
        /// ADS Device ID in DBSrv
        /// </summary>
        private uint _ADSDevID;
        /// <summary>
        /// SymbolList Id
        /// </summary>
        private uint _SymbolListID;
        /// <summary>
        /// Gibt an ob Gruppe temporär erstellt wurde
        /// </summary>
        private bool _Temporary;
        /// <summary>
        /// Gruppe ist Inaktiv
        /// </summary>
        private bool _Disabled;
        
        #endregion
        #region Eigenschaften
        /// <summary>
        /// Starts as null on a new instance. WriteXml turns a null Name into an empty element,
        /// which ReadXml reads back as an empty string, so a round trip turns null into "".
        /// </summary>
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
        /// Unlike the other ids, this one identifies the group itself, and changes to it are
        /// announced like any other property.
        /// </summary>
        public uint ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
                this.NotifyPropertyChanged("ID");
            }
        }
        /// <summary>
        /// Has no initializer, so a new group starts at the enum's zero value; it is written by
        /// name and read back ignoring case.
        /// </summary>
        public E_WriteDirection WriteDirection
        {
            get
            {
                return _WriteDirection;
            }
            set
            {
                _WriteDirection = value;
                this.NotifyPropertyChanged("WriteDirection");
            }
        }
        public E_WriteMode WriteMode
        {
            get
            {
                return _WriteMode;
            }
            set
            {
                _WriteMode = value;
                this.NotifyPropertyChanged("WriteMode");
            }
        }
        /// <summary>
        /// Also starts at the enum's zero value, because only WriteMode and LogMode get explicit
        /// defaults.
        /// </summary>
        public E_StartMode StartMode
        {
            get
            {
                return _StartMode;
            }
            set
            {
                _StartMode = value;
                this.NotifyPropertyChanged("StartMode");
            }
        }
        public E_LogMode LogMode
        {
            get
            {
                return _LogMode;
            }
            set
            {
                _LogMode = value;
                this.NotifyPropertyChanged("LogMode");
            }
        }
        /// <summary>
        /// Stored and serialized as a plain unsigned decimal, with no range check, so any uint,
        /// including 0, is accepted.
        /// </summary>
        public uint RingBuffParameter
        {
            get
            {
                return _RingBuffParameter;
            }
            set
            {
                _RingBuffParameter = value;
                this.NotifyPropertyChanged("RingBuffParameter");
            }
        }
        /// <summary>
        /// Defaults to 500 and is not validated, so 0 is stored and serialized like any other
        /// value.
        /// </summary>
        public uint CycleTime
        {
            get
            {
                return _CycleTime;
            }
            set
            {
                _CycleTime = value;
                this.NotifyPropertyChanged("CycleTime");
            }
        }
        /// <summary>
        /// The id properties from here on are copied and serialized as numbers only; nothing in
        /// this class checks that the referenced object exists.
        /// </summary>
        public uint DBID
        {
            get
            {
                return _DBID;
            }
            set
            {
                _DBID = value;
                this.NotifyPropertyChanged("DBID");
            }
        }
        public uint DBTableID
        {
            get
            {
                return _DBTableID;
            }
            set
            {
                _DBTableID = value;
                this.NotifyPropertyChanged("DBTableID");
            }
        }

        public uint FailOverDBTableID
        {
            get
            {
                return _FailOverDBTableID;
            }
            set
            {
                _FailOverDBTableID = value;
                this.NotifyPropertyChanged("FailOverDBTableID");
            }
        }
        public uint ADSDevID
        {
            get
            {
                return _ADSDevID;
            }
            set
            {
                _ADSDevID = value;
                this.NotifyPropertyChanged("ADSDevID");
            }
        }

        public uint SymbolListID
        {
            get
            {
                return _SymbolListID;
            }
            set
            {
                _SymbolListID = value;
                this.NotifyPropertyChanged("SymbolListID");
            }
        }

        /// <summary>
        /// Serialized and copied like the other settings, so a group marked temporary keeps that
        /// mark after a save and load.
        /// </summary>
        public bool Temporary
        {
            get
            {
                return _Temporary;
            }
            set
            {
                _Temporary = value;
                this.NotifyPropertyChanged("Temporary");
            }
        }
        public bool Disabled
        {
            get
            {
                return _Disabled;
            }
            set
            {
                _Disabled = value;
                this.NotifyPropertyChanged("Disabled");
            }
        }

        /// <summary>
        /// A constant with no backing field, so Copy, WriteXml and ReadXml all leave it out.
        /// </summary>
        public E_DBSrvObjType Type
        {
            get
            {
                return E_DBSrvObjType.AutoLogGroup;
            }
        }
        #endregion
        
        #region Methoden
        /// <summary>
        /// Kopiert die Instanz in eine andere Instanz
        /// </summary>
        /// <param name="group">Ein IAutoLogGroup Objekt</param>
        public void Copy(IAutoLogGroup group)
        {
            // group must not be null; the first assignment would throw a NullReferenceException.
            // When the target is an AutoLogGroup, each of these 15 assignments raises its own
            // PropertyChanged on it.
            group.ADSDevID = this.ADSDevID;
            group.CycleTime = this.CycleTime;
            group.DBID = this.DBID;
            group.DBTableID = this.DBTableID;
            group.FailOverDBTableID = this.FailOverDBTableID;
            group.ID = this.ID;
            group.LogMode = this.LogMode;
            group.Name = this.Name;
            group.RingBuffParameter = this.RingBuffParameter;
            group.StartMode = this.StartMode;
            group.SymbolListID = this.SymbolListID;
            group.Temporary = this.Temporary;
            group.WriteDirection = this.WriteDirection;
            group.WriteMode = this.WriteMode;
            group.Disabled = this.Disabled;
        }
        #endregion
        #region Methoden PropertyChange

        /// <summary>
        /// Raised synchronously from each setter after the field has been updated, so a handler
        /// that reads the property sees the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Does nothing when no handler is attached, which is the case while ReadXml fills a newly
        /// built instance before anyone subscribes.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region IXmlSerializable-Implementierung
        /// <summary>
        /// Liest die AutoLogGroup Instanz aus der XML Datenquelle ein
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Child elements may come in any order, and missing ones keep their current values. On
            // a fresh instance these are WriteMode APPEND, LogMode cyclic and CycleTime 500. Enum
            // names are matched ignoring case, and an unknown name throws from Enum.Parse. The
            // loop runs until the group's end element, which is then consumed, and every other
            // node is read as an end element.
            reader.ReadStartElement("AutoLogGroup");
            // EOF is tested first, so a truncated document ends the loop instead of calling
            // MoveToContent past the end; MoveToContent also skips whitespace and comments between
            // the children.
            while (!reader.EOF && reader.MoveToContent() != XmlNodeType.EndElement)
            {
                // Element names are matched exactly and with case, so "id" is not recognised and
                // falls through to the final branch.
                if (reader.IsStartElement("ID"))
                    this.ID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Name"))
                    this.Name = reader.ReadElementString();
                else if (reader.IsStartElement("WriteDirection"))
                    this.WriteDirection = (E_WriteDirection)Enum.Parse(typeof(E_WriteDirection), reader.ReadElementString(), true);
                else if (reader.IsStartElement("WriteMode"))
                    this.WriteMode = (E_WriteMode)Enum.Parse(typeof(E_WriteMode), reader.ReadElementString(), true);
                else if (reader.IsStartElement("StartMode"))
                    this.StartMode = (E_StartMode)Enum.Parse(typeof(E_StartMode), reader.ReadElementString(), true);
                else if (reader.IsStartElement("LogMode"))
                    this.LogMode = (E_LogMode)Enum.Parse(typeof(E_LogMode), reader.ReadElementString(), true);
                else if (reader.IsStartElement("RingBuffParameter"))
                    this.RingBuffParameter = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("CycleTime"))
                    this.CycleTime = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("DBID"))
                    this.DBID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("DBTableID"))
                    this.DBTableID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("FailOverDBTableID"))
                    this.FailOverDBTableID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("ADSDevID"))
                    this.ADSDevID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("SymbolListID"))
                    this.SymbolListID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Temporary"))
                    this.Temporary = Boolean.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Disabled"))
                    this.Disabled = Boolean.Parse(reader.ReadElementString());
                else
                    reader.ReadEndElement();
            }
            // Consumes the closing AutoLogGroup tag, leaving the reader on whatever follows the
            // group for the caller.
            reader.ReadEndElement();
        }
        /// <summary>
        /// Schreibt die AutoLogGroup Instanz in die XML Datenquelle
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Writes every value in a fixed order, as plain text the matching ReadXml branch can
            // parse back.
            writer.WriteElementString("ID", this.ID.ToString());
            writer.WriteElementString("Name",this.Name);
            // Enum values are written by name, such as "APPEND" for the default WriteMode, which
            // Enum.Parse in ReadXml accepts in any case.
            writer.WriteElementString("WriteDirection", this.WriteDirection.ToString());
            writer.WriteElementString("WriteMode", this.WriteMode.ToString());
            writer.WriteElementString("StartMode", this.StartMode.ToString());
            writer.WriteElementString("LogMode", this.LogMode.ToString());
            writer.WriteElementString("RingBuffParameter", this.RingBuffParameter.ToString());
            writer.WriteElementString("CycleTime", this.CycleTime.ToString());
            writer.WriteElementString("DBID", this.DBID.ToString());
            writer.WriteElementString("DBTableID", this.DBTableID.ToString());
            writer.WriteElementString("FailOverDBTableID", this.FailOverDBTableID.ToString());
            writer.WriteElementString("ADSDevID", this.ADSDevID.ToString());
            writer.WriteElementString("SymbolListID", this.SymbolListID.ToString());
            // bool.ToString gives "True" or "False", which Boolean.Parse reads back.
            writer.WriteElementString("Temporary", this.Temporary.ToString());
            writer.WriteElementString("Disabled", this.Disabled.ToString());
        }

        /// <summary>
        /// No schema is provided; XmlSerializer reads and writes this type only through ReadXml and
        /// WriteXml.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        #endregion
    }
}
