/*
 * Holds the connection settings of one database target as a bindable record that is saved to and
 * loaded from XML. Every setter of a public property raises PropertyChanged with that property's
 * name. Changes in the list of extra connection-string parameters are forwarded as a single
 * "ParameterList" notification through a handler attached in the constructor. The password and the
 * SSL certificate password are kept as plain text in memory; Copy, WriteXml and ReadXml carry them
 * only in the form produced by EncryptionClass, going through the EncryptedPwd and
 * EncryptedSslCertPassword properties. ReadXml consumes the enclosing Database element itself,
 * while WriteXml writes only the child elements.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using TF6420DBSrv.Encryption;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    /// <summary>
    /// Datenbank
    /// </summary>
    public class Database : IDatabase, INotifyPropertyChanged, IXmlSerializable
    {
        #region Felder
        /// <summary>
        /// Identifies this database; other objects such as a group's DBID or FailOverDBID refer to
        /// a database by this number.
        /// </summary>
        private uint _ID;
        /// <summary>
        /// Namen der Datenbank
        /// </summary>
        private string _Name;
        /// <summary>
        /// Name des SQL Servers / IP Adresse
        /// </summary>
        private string _ServerName;
        /// <summary>
        /// Name der Datenbank
        /// </summary>
        private string _DatabaseName;
        /// <summary>
        /// Name der Tabelle/Schema
        /// </summary>
        private string _TableName;
        /// <summary>
        /// Legt fest ob Windows(true)- oder SQl(false)-Authentifizierung verwendet wird
        /// </summary>
        private bool _Authentication;
        /// <summary>
        /// Benutzername
        /// </summary>
        private string _UserID;
        /// <summary>
        /// Passwort (Klartext)
        /// </summary>
        private string _Password;
        /// <summary>
        /// Treiberoptionen
        /// </summary>
        private string _Driver;
        /// <summary>
        /// Providerauswahl
        /// </summary>
        private string _Provider;
        /// <summary>
        /// Port des Datenbankservers
        /// </summary>
        private uint _Port;
        /// <summary>
        /// Protokoll
        /// </summary>
        private string _Protocol;
        /// <summary>
        /// Schema (MySql)
        /// </summary>
        private string _Scheme;
        /// <summary>
        /// Sequenz
        /// </summary>
        private string _Sequence;
        /// <summary>
        /// Systemdatenbank (schnittstelle)
        /// </summary>
        private string _SystemDB;
        /// <summary>
        /// Pfad zur FB-ClientDLL
        /// </summary>
        private string _FireBird_ClientDLLPath;
        /// <summary>
        /// ASCII Alt-Format für CSV verwenden
        /// </summary>
        private bool _OLDASCIIFormat;
        /// <summary>
        /// Trennzeichen für das erstellen von Massen-Datenbanken in einer CSV Datei
        /// </summary>
        private string _ASCIISeparator;
        /// <summary>
        /// Werttyp der Datenbank
        /// </summary>
        private E_ValueType _DBValueType;
        /// <summary>
        /// Datenbank-Typ
        /// </summary>
        private E_DatabaseType _DBType;
        /// <summary>
        /// Subtyp falls Datenbanktyp = ODBC/OleDB
        /// </summary>
        private E_OdbcSubType _odbcSubType;
        /// <summary>
        /// Datenbank temporär angelegt
        /// </summary>
        private bool _Temporary;
        /// <summary>
        /// Liste für zusätzliche Datenbank - Parameter
        /// </summary>
        private System.ComponentModel.BindingList<ConnStringParameter> _ParameterList;
        /// <summary>
        /// Beschreibung der Datenbank
        /// </summary>
        private string _Description = string.Empty;
        /// <summary>
        /// Die ID aus dem Datenbank-Server welche als Vorsorge-Datenbank dient
        /// </summary>
        private uint _FailOverDBID;
        /// <summary>
        /// Datenbank ist Inaktiv
        /// </summary>
        private bool _Disabled;
        /// <summary>
        /// The three SSL settings and the authentication mechanism are filled straight into these
        /// fields by ReadXml, bypassing the setters and their notifications.
        /// </summary>
        private string _sslCa;
        private string _sslCertFilePath;
        /// <summary>
        /// Kept as plain text; it leaves the object only through EncryptedSslCertPassword.
        /// </summary>
        private string _sslCertPassword;
        private E_AuthenticationMechanism _authenticationMechanism;
        #endregion
        #region Ctor
        /// <summary>
        /// The parameter list is created only here and the field is never reassigned in this class,
        /// so the handler attached below stays valid for the lifetime of the object.
        /// </summary>
        public Database()
        {
            _ParameterList = new BindingList<ConnStringParameter>();
            // Subscribing here is what turns any change in the list into a PropertyChanged for
            // "ParameterList" on the database.
            _ParameterList.ListChanged+=new ListChangedEventHandler(_ParameterList_ListChanged);
        }
        #endregion

        #region Eigenschaften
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

        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                _ServerName = value;
                this.NotifyPropertyChanged("ServerName");
            }
        }

        public string DatabaseName
        {
            get
            {
                return _DatabaseName;
            }
            set
            {
                _DatabaseName = value;
                this.NotifyPropertyChanged("DatabaseName");
            }
        }

        public string TableName
        {
            get
            {
                return _TableName;
            }
            set
            {
                _TableName = value;
                this.NotifyPropertyChanged("TableName");
            }
        }

        public bool Authentication
        {
            get
            {
                return _Authentication;
            }
            set
            {
                _Authentication = value;
                this.NotifyPropertyChanged("Authentication");
            }
        }

        public string UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                _UserID = value;
                this.NotifyPropertyChanged("UserID");
            }
        }

        /// <summary>
        /// The plain-text value; XML and Copy never use it directly but go through EncryptedPwd.
        /// </summary>
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
                this.NotifyPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Computed on each get by encrypting the current plain-text password, so nothing encrypted
        /// is stored. The setter decrypts straight into the field without calling the Password
        /// setter, so loading or copying a password raises no "Password" notification.
        /// </summary>
        public string EncryptedPwd
        {
            get
            {
                return EncryptionClass.EncryptString(this._Password);
            }
            set
            {
                this._Password = EncryptionClass.DecryptString(value);
            }
        }

        public string Driver
        {
            get
            {
                return _Driver;
            }
            set
            {
                _Driver = value;
                this.NotifyPropertyChanged("Driver");
            }
        }

        public string Provider
        {
            get
            {
                return _Provider;
            }
            set
            {
                _Provider = value;
                this.NotifyPropertyChanged("Provider");
            }
        }

        /// <summary>
        /// Defaults to 0 and is not checked against a valid port range.
        /// </summary>
        public uint Port
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
                this.NotifyPropertyChanged("Port");
            }
        }

        public string Protocol
        {
            get
            {
                return _Protocol;
            }
            set
            {
                _Protocol = value;
                this.NotifyPropertyChanged("Protocol");
            }
        }

        public string Scheme
        {
            get
            {
                return _Scheme;
            }
            set
            {
                _Scheme = value;
                this.NotifyPropertyChanged("Scheme");
            }
        }

        public string Sequence
        {
            get
            {
                return _Sequence;
            }
            set
            {
                _Sequence = value;
                this.NotifyPropertyChanged("Sequence");
            }
        }

        public string SystemDB
        {
            get
            {
                return _SystemDB;
            }
            set
            {
                _SystemDB = value;
                this.NotifyPropertyChanged("SystemDB");
            }
        }

        public string FireBird_ClientDLLPath
        {
            get
            {
                return _FireBird_ClientDLLPath;
            }
            set
            {
                _FireBird_ClientDLLPath = value;
                this.NotifyPropertyChanged("FireBird_ClientDLLPath");
            }
        }

        public bool OLDASCIIFormat
        {
            get
            {
                return _OLDASCIIFormat;
            }
            set
            {
                _OLDASCIIFormat = value;
                this.NotifyPropertyChanged("OLDASCIIFormat");
            }
        }

        /// <summary>
        /// Stored as a whole string, with no check that it is a single character.
        /// </summary>
        public string ASCIISeparator
        {
            get
            {
                return _ASCIISeparator;
            }
            set
            {
                _ASCIISeparator = value;
                this.NotifyPropertyChanged("ASCIISeparator");
            }
        }

        public E_ValueType DBValueType
        {
            get
            {
                return _DBValueType;
            }
            set
            {
                _DBValueType = value;
                this.NotifyPropertyChanged("DBValueType");
            }
        }

        /// <summary>
        /// When ReadXml cannot parse the stored name, this is set to E_DatabaseType.None instead of
        /// stopping the load.
        /// </summary>
        public E_DatabaseType DBType
        {
            get
            {
                return _DBType;
            }
            set
            {
                _DBType = value;
                this.NotifyPropertyChanged("DBType");
            }
        }

        /// <summary>
        /// Parsed strictly in ReadXml, so an unknown name there throws, unlike DBType.
        /// </summary>
        public E_OdbcSubType OdbcSubType
        {
            get
            {
                return _odbcSubType;
            }
            set
            {
                _odbcSubType = value;
                this.NotifyPropertyChanged("OdbcSubType");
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
                _Temporary = value;
                this.NotifyPropertyChanged("Temporary");
            }
        }

        /// <summary>
        /// Liefert die Instanz als string ("Name ('ID')")
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For Name "Archive" and ID 3 this gives Archive ("ID=3"); a null Name gives only the
            // space and the quoted part.
            return string.Format("{0} (\"ID={1}\")", this.Name, this.ID);
        }

        /// <summary>
        /// gibt die gefüllte Parameterliste zur Datenbankverbindung zurück
        /// </summary>
        public System.ComponentModel.BindingList<ConnStringParameter> ParameterList
        {
            // Has no setter; callers change the contents of this one list, and those changes reach
            // bindings through the ListChanged handler.
            get
            {
                return _ParameterList;
            }
        }
        /// <summary>
        /// Raised by the BindingList for adds, removals and clears, and also when a contained
        /// ConnStringParameter raises PropertyChanged. The change type is ignored, and every case
        /// becomes the same "ParameterList" notification.
        /// </summary>
        void _ParameterList_ListChanged(object sender, ListChangedEventArgs e)
        {
            this.NotifyPropertyChanged("ParameterList");
        }

        /// <summary>
        /// Gibt an ob die Instanz eine Vorsorge-Datenbank besitzt
        /// </summary>
        public bool FailOverDB
        {
            // Derived on each read: 0 means no failover database, and any other id means one is
            // configured. Setting FailOverDBID announces only "FailOverDBID", so nothing is raised
            // under this name.
            get
            {
                return this._FailOverDBID != 0;
            }
        }
        /// <summary>
        /// das Id Property der Vorsorge-Datenbank
        /// </summary>
        public uint FailOverDBID
        {
            get
            {
                return _FailOverDBID;
            }
            set
            {
                this._FailOverDBID = value;
                this.NotifyPropertyChanged("FailOverDBID");
            }
        }
        /// <summary>
        /// Gibt an ob Datenbank inaktiv ist
        /// </summary>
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
        /// The only string field with a non-null start value, so a new instance writes an empty
        /// Description element.
        /// </summary>
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
                this.NotifyPropertyChanged("Description");
            }
        }

        public string SslCa
        {
            get
            {
                return this._sslCa;
            }
            set
            {
                this._sslCa = value;
                this.NotifyPropertyChanged("SslCa");
            }
        }

        /// <summary>
        /// Its XML element is named SslCertificateFilePath, not after this property.
        /// </summary>
        public string SslCertFilePath
        {
            get
            {
                return this._sslCertFilePath;
            }
            set
            {
                this._sslCertFilePath = value;
                this.NotifyPropertyChanged("SslCertFilePath");
            }
        }

        public string SslCertPassword
        {
            get
            {
                return this._sslCertPassword;
            }
            set
            {
                this._sslCertPassword = value;
                this.NotifyPropertyChanged("SslCertPassword");
            }
        }

        /// <summary>
        /// Works like EncryptedPwd: it encrypts the plain-text field on each get, and the setter
        /// decrypts into the field without a notification.
        /// </summary>
        public string EncryptedSslCertPassword
        {
            get
            {
                return EncryptionClass.EncryptString(this._sslCertPassword);
            }
            set
            {
                this._sslCertPassword = EncryptionClass.DecryptString(value);
            }
        }

        public E_AuthenticationMechanism AuthenticationMechanism
        {
            get
            {
                return this._authenticationMechanism;
            }
            set
            {
                this._authenticationMechanism = value;
                this.NotifyPropertyChanged("AuthenticationMechanism");
            }
        }
        #endregion


        #region Methoden

        /// <summary>
        /// Kopiert die Instanz in eine andere Instanz
        /// </summary>
        /// <param name="db">IDatabase Implementierung</param>
        public void Copy(IDatabase db)
        {
            // db must not be null. Scalar settings are assigned first, then the parameter list is
            // rebuilt, then the SSL settings are assigned.
            db.ID = this.ID;
            db.Name = this.Name;
            db.ServerName = this.ServerName;
            db.DatabaseName = this.DatabaseName;
            db.TableName = this.TableName;
            db.Authentication = this.Authentication;
            db.UserID = this.UserID;
            // The password goes out encrypted and is decrypted by the target's setter. When the
            // target is a Database this leaves its Password changed without a "Password"
            // notification.
            db.EncryptedPwd = this.EncryptedPwd;
            db.Driver = this.Driver;
            db.Provider = this.Provider;
            db.Port = this.Port;
            db.Protocol = this.Protocol;
            db.Scheme = this.Scheme;
            db.Sequence = this.Sequence;
            db.SystemDB = this.SystemDB;
            db.FireBird_ClientDLLPath = this.FireBird_ClientDLLPath;
            db.OLDASCIIFormat = this.OLDASCIIFormat;
            db.ASCIISeparator = this.ASCIISeparator;
            db.DBValueType = this.DBValueType;
            db.DBType = this.DBType;
            db.OdbcSubType = this.OdbcSubType;
            db.Temporary = this.Temporary;
            db.Disabled = this.Disabled;
            db.FailOverDBID = this.FailOverDBID;
            // Clearing first means the target ends up with exactly the source's parameters in the
            // source's order, rather than its old entries followed by these.
            db.ParameterList.Clear();
            foreach (ConnStringParameter cparam in this.ParameterList)
            {
                // Each parameter is a new object, so editing a parameter on one database later
                // does not change the other.
                ConnStringParameter newparam = new ConnStringParameter();
                newparam.ID = cparam.ID;
                newparam.ParameterName = cparam.ParameterName;
                newparam.ParameterType = cparam.ParameterType;
                newparam.ParameterValue = cparam.ParameterValue;
                db.ParameterList.Add(newparam);
            }

            db.SslCa = this.SslCa;
            db.SslCertFilePath = this.SslCertFilePath;
            // Transferred in encrypted form, like the main password.
            db.EncryptedSslCertPassword = this.EncryptedSslCertPassword;
            db.AuthenticationMechanism = this.AuthenticationMechanism;
        }

        #endregion
        /// <summary>
        /// A constant with no field; it is neither copied nor serialized.
        /// </summary>
        public E_DBSrvObjType Type
        {
            get
            {
                return E_DBSrvObjType.Database;
            }
        }
        #region Methoden PropertyChange

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Does nothing without subscribers, so ReadXml on a fresh instance raises no visible
        /// events.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region IXmlSerializable-Implementierung
        /// <summary>
        /// Liest die Datenbank Instanz aus der XML Datenquelle ein
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Child elements may come in any order, and missing ones keep their current values.
            // The "Password" element holds the encrypted text. Parameters are appended to the
            // existing list, not replacing it. The loop runs until the database's end element,
            // which is then consumed, and every other node is read as an end element.
            reader.ReadStartElement("Database");
            // EOF is checked before MoveToContent so a truncated document ends the loop;
            // MoveToContent skips whitespace and comments between the children.
            while (!reader.EOF && reader.MoveToContent() != XmlNodeType.EndElement)
            {
                if (reader.IsStartElement("ID"))
                    this.ID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Name"))
                    this.Name = reader.ReadElementString();
                else if (reader.IsStartElement("ServerName"))
                    this.ServerName = reader.ReadElementString();
                else if (reader.IsStartElement("DatabaseName"))
                    this.DatabaseName = reader.ReadElementString();
                else if (reader.IsStartElement("TableName"))
                    this.TableName = reader.ReadElementString();
                else if (reader.IsStartElement("Authentication"))
                    this.Authentication = Boolean.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("UserID"))
                    this.UserID = reader.ReadElementString();
                else if (reader.IsStartElement("Password"))
                    this.EncryptedPwd = reader.ReadElementString();
                else if (reader.IsStartElement("Driver"))
                    this.Driver = reader.ReadElementString();
                else if (reader.IsStartElement("Provider"))
                    this.Provider = reader.ReadElementString();
                else if (reader.IsStartElement("Port"))
                    this.Port = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Protocol"))
                    this.Protocol = reader.ReadElementString();
                else if (reader.IsStartElement("Scheme"))
                    this.Scheme = reader.ReadElementString();
                else if (reader.IsStartElement("Sequence"))
                    this.Sequence = reader.ReadElementString();
                else if (reader.IsStartElement("SystemDB"))
                    this.SystemDB = reader.ReadElementString();
                else if (reader.IsStartElement("FireBird_ClientDLLPath"))
                    this.FireBird_ClientDLLPath = reader.ReadElementString();
                else if (reader.IsStartElement("OLDASCIIFormat"))
                    this.OLDASCIIFormat = Boolean.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("ASCIISeparator"))
                    this.ASCIISeparator = reader.ReadElementString();
                else if (reader.IsStartElement("DBValueType"))
                    this.DBValueType = (E_ValueType)Enum.Parse(typeof(E_ValueType), reader.ReadElementString(), true);
                else if (reader.IsStartElement("DBType"))
                {
                    // The only enum read with a fallback: an unknown name, or any other exception
                    // while reading this element, leaves DBType set to None and the load
                    // continues.
                    try
                    {
                        this.DBType = (E_DatabaseType)Enum.Parse(typeof(E_DatabaseType), reader.ReadElementString(), true);
                    }
                    catch
                    {
                        this.DBType = E_DatabaseType.None;
                    }
                }
                else if (reader.IsStartElement("OdbcSubType"))
                    this.OdbcSubType = (E_OdbcSubType)Enum.Parse(typeof(E_OdbcSubType), reader.ReadElementString(), true);
                else if (reader.IsStartElement("Temporary"))
                    this.Temporary = Boolean.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Disabled"))
                    this.Disabled = Boolean.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("Description"))
                    this.Description = reader.ReadElementString();
                else if (reader.IsStartElement("FailOverDBID"))
                    this.FailOverDBID = UInt32.Parse(reader.ReadElementString());
                else if (reader.IsStartElement("AdditionalParameter"))
                {
                    // Parameter ids are numbered from 1 within this element, regardless of entries
                    // already in the list; for three Parameter children the ids are 1, 2 and 3.
                    int paramID = 0;
                    // Consumes the AdditionalParameter start tag. For the empty element WriteXml
                    // writes when the list is empty, this consumes the whole element; the
                    // Parameter branch is then skipped, so no end tag is read.
                    reader.ReadStartElement();
                    if (reader.IsStartElement("Parameter"))
                    {
                        // Continues while the next element is another Parameter; anything else
                        // ends the loop.
                        while (reader.IsStartElement("Parameter"))
                        {
                            reader.ReadAttributeValue();
                            ConnStringParameter currentParam = new ConnStringParameter();
                            // GetAttribute returns null for a missing attribute, so a Parameter
                            // without Name or Value gets a null name or value.
                            currentParam.ParameterName = reader.GetAttribute("Name");
                            currentParam.ParameterValue = reader.GetAttribute("Value");
                            // The Type attribute is matched ignoring case against the enum names
                            // standard and password; a missing or unknown value throws and stops
                            // ReadXml.
                            currentParam.ParameterType = (ConnStringParameter.ConnStringParameterType)Enum.Parse(typeof(ConnStringParameter.ConnStringParameterType), reader.GetAttribute("Type"),true);
                            paramID++;
                            currentParam.ID = paramID;
                            // Added directly to the field's list, which still raises ListChanged
                            // and so one "ParameterList" notification per parameter.
                            this._ParameterList.Add(currentParam);
                            // Consumes the Parameter element, which WriteXml writes with
                            // attributes only and no content, so the reader moves to the next
                            // sibling.
                            reader.ReadStartElement();
                        }
                        // Consumes the closing AdditionalParameter tag that follows the last
                        // Parameter.
                        reader.ReadEndElement();
                    }
                }
                else if (reader.IsStartElement("SslCa"))
                {
                    // Written to the field directly, so no "SslCa" notification is raised during
                    // loading.
                    this._sslCa = reader.ReadElementString();
                }
                else if (reader.IsStartElement("SslCertificateFilePath"))
                {
                    // Read from an element named SslCertificateFilePath, matching what WriteXml
                    // writes for SslCertFilePath.
                    this._sslCertFilePath = reader.ReadElementString();
                }
                else if (reader.IsStartElement("SslCertificatePassword"))
                {
                    // Unlike the other SSL settings, this goes through a property setter, because
                    // the stored text is encrypted and must be decrypted.
                    this.EncryptedSslCertPassword = reader.ReadElementString();
                }
                else if (reader.IsStartElement("AuthenticationMechanism"))
                {
                    // Assigned to the field, so no notification; parsing ignores case, and an
                    // unknown name throws.
                    this._authenticationMechanism = (E_AuthenticationMechanism)Enum.Parse(typeof(E_AuthenticationMechanism), reader.ReadElementString(),true);
                }
                else
                    reader.ReadEndElement();
            }
            // Consumes the closing Database tag, leaving the reader on whatever follows for the
            // caller.
            reader.ReadEndElement();
        }
        /// <summary>
        /// Schreibt die DB Instanz in die XML Datensteuquelle
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Children are written in a fixed order, but ReadXml accepts them in any order.
            writer.WriteElementString("ID", this.ID.ToString());
            writer.WriteElementString("Name",this.Name);
            writer.WriteElementString("ServerName", this.ServerName);
            writer.WriteElementString("DatabaseName", this.DatabaseName);
            writer.WriteElementString("TableName", this.TableName);
            writer.WriteElementString("Authentication", this.Authentication.ToString());
            writer.WriteElementString("UserID", this.UserID);
            // The element named Password holds the encrypted text, never the plain-text field.
            writer.WriteElementString("Password", this.EncryptedPwd.ToString());
            writer.WriteElementString("Driver", this.Driver);
            writer.WriteElementString("Provider", this.Provider);
            writer.WriteElementString("Port", this.Port.ToString());
            writer.WriteElementString("Protocol", this.Protocol);
            writer.WriteElementString("Scheme", this.Scheme);
            writer.WriteElementString("Sequence", this.Sequence);
            writer.WriteElementString("SystemDB", this.SystemDB);
            writer.WriteElementString("FireBird_ClientDLLPath", this.FireBird_ClientDLLPath);
            writer.WriteElementString("OLDASCIIFormat", this.OLDASCIIFormat.ToString());
            writer.WriteElementString("ASCIISeparator", this.ASCIISeparator);
            writer.WriteElementString("DBValueType", this.DBValueType.ToString());
            writer.WriteElementString("DBType", this.DBType.ToString());
            writer.WriteElementString("OdbcSubType", this.OdbcSubType.ToString());
            writer.WriteElementString("Temporary", this.Temporary.ToString());
            writer.WriteElementString("Disabled", this.Disabled.ToString());
            writer.WriteElementString("Description", this.Description);
            writer.WriteElementString("FailOverDBID", this.FailOverDBID.ToString());
            // Always written, even when the list is empty, in which case it comes out as an empty
            // element that ReadXml handles without reading an end tag.
            writer.WriteStartElement("AdditionalParameter");
            foreach (ConnStringParameter currParam in this._ParameterList)
            {
                writer.WriteStartElement("Parameter");
                    // Name and Value are written as attributes, so a null value comes out as an
                    // empty attribute and is read back as an empty string.
                    writer.WriteAttributeString("Name", currParam.ParameterName);
                    writer.WriteAttributeString("Value", currParam.ParameterValue);
                    // The Type is written as the enum name, "standard" or "password", which
                    // ReadXml parses back.
                    writer.WriteAttributeString("Type", currParam.ParameterType.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // Written after the parameter list and before the SSL settings; since ReadXml does not
            // depend on order, moving it does not affect loading.
            writer.WriteElementString("AuthenticationMechanism", this.AuthenticationMechanism.ToString());
            writer.WriteElementString("SslCa", this.SslCa);
            writer.WriteElementString("SslCertificateFilePath", this.SslCertFilePath);
            // Written in encrypted form, like the Password element.
            writer.WriteElementString("SslCertificatePassword", this.EncryptedSslCertPassword);
        }
        /// <summary>
        /// No schema is provided; reading and writing go only through ReadXml and WriteXml.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        #endregion
    }
}
