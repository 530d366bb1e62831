/*
 * Holds the database server's global settings and raises PropertyChanged from each setter and for
 * any change to the project item list. It reads and writes itself as XML through IXmlSerializable.
 * WriteXml emits only the child elements and leaves the enclosing ServerSettings element to the
 * caller, such as XmlSerializer, while ReadXml consumes that element itself. Copy pushes every
 * setting into another IServerSettings and replaces an unset log mode with fixed logging defaults.
 * ID is neither written nor read, so it does not survive an XML round trip.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.ComponentModel;
using System.IO;
using System.Collections.ObjectModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public class ServerSettings : IServerSettings, I_DBSrvObject, IXmlSerializable
    {
        /// <summary>
        /// The value -1 marks the log settings as unset. Copy checks for it, and the activeLog
        /// constructor replaces it with 1 or 0.
        /// </summary>
        private int _LogMode = -1;
        private string _LogPath = "";
        private int _LogMaxLength;

        private bool _Impersonate;
        private bool _DBNULLAllowed;

        /// <summary>
        /// These defaults hold until a setter or ReadXml overwrites them. ReadXml leaves any field
        /// unchanged when its element is absent.
        /// </summary>
        private int _DBCommandTimeout = 30;
        private int _DBConnectionTimeout = 15;

        private int _MaxByteArrayLength = 256;
        private int _MaxStringLength = 256;

        private bool _WSTRINGSupportActive;
        private string _TargetNetID = "127.0.0.1.1.1";

        /// <summary>
        /// This list is created once and never replaced, because the property has no setter. The
        /// handler wired in the constructor therefore stays attached to it.
        /// </summary>
        private ObservableCollection<string> _tcDbSrvProjectItems = new ObservableCollection<string>();

        #region Public Properties

        #region Logging

        public int LogMode
        {
            get { return _LogMode; }
            set { _LogMode = value; NotifyPropertyChanged("LogMode"); }
        }

        public string LogPath
        {
            get { return _LogPath; }
            set { _LogPath = value;  NotifyPropertyChanged("LogPath"); }
        }

        public int LogMaxLength
        {
            get { return _LogMaxLength; }
            set { _LogMaxLength = value;  NotifyPropertyChanged("LogMaxLength"); }
        }
        
        #endregion

        public bool Impersonate
        {
            get { return _Impersonate; }
            set { _Impersonate = value; NotifyPropertyChanged("Impersonate"); }
        }

        public bool DBNULLAllowed
        {
            get { return _DBNULLAllowed; }
            set { _DBNULLAllowed = value; NotifyPropertyChanged("DBNULLAllowed"); }
        }

        public int DBCommandTimeout
        {
            get { return _DBCommandTimeout; }
            set { _DBCommandTimeout = value; NotifyPropertyChanged("DBCommandTimeout"); }
        }

        public int DBConnectionTimeout
        {
            get { return _DBConnectionTimeout; }
            set { _DBConnectionTimeout = value; NotifyPropertyChanged("DBConnectionTimeout"); }
        }

        public int MaxByteArrayLength
        {
            get { return _MaxByteArrayLength; }
            set { _MaxByteArrayLength = value; NotifyPropertyChanged("MaxByteArrayLength"); }
        }

        public int MaxStringLength
        {
            get { return _MaxStringLength; }
            set { _MaxStringLength = value; NotifyPropertyChanged("MaxStringLength"); }
        }

        #region Helpers

        public bool WSTRINGSupportActive
        {
            get { return _WSTRINGSupportActive; }
            set { _WSTRINGSupportActive = value; NotifyPropertyChanged("WSTRINGSupportActive"); }
        }

        /// <summary>
        /// ID is an auto-property, so unlike the other settings it raises no PropertyChanged.
        /// </summary>
        public uint ID { get; set; }

        #endregion

        #region Remote Access

        public string TargetNetID
        {
            get { return _TargetNetID; }
            set { _TargetNetID = value; NotifyPropertyChanged("TargetNetID"); }
        }

        /// <summary>
        /// The property hands out the live list. Callers change its contents, and every Add, Remove
        /// or Clear reaches the handler wired in the constructor.
        /// </summary>
        public ObservableCollection<string> TcDbSrvProjectItems
        {
            get { return _tcDbSrvProjectItems; }
        }

        #endregion

        #endregion

        #region Constructors

        public ServerSettings()
        {
            // Every instance, including one built through the activeLog overload, relays changes
            // to the list as a "TcDbSrvProjectItems" property change.
            this.TcDbSrvProjectItems.CollectionChanged += TcDbSrvProjectItems_CollectionChanged;            
        }

        /// <summary>
        /// Sets the fields directly, so no PropertyChanged is raised during construction. With
        /// activeLog true it sets LogMode 1, the fixed path and LogMaxLength 10. With false it sets
        /// LogMode 0 and keeps the empty path and a length of 0.
        /// </summary>
        public ServerSettings(bool activeLog)
            : this()
        {
            if (activeLog)
            {
                _LogMode = 1;
                _LogPath = @"C:\TwinCAT\Functions\TF6420-Database-Server\Win32\Server";
                _LogMaxLength = 10;
            }
            else
            {
                _LogMode = 0;
            }
        }

        #endregion

        #region Events

        void TcDbSrvProjectItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("TcDbSrvProjectItems");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies all settings from this instance to the given settings.
        /// </summary>
        public void Copy(IServerSettings settings)
        {
            // Only the -1 value brings in the defaults. Any other value, including 0 from
            // ServerSettings(false), is copied together with its length and path.
            if (LogMode != -1)
            {
                settings.LogMode = LogMode;
                settings.LogMaxLength = LogMaxLength;
                settings.LogPath = LogPath;
            }
            else
            {
                // These are the same values that ServerSettings(true) sets, so an unset source
                // gives a target with log mode 1, length 10 and the fixed path.
                settings.LogMode = 1;
                settings.LogMaxLength = 10;
                settings.LogPath = @"C:\TwinCAT\Functions\TF6420-Database-Server\Win32\Server";
            }

            settings.Impersonate = Impersonate;
            settings.DBNULLAllowed = DBNULLAllowed;
            settings.DBCommandTimeout = DBCommandTimeout;
            settings.DBConnectionTimeout = DBConnectionTimeout;
            settings.MaxByteArrayLength = MaxByteArrayLength;
            settings.MaxStringLength = MaxStringLength;
            settings.WSTRINGSupportActive = WSTRINGSupportActive;
            settings.TargetNetID = TargetNetID;
            // This instance's own handler is detached until the loop ends, so this object raises
            // no "TcDbSrvProjectItems" notification in the meantime. The target's list still
            // raises its own change events for the Clear and for each Add.
            this.TcDbSrvProjectItems.CollectionChanged -= TcDbSrvProjectItems_CollectionChanged;
            // The target's list is cleared and refilled, not replaced, so handlers on that
            // collection stay attached.
            settings.TcDbSrvProjectItems.Clear();
            foreach (string s in this.TcDbSrvProjectItems)
                settings.TcDbSrvProjectItems.Add(s);
            this.TcDbSrvProjectItems.CollectionChanged += TcDbSrvProjectItems_CollectionChanged;
        }

        #endregion

        #region I_DBSrvObject Members

        public E_DBSrvObjType Type
        {
            get { return E_DBSrvObjType.DBSrvSettings; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Expects the reader on a "ServerSettings" start element. Children may come in any order,
        /// and the loop stops at this element's own end tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Throws XmlException unless the reader is on a ServerSettings start element.
            // Otherwise it moves to the first child.
            reader.ReadStartElement("ServerSettings");
            // MoveToContent skips whitespace and comments before each test. The loop ends at the
            // matching end tag or at the end of input.
            while (!reader.EOF && !(reader.MoveToContent() == XmlNodeType.EndElement && reader.LocalName == "ServerSettings"))
            {
                if (reader.IsStartElement("TargetNetID"))
                {
                    // ReadElementString reads a text-only element and moves past its end tag, so
                    // the next pass starts on the following sibling.
                    TargetNetID = reader.ReadElementString();
                }
                else if (reader.IsStartElement("LogMode"))
                {
                    // int.Parse throws FormatException for empty or non-numeric text and
                    // OverflowException outside the int range. Elements read before the failure
                    // stay applied.
                    LogMode = int.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("LogPath"))
                {
                    LogPath = reader.ReadElementString();
                }
                else if (reader.IsStartElement("LogMaxLength"))
                {
                    LogMaxLength = int.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("Impersonate"))
                {
                    // bool.Parse accepts "True" or "False" in any case, which matches what
                    // bool.ToString writes. It throws on anything else, such as "1".
                    Impersonate = bool.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("DBNULLAllowed"))
                {
                    DBNULLAllowed = bool.Parse(reader.ReadElementString());                   
                }
                else if (reader.IsStartElement("DBCommandTimeout"))
                {
                    DBCommandTimeout = int.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("DBConnectionTimeout"))
                {
                    DBConnectionTimeout = int.Parse(reader.ReadElementString());                   
                }
                else if (reader.IsStartElement("MaxByteArrayLength"))
                {
                    MaxByteArrayLength = int.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("MaxStringLength"))
                {
                    MaxStringLength = int.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("WSTRINGSupportActive"))
                {
                    WSTRINGSupportActive = bool.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("TcDbSrvProject"))
                {
                    // Walks the children of TcDbSrvProject and stops at the first end tag. That
                    // tag is TcDbSrvProject's own, because WriteXml writes each child as an empty,
                    // self-closing element.
                    while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
                    {
                        reader.Read();
                        // Child element names are not checked. Any child with attributes
                        // contributes the value of its Include attribute, whatever its
                        // extension-based name.
                        if (reader.HasAttributes)
                        {
                            reader.MoveToAttribute("Include");
                            reader.ReadAttributeValue();
                            // Items are appended to the existing ones, so reading into an instance
                            // that already holds items keeps them.
                            this.TcDbSrvProjectItems.Add(reader.Value);
                        }
                    }
                }
                else
                {
                    // End tags other than ServerSettings's own land here and are consumed, such as
                    // the TcDbSrvProject end tag left by the loop above. An unknown start element
                    // makes ReadEndElement throw XmlException.
                    reader.ReadEndElement();
                }
            }
            // Consumes the ServerSettings end tag and leaves the reader on the next sibling for
            // the caller.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Children are written in a fixed order, but ReadXml accepts them in any order.
            // Strings are written as they are, and numbers and booleans go through ToString, so
            // booleans appear as "True" or "False".
            writer.WriteElementString("TargetNetID", TargetNetID);
            // The -1 value is written as it is and read back as -1, so an unset log mode survives
            // a round trip.
            writer.WriteElementString("LogMode", LogMode.ToString());
            writer.WriteElementString("LogPath", LogPath);
            writer.WriteElementString("LogMaxLength", LogMaxLength.ToString());
            writer.WriteElementString("Impersonate", Impersonate.ToString());
            writer.WriteElementString("DBNULLAllowed", DBNULLAllowed.ToString());
            writer.WriteElementString("DBCommandTimeout", DBCommandTimeout.ToString());
            writer.WriteElementString("DBConnectionTimeout", DBConnectionTimeout.ToString());
            writer.WriteElementString("MaxByteArrayLength", MaxByteArrayLength.ToString());
            writer.WriteElementString("MaxStringLength", MaxStringLength.ToString());
            writer.WriteElementString("WSTRINGSupportActive", WSTRINGSupportActive.ToString());

            writer.WriteStartElement("TcDbSrvProject");
            foreach (string s in this.TcDbSrvProjectItems)
            {
                // The element name comes from the file extension: "Main.cs" gives ".cs" and then
                // "csCompile", while a name with no extension, such as "README", gives "None".
                // ReadXml ignores these names and uses only Include.
                string ext = Path.GetExtension(s);
                if (!string.IsNullOrEmpty(ext))
                    ext = ext.Substring(1) + "Compile";
                else
                    ext = "None";
                writer.WriteStartElement(ext);
                writer.WriteAttributeString("Include", s);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is supplied. Null is the value IXmlSerializable expects from this method.
            return null;
        }

        #endregion
    }
}
