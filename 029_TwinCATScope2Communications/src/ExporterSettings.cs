/*
 * Persists export settings in an XML file. Save takes an IExportKonfiguration and replaces only
 * the section for its current format, plus Silent and FilePath, so sections already saved for
 * other formats survive. Load first resets every format's options to defaults, then deserializes
 * each section named after a known properties class into the matching property. Both methods
 * report failure by returning false instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// ExporterSettings to save export options and settings
    /// </summary>
    public class ExporterSettings
    {
        #region Attribute

        //Formats
        private SVDProperties _svdProperties;
        private BINProperties _binProperties;
        private DATProperties _datProperties;
        private CSVProperties _csvProperties;
        private TDMSProperties _tdmsProperties;
        private EventProperties _eventProperties;
        private DataBaseProperties _DBProperties;

        //Global
        private bool _silent;
        private string _filePath;

        /// <summary>
        /// Element names for the two global settings; the XmlElement attributes on Silent and
        /// FilePath use the same names as Save and Load.
        /// </summary>
        private const string _FilePathName = "FilePath";
        private const string _SilentName = "Silent";

        /// <summary>
        /// Root element name used when Save creates a new file; Load accepts whatever root element
        /// the file has.
        /// </summary>
        public const string SettingsFile = "ExporterSettings";
        #endregion Attribute

        #region Constructor
        public ExporterSettings()
        {
        }
        #endregion Constructor

        #region Properties

        #region FormatProperties


        public SVDProperties SvdProperties
        {
            get { return _svdProperties; }
            set
            {
                if (_svdProperties != value)
                {
                    _svdProperties = value;
                }
            }
        }

        public BINProperties BinProperties
        {
            get { return _binProperties; }
            set
            {
                if (_binProperties != value)
                {
                    _binProperties = value;
                }
            }
        }

        public DATProperties DatProperties
        {
            get { return _datProperties; }
            set
            {
                if (_datProperties != value)
                {
                    _datProperties = value;
                }
            }
        }

        public CSVProperties CsvProperties
        {
            get { return _csvProperties; }
            set
            {
                if (_csvProperties != value)
                {
                    _csvProperties = value;
                }
            }
        }

        public TDMSProperties TdmsProperties
        {
            get { return _tdmsProperties; }
            set
            {
                if (_tdmsProperties != value)
                {
                    _tdmsProperties = value;
                }
            }
        }

        public EventProperties EventProperties
        {
            get
            {
                return _eventProperties;
            }

            set
            {
                if (_eventProperties != value)
                {
                    _eventProperties = value;
                }
            }
        }

        public DataBaseProperties DBProperties
        {
            get { return _DBProperties; }
            set
            {
                if (_DBProperties != value)
                {
                    _DBProperties = value;
                }
            }
        }
        #endregion FormatProperties

        #region ExporterProperties

        /// <summary>
        /// No User interaktion
        /// </summary>
        [XmlElement(_SilentName)]
        public bool Silent
        {
            get { return _silent; }
            set
            {
                if (_silent != value)
                {
                    _silent = value;
                }
            }
        }

        /// <summary>
        /// File path for export
        /// </summary>
        [XmlElement(_FilePathName)]
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                }
            }
        }
        #endregion ExporterProperties

        #endregion Properties

        #region Methods

        #region ReadWrite
        /// <summary>
        /// Save the exportKonfiguration to specified path
        /// The file will be created and the element "ExporterSettings" will be added.
        /// </summary>
        public bool Save(string path, IExportKonfiguration config)
        {
            try
            {
                //Create/open File
                FileInfo file = new FileInfo(path);
                // A missing file is first created with an empty ExporterSettings root, creating
                // its folder if needed, so the load below always has a document to modify.
                if (!file.Exists)
                {
                    if (!file.Directory.Exists)
                    {
                        file.Directory.Create();
                    }
                    file.Create().Close();
                    XmlDocument documentFile = new XmlDocument();
                    documentFile.AppendChild(documentFile.CreateElement(SettingsFile));
                    documentFile.Save(path);
                }

                XmlDocument document = new XmlDocument();
                document.Load(path);
                XmlNode root = document.DocumentElement;

                //Save FormatProperties
                XmlSerializer XMLserializer = new XmlSerializer(config.Format_Properties.GetType());
                string SerializedString = "";
                // Each format's section is identified by the class name of its properties object,
                // for example CSVProperties, which is by default also the root element
                // XmlSerializer writes for that type.
                string RootName = config.Format_Properties.GetType().Name;
                // The section is serialized to a string without an XML declaration and with an
                // empty namespace map, so no xmlns attributes appear and the text can be inserted
                // into the existing document as a fragment.
                using (StringWriter writer = new StringWriter())
                    using (XmlWriter xwriter = XmlWriter.Create(writer, new XmlWriterSettings() { OmitXmlDeclaration = true, Encoding = System.Text.Encoding.UTF8 }))
                {
                    //Serialize properties to innerXml
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add("", "");
                    XMLserializer.Serialize(xwriter, config.Format_Properties, ns);
                    SerializedString = writer.ToString();
                    
                    //Delete childs from typeName
                    foreach (XmlNode node in root.SelectNodes(RootName))
                    {
                        // Earlier sections for this format are removed before the new one is
                        // appended, so the file keeps one section per format and other formats'
                        // sections stay as they were.
                        root.RemoveChild(node);
                    }

                    //Save innerXml in elementnode with typeName
                    XmlDocumentFragment elementFormat = document.CreateDocumentFragment();
                    elementFormat.InnerXml = SerializedString;

                    root.AppendChild(elementFormat);
                }
                
                //Save silent
                foreach (XmlNode node in root.SelectNodes(_SilentName))
                {
                    // Silent and FilePath are likewise replaced rather than added, so repeated
                    // saves do not pile up elements.
                    root.RemoveChild(node);
                }
                XmlElement element = document.CreateElement(_SilentName);
                // bool.ToString writes True or False; Load compares against true ignoring case, so
                // both values read back correctly.
                element.InnerText = config.Silent.ToString();
                root.AppendChild(element);

                //Save directoryPath
                foreach (XmlNode node in root.SelectNodes(_FilePathName))
                {
                    root.RemoveChild(node);
                }
                element = document.CreateElement(_FilePathName);
                // Only the folder containing the export file is stored, not the file name. A null
                // FilePath makes FileInfo throw, which the catch turns into a false result.
                element.InnerText = new FileInfo(config.FilePath).DirectoryName;
                root.AppendChild(element);

                document.Save(path);
            }
            catch (Exception)
            {
                // Any failure is swallowed and reported as false. If the failure comes after a new
                // file was created, that file remains with only its empty root.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Load the exportKonfiguration from specified path
        /// </summary>
        public bool Load(string path)
        {
            try
            {
                //Default Values
                _binProperties = new BINProperties();
                _csvProperties = new CSVProperties();
                _datProperties = new DATProperties();
                _eventProperties = new EventProperties();
                _filePath = @"C:\temp";
                _silent = false;
                _svdProperties = new SVDProperties();
                _tdmsProperties = new TDMSProperties();
                _DBProperties = new DataBaseProperties();


                FileInfo file = new FileInfo(path);
                if (!file.Exists)
                {
                    return false;
                }

                XmlDocument document = new XmlDocument();
                document.Load(path);
                XmlNode root = document.DocumentElement;

                //Get FormatProperties
                Type[] Properties = new Type[]
                {

                    typeof(BINProperties),
                    typeof(CSVProperties),
                    typeof(DATProperties),
                    typeof(EventProperties),
                    typeof(SVDProperties),
                    typeof(TDMSProperties),
                    typeof(DataBaseProperties)
                };

                // Each known properties type is looked up by its class name directly under the
                // root and, when present, deserialized from that element's outer XML. A type with
                // no section keeps its default.
                foreach (Type item in Properties)
                {
                    XmlSerializer XMLserializer = new XmlSerializer(item);
                    string RootName = item.Name;
                    // If several sections share the name, SelectSingleNode returns only the first.
                    var node = root.SelectSingleNode(RootName);
                    if (node != null)
                    {
                        using (TextReader reader = new StringReader(node.OuterXml))
                        {
                            if (item == typeof(BINProperties))
                                _binProperties = (BINProperties)XMLserializer.Deserialize(reader);
                            else if (item == typeof(CSVProperties))
                                _csvProperties = (CSVProperties)XMLserializer.Deserialize(reader);
                            else if (item == typeof(DATProperties))
                                _datProperties = (DATProperties)XMLserializer.Deserialize(reader);
                            else if (item == typeof(EventProperties))
                                _eventProperties = (EventProperties)XMLserializer.Deserialize(reader);
                            else if (item == typeof(SVDProperties))
                                _svdProperties = (SVDProperties)XMLserializer.Deserialize(reader);
                            else if (item == typeof(TDMSProperties))
                                _tdmsProperties = (TDMSProperties)XMLserializer.Deserialize(reader);
                            else if (item == typeof(DataBaseProperties))
                                _DBProperties = (DataBaseProperties)XMLserializer.Deserialize(reader);
                        }
                    }
                }


                //Get silent
                XmlNode element = root.SelectSingleNode(_SilentName);
                if (element != null)
                {
                    // Anything other than true, in any letter case, counts as false.
                    _silent = string.Equals(element.InnerText, "true", StringComparison.OrdinalIgnoreCase);
                }

                //Get directoryPath
                element = root.SelectSingleNode(_FilePathName);
                if (element != null)
                {
                    // The stored folder replaces the default path as given, without checking that
                    // it exists.
                    _filePath = element.InnerText;
                }
            }
            catch (Exception)
            {
                // An exception, such as malformed XML or a section the serializer rejects, ends
                // the load with false. Sections deserialized before the failure keep their loaded
                // values, and the rest keep the defaults set above.
                return false;
            }
            return true;
        }
        #endregion ReadWrite
        #endregion Methods
    }
}
