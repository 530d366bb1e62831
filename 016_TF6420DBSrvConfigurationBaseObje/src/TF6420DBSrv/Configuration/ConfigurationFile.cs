/*
 * Loads and saves the database server's XML configuration in a flat 1.0 layout and a nested 2.x
 * layout, and keeps the parsed result in one shared TF6420ConfigData object. Reading picks the
 * layout from the Header element and lets a version-specific parser fill databases, devices,
 * tables, symbol lists and auto-log groups, returning false on any exception. Writing picks the
 * layout from _FileVersion, or else from ConfigFileType, builds a new document and saves it only
 * if the build succeeded. In both layouts, passwords travel in one block that EncryptionClass
 * encrypts. Other methods patch the file on disk directly or move it in ordered, phase-driven
 * chunks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using TwinCAT.Ads;
using TF6420DBSrv.Configuration.BaseObjects;
using System.IO;
using TF6420DBSrv.Errors;
using TF6420DBSrv.Encryption;

namespace TF6420DBSrv.Configuration
{
    /// <summary>
    /// richtet die XML Config ein, die Configuration-Class stellt die Werte aus der XML da.
    /// </summary>
    public class ConfigurationFile
    {
        #region Members

        /// <summary>
        /// Path used by the parameterless read and write overloads. When it is empty, those
        /// overloads resolve a path from the registry through GetConfigPath and store it here, so
        /// later calls and the patch methods such as AddDatabaseConfig and DeleteDatabase use the
        /// same file.
        /// </summary>
        private string _ConfigPath = "";
        /// <summary>
        /// Configuration password. A read fills it from the decrypted password block only when that
        /// block's ConfigPwd is non-empty, so an empty one in the file keeps the previous value.
        /// Both writers put it back into the same encrypted block.
        /// </summary>
        private string _ConfigPwd = string.Empty;
        /// <summary>
        /// Header Configurator text from the last read, or a fixed default when the file has no
        /// Header. The writers emit their own fixed text instead, so this value is never written.
        /// </summary>
        private string _CreatedBy = "";
        /// <summary>
        /// Filled with DateTime.Parse under the current culture during a read. An unparsable
        /// Timestamp throws, and only the path-based read turns that into false. When there is no
        /// Header, this is set to the current local time.
        /// </summary>
        private DateTime _CreatedAt;//timestamp with invariant culture format
        /// <summary>
        /// Version string that both reader and writer switch on: '1.0' selects the flat layout, and
        /// '2.0' or '2.1' the nested one. A file without a Header sets it to '1.0'. When it holds
        /// anything else, the writer fills it in from ConfigFileType.
        /// </summary>
        private string _FileVersion = "";
        /// <summary>
        /// Net ID written into the 2.x Header. WriteConfigXML overwrites it with its argument on
        /// every call, before building the document.
        /// </summary>
        private string _TargetSystem = "";
        /// <summary>
        /// Layout marker set by every read and write. AddDatabaseConfig, AddPassword and
        /// AddADSDeviceConfig use it to decide how to patch the file: FileType1_0 means the flat
        /// shape, and any other value, including Unspecified, means the 2.x shape.
        /// </summary>
        private ConfigurationFileType _ConfigFileType;

        /// <summary>
        /// The shared result object: readers fill it, writers serialize it and DeleteDatabase
        /// removes entries from it. If it is replaced through Config, later reads fill the new
        /// instance and later writes serialize it.
        /// </summary>
        private TF6420ConfigData _Config = new TF6420ConfigData();
        /// <summary>
        /// Stream kept open between the phases of DownloadConfigXML. It is opened in phase 0, read
        /// in phase 1, and closed in phase 2 or on any error.
        /// </summary>
        private FileStream configFile = null;
        /// <summary>
        /// holds the parameter being used to upload a database server configuration established with TwinCAT 2.11
        /// </summary>
        private string XML_CONFIG_STRING = string.Empty;


        #endregion //Members

        /// <summary>
        /// Layout marker. FileType2_0 stands for both the '2.0' and '2.1' version strings.
        /// Unspecified is what a read of an unknown version leaves behind, and it makes a write
        /// fail when the version string is unrecognized as well.
        /// </summary>
        public enum ConfigurationFileType : int
        {
            Unspecified = 0,
            FileType1_0 = 1,
            FileType2_0 = 2,
        }

        #region private functions

        /// <summary>
        /// Builds the default config path from the registry. It first reads BootDir under the
        /// version named by the CurrentVersion value, using '3.0' when that value is missing, then
        /// tries a BootDir directly under the product key, and appends the file name to what it
        /// found. Errors in the first lookup are swallowed so that the second still runs. On
        /// failure it returns the sentinel text "Can't find the right Key" instead of a path;
        /// callers load by that name, and the load fails.
        /// </summary>
        private string GetConfigPath()
        {
            string BootDir = string.Empty;

            // The outer try makes any unexpected registry failure return the sentinel string
            // rather than throw.
            try
            {
                try
                {
                    //Get the TwinCAT Install Dir from the registry. Is it a TwinCAT2 or a TwinCAT3 Installation?
                    string currentVerion = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3",
                        "CurrentVersion", "3.0");
                    // The subkey name is the CurrentVersion value itself: a value V makes this
                    // read BootDir from the subkey named V under the product key.
                    BootDir = (string)Microsoft.Win32.Registry.GetValue(string.Format(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3\{0}", currentVerion), "BootDir", string.Empty);
                }
                catch
                {
                    //Catch here for TwinCAT 2.11   
                }

                // Runs when the first lookup found nothing or threw. The default argument makes a
                // missing value come back as the sentinel string, which the next check recognizes.
                if (BootDir == string.Empty)
                    BootDir = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Privalix\TwinCAT3",
                        "BootDir", "Can't find the right Key");
                // The file name is appended by plain concatenation, without inserting a separator,
                // and only when a real directory value was found.
                if (BootDir != "Can't find the right Key")
                    BootDir += "CurrentConfigDataBase.xml";
            }
            catch
            {
                BootDir = "Can't find the right Key";
            }

            return BootDir;
        }

        #endregion //private functions

        #region Properties

        /// <summary>
        /// Setting this reloads nothing. It only changes which file the next parameterless read or
        /// write and the file-patching methods use.
        /// </summary>
        public string ConfigPath
        {
            get { return _ConfigPath; }
            set { _ConfigPath = value; }
        }

        /// <summary>
        /// Held in plain text here. The writers place it in the password block and encrypt that
        /// block as a whole.
        /// </summary>
        public string ConfigPwd
        {
            get { return _ConfigPwd; }
            set { _ConfigPwd = value; }
        }

        public string CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; }
        }

        public DateTime CreatedAt
        {
            get { return _CreatedAt; }
            set { _CreatedAt = value; }
        }

        /// <summary>
        /// Changing this before WriteConfigXML switches the output layout. For example, setting
        /// '1.0' after reading a 2.x file makes the next write produce the flat layout.
        /// </summary>
        public string FileVersion
        {
            get { return _FileVersion; }
            set { _FileVersion = value; }
        }

        public string TargetSystem
        {
            get { return _TargetSystem; }
            set { _TargetSystem = value; }
        }

        /// <summary>
        /// WriteConfigXML only consults this when FileVersion holds an unrecognized string, such as
        /// the initial empty one. FileType2_0 then writes version '2.1', and FileType1_0 writes
        /// '1.0'.
        /// </summary>
        public ConfigurationFileType ConfigFileType
        {
            get { return _ConfigFileType; }
            set { _ConfigFileType = value; }
        }
        /// <summary>
        /// all Settings read from the config file.
        /// </summary>
        public TF6420ConfigData Config
        {
            get { return _Config; }
            set { _Config = value; }
        }

        #endregion //Properties


        #region public functions

        /// <summary>
        /// Liest die XML Config aus
        /// </summary>
        public bool ReadConfigXML()
        {
            // Passing the current ConfigPath means an empty path makes the next overload look it
            // up in the registry and store the result.
            return ReadConfigXML(ConfigPath);
        }

        /// <summary>
        /// Liest die XML Config aus
        /// </summary>
        /// <param name="configPath">Pfad zur XML Config-Datei</param>
        public bool ReadConfigXML(string configPath)
        {
            // load a config file from the local hard disk with the given path
            XmlDocument xmldoc = new XmlDocument();
            // With the resolver cleared, Load does not fetch external DTDs or entities that the
            // file references.
            xmldoc.XmlResolver = null;

            try
            {
                // An empty argument falls back to the registry path. Null is not equal to the
                // empty string, so null is stored as ConfigPath and Load then throws, which ends
                // in false.
                if (configPath == string.Empty)
                {
                    this.ConfigPath = GetConfigPath();
                }
                else
                {
                    this.ConfigPath = configPath;
                }

                // A missing file, malformed XML and the registry sentinel path all raise here and
                // end in the catch below with false.
                xmldoc.Load(ConfigPath);

                // Exceptions from the header step of the document overload, such as an unparsable
                // Timestamp, are caught only here. The version-specific parsers catch their own.
                return ReadConfigXML(xmldoc);
            }
            catch
            {
                // A false result can leave _Config partly filled, because the version parsers add
                // entries as they go.
                return false;
            }
            finally
            {
                xmldoc = null;
            }
        }

        /// <summary>
        /// Clears the shared config, copies the Header children into the metadata fields and
        /// dispatches on the version string. A document with no Header element anywhere is taken as
        /// a 1.0 file with default metadata. This overload has no try block, so a Timestamp that
        /// DateTime.Parse rejects throws to the caller. For an unknown version it returns false
        /// without parsing anything and leaves ConfigFileType Unspecified.
        /// </summary>
        public bool ReadConfigXML(XmlDocument xmldoc)
        {
            _Config.Clean();
            //read the file type
            XmlNode nodeHeader = xmldoc.SelectSingleNode("//Header");
            XmlNodeList nodePath;
            Int32 nI;
            // Only the four known child names are used and others are ignored. A missing child
            // keeps its previous field value, so if FileVersion is absent, the version left by an
            // earlier read or assignment decides the dispatch.
            if (nodeHeader != null)
            {
                nodePath = nodeHeader.ChildNodes;
                for (nI = 0; nI < nodePath.Count; nI++)
                {
                    switch (nodePath[nI].Name)
                    {
                        case "Configurator":
                            this._CreatedBy = nodePath[nI].InnerText;
                            break;
                        case "Timestamp":
                            this._CreatedAt = DateTime.Parse(nodePath[nI].InnerText);
                            break;
                        case "FileVersion":
                            this._FileVersion = nodePath[nI].InnerText;
                            break;
                        case "TargetSystemNetID":
                            this._TargetSystem = nodePath[nI].InnerText;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // These defaults are what make a headerless document parse as version 1.0 below.
                // _TargetSystem is cleared, and _CreatedAt becomes the current local time.
                this._CreatedBy = "Twincat Database Server Configurator";
                this._CreatedAt = DateTime.Now;
                this._FileVersion = "1.0";
                this._TargetSystem = "";
            }
            // The match is exact. '2.0' and '2.1' share the nested parser, while any other text,
            // for example '2.2' or '1.0 ' with a trailing space, returns false.
            switch (this._FileVersion)
            {
                case "1.0":
                    ConfigFileType = ConfigurationFileType.FileType1_0;
                    return ReadConfigXML_V1_0(xmldoc);
                case "2.0":
                case "2.1":
                    ConfigFileType = ConfigurationFileType.FileType2_0;
                    return ReadConfigXML_V2_0(xmldoc);
                default:
                    ConfigFileType = ConfigurationFileType.Unspecified;
                    return false;
            }
        }

        /// <summary>
        /// Parses the nested layout in a fixed order: GlobalConfig settings and the encrypted
        /// password block, then databases, then devices into a local dictionary, then auto-log
        /// groups. The groups create the tables, symbol lists and per-group device entries. The
        /// password block must be decrypted before the database loop, which looks each password up
        /// there, and devices must be parsed before the groups that copy them. Any exception stops
        /// the parse and returns false, and whatever was already added stays in _Config.
        /// </summary>
        private bool ReadConfigXML_V2_0(XmlDocument xmldoc)
        {
            try
            {
                // The '//' prefix searches the whole document, so GCfg elements are found under
                // any GlobalConfig element.
                XmlNodeList nodelist = xmldoc.SelectNodes("//GlobalConfig/GCfg");
                XmlDocumentFragment PwdInfos = null;
                // A new settings object replaces any earlier one. Settings absent from the file
                // keep whatever the ServerSettings(false) constructor sets.
                _Config.DBSrvSettings = new TF6420DBSrv.Configuration.BaseObjects.ServerSettings(false);
                foreach (XmlNode GeneralSettingsEntry in nodelist)
                {
                    // Every GCfg element needs a Name attribute. One without it throws and fails
                    // the whole read.
                    string curAttrName = GeneralSettingsEntry.Attributes["Name"].Value;
                    switch (curAttrName)
                    {
                        case "LogMode":
                            // Int32.Parse throws on empty or non-numeric text, which fails the
                            // read. The same holds for the other numeric settings in this switch.
                            _Config.DBSrvSettings.LogMode = Int32.Parse(GeneralSettingsEntry.InnerText);
                            break;
                        case "LogPath":
                            _Config.DBSrvSettings.LogPath = GeneralSettingsEntry.InnerText;
                            break;
                        case "MaxLogFileSize":
                            _Config.DBSrvSettings.LogMaxLength = Int32.Parse(GeneralSettingsEntry.InnerText);
                            break;
                        case "Impersonate":
                            // Only the exact text '1' enables impersonation, which matches the '1'
                            // or '0' the writer emits.
                            this._Config.DBSrvSettings.Impersonate = GeneralSettingsEntry.InnerText == "1";
                            break;
                        case "DBNULLAllowed":
                            // Compared in upper case against 'TRUE' because the writer stores
                            // Boolean.ToString output, 'True' or 'False'. Any other text counts as
                            // false.
                            _Config.DBSrvSettings.DBNULLAllowed = GeneralSettingsEntry.InnerText.ToUpper() == "TRUE";
                            break;
                        case "DBConnectionTimeout":
                            _Config.DBSrvSettings.DBConnectionTimeout = Int32.Parse(GeneralSettingsEntry.InnerText);
                            break;
                        case "DBCommandTimeout":
                            _Config.DBSrvSettings.DBCommandTimeout = Int32.Parse(GeneralSettingsEntry.InnerText);
                            break;
                        case "MaxByteArrayLength":
                            _Config.DBSrvSettings.MaxByteArrayLength = Int32.Parse(GeneralSettingsEntry.InnerText);
                            break;
                        case "MaxStringLength":
                            _Config.DBSrvSettings.MaxStringLength = Int32.Parse(GeneralSettingsEntry.InnerText);
                            break;
                        case "WSTRINGSupportActive":
                            // Same comparison as DBNULLAllowed, since the writer stores this flag
                            // with Boolean.ToString as well.
                            _Config.DBSrvSettings.WSTRINGSupportActive = GeneralSettingsEntry.InnerText.ToUpper() == "TRUE";
                            break;
                        case "PwdInfos":
                            {
                                // The decrypted text is a ConfigPwd element, optionally followed
                                // by a DBPwds element, as siblings. A document fragment is used
                                // because that markup has more than one top-level element and
                                // cannot be loaded as a document of its own. The fragment stays in
                                // PwdInfos for the per-database password lookups further down.
                                string PwdInfo = EncryptionClass.DecryptString(GeneralSettingsEntry.InnerText);
                                PwdInfos = xmldoc.CreateDocumentFragment();
                                PwdInfos.InnerXml = PwdInfo;
                                // The decrypted block must contain a ConfigPwd element; without
                                // one SelectSingleNode returns null and the read fails. An empty
                                // ConfigPwd leaves _ConfigPwd unchanged.
                                if (PwdInfos.SelectSingleNode("//ConfigPwd").InnerText != "")
                                    _ConfigPwd = PwdInfos.SelectSingleNode("//ConfigPwd").InnerText;
                                break;
                            }
                        default:
                            break;
                    }
                }
                // Database elements without child nodes are skipped entirely, so they are neither
                // added nor given a default name.
                foreach (XmlNode myDB in xmldoc.SelectNodes(".//BaseConfig/DataStores/Databases/Database"))
                {
                    if (myDB.HasChildNodes)
                    {
                        TF6420DBSrv.Configuration.BaseObjects.Database newDBConfig =
                            new TF6420DBSrv.Configuration.BaseObjects.Database();
                        // The Type attribute holds the enum's integer value, as
                        // WriteConfigXML_V2_0 writes it. Enum.ToObject accepts any integer, even
                        // one without a named member, while non-numeric text throws and fails the
                        // read.
                        newDBConfig.DBType = (E_DatabaseType)Enum.ToObject(typeof(E_DatabaseType),
                            int.Parse(myDB.Attributes["Type"].InnerText));
                        // A Name attribute is required, and the read fails without one. An empty
                        // name is replaced by the default after the settings loop.
                        newDBConfig.Name = myDB.Attributes["Name"].Value;
                        // Children may come in any order, because the work that depends on the ID,
                        // the password lookup and the default name, happens only after this loop.
                        foreach (XmlNode curSetting in myDB.ChildNodes)
                        {
                            string curName = curSetting.Name;
                            switch (curName)
                            {
                                case "DBId":
                                    // This ID becomes the key in DatabaseList and the value the
                                    // DBId attribute of password entries is matched against.
                                    // Groups refer to the database by it too.
                                    newDBConfig.ID = UInt32.Parse(curSetting.InnerText);
                                    break;
                                case "DBServer":
                                    newDBConfig.ServerName = curSetting.InnerText;
                                    break;
                                case "DBProvider":
                                    newDBConfig.Provider = curSetting.InnerText;
                                    break;
                                // Recognised and ignored; no property receives this value.
                                case "DBDatastoreName":
                                    break;
                                case "DBDatabase":
                                    newDBConfig.DatabaseName = curSetting.InnerText;
                                    break;
                                case "DBSystemDB":
                                    newDBConfig.SystemDB = curSetting.InnerText;
                                    break;
                                case "DBUserId":
                                    newDBConfig.UserID = curSetting.InnerText;
                                    break;
                                case "DBAuthentication":
                                    {
                                        Boolean bAuth = false;
                                        // Boolean.TryParse accepts 'True' or 'False' in any
                                        // casing. Other text keeps the current Authentication
                                        // value instead of failing the read.
                                        if (Boolean.TryParse(curSetting.InnerText, out bAuth))
                                            newDBConfig.Authentication = bAuth;
                                        break;
                                    }
                                case "DBDriver":
                                    newDBConfig.Driver = curSetting.InnerText;
                                    break;
                                case "DBPort":
                                    // An empty DBPort leaves Port untouched. The writer omits the
                                    // element for port 0, so both forms read back as no port.
                                    if (!string.IsNullOrEmpty(curSetting.InnerText))
                                        newDBConfig.Port = UInt32.Parse(curSetting.InnerText);
                                    break;
                                case "DBProtocol":
                                    newDBConfig.Protocol = curSetting.InnerText;
                                    break;
                                case "DBScheme":
                                    newDBConfig.Scheme = curSetting.InnerText;
                                    break;
                                case "DBClientDll":
                                    newDBConfig.FireBird_ClientDLLPath = curSetting.InnerText;
                                    break;
                                case "DBSequence":
                                    newDBConfig.Sequence = curSetting.InnerText;
                                    break;
                                case "ASCIISeparator":
                                    newDBConfig.ASCIISeparator = curSetting.InnerText;
                                    break;
                                case "OLDASCIIFormat":
                                    // bool.Parse throws on anything but 'True' or 'False' in any
                                    // casing, which fails the whole read.
                                    newDBConfig.OLDASCIIFormat = bool.Parse(curSetting.InnerText);
                                    break;
                                case "DBValueType":
                                    // Both spellings are accepted: 'DOUBLE' maps like
                                    // 'ALPHANUMERIC', and 'BYTES' like 'BYTESTREAM'. Unknown text
                                    // also becomes Alphanumeric, so this element never yields
                                    // NONE.
                                    switch (curSetting.InnerText.ToUpper())
                                    {
                                        case ("ALPHANUMERIC"):
                                        case ("DOUBLE"):
                                            newDBConfig.DBValueType = TF6420DBSrv.Configuration.BaseObjects.E_ValueType.Alphanumeric;
                                            break;
                                        case ("BYTESTREAM"):
                                        case ("BYTES"):
                                            newDBConfig.DBValueType = TF6420DBSrv.Configuration.BaseObjects.E_ValueType.ByteStream;
                                            break;
                                        default:
                                            newDBConfig.DBValueType = TF6420DBSrv.Configuration.BaseObjects.E_ValueType.Alphanumeric;
                                            break;
                                    }
                                    break;
                                case "DBOdbcPredefinedType":
                                    // Matched by enum name, ignoring case. The writer stores
                                    // Convert.ToString of the value, which is that name.
                                    newDBConfig.OdbcSubType = (E_OdbcSubType)Enum.Parse(
                                        typeof(E_OdbcSubType), curSetting.InnerText, true);
                                    break;
                                case "FailOverDBID":
                                    newDBConfig.FailOverDBID = UInt32.Parse(curSetting.InnerText);
                                    break;
                                case "AuthenticationMechanism":
                                    // Parsed by enum name and case-sensitively, so the text must
                                    // match the member name exactly as ToString wrote it.
                                    newDBConfig.AuthenticationMechanism = (E_AuthenticationMechanism)Enum.Parse(typeof(E_AuthenticationMechanism), curSetting.InnerText);
                                    break;
                                case "SslCa":
                                    newDBConfig.SslCa = curSetting.InnerText;
                                    break;
                                case "SslCertificateFilePath":
                                    newDBConfig.SslCertFilePath = curSetting.InnerText;
                                    break;
                                case "SslCertPassword":
                                    // Stored as found into the encrypted-password property. The
                                    // writer emits EncryptedSslCertPassword under this same
                                    // element name.
                                    newDBConfig.EncryptedSslCertPassword = curSetting.InnerText;
                                    break;
                                case "AdditionalParameter":
                                    // Each Parameter child needs Name and Value attributes. The
                                    // value '#PWD#' is the placeholder the writer puts where a
                                    // secret belongs. Such a parameter is created as password type
                                    // with an empty value, to be filled from the password block
                                    // below, and the database is marked as authenticating.
                                    foreach (XmlNode curParameter in curSetting.ChildNodes)
                                    {
                                        string curParaName = curParameter.Attributes["Name"].Value;
                                        string curParavalue = curParameter.Attributes["Value"].Value;
                                        ConnStringParameter cnp = null;
                                        if (curParavalue == "#PWD#")
                                        {
                                            cnp = new ConnStringParameter(
                                                curParaName, "", ConnStringParameter.ConnStringParameterType.password);
                                            newDBConfig.Authentication = true;
                                        }
                                        else
                                            cnp = new ConnStringParameter(
                                                curParaName, curParavalue, ConnStringParameter.ConnStringParameterType.standard);
                                        // Parameter IDs are 1-based positions in the list, so the
                                        // third parameter of a new database gets ID 3.
                                        cnp.ID = newDBConfig.ParameterList.Count + 1;
                                        newDBConfig.ParameterList.Add(cnp);
                                    }
                                    // For ODBC connections, a parameter named DATABASE, or UID or
                                    // USERID, in any casing, copies its non-empty value into
                                    // DatabaseName or UserID. If several match, the last one wins.
                                    // A DBDatabase or DBUserId element that comes later in this
                                    // loop overwrites the value again.
                                    if (newDBConfig.DBType == E_DatabaseType.Database_Odbc)
                                    {
                                        //test db and user id in parameter
                                        ConnStringParameter[] list = new ConnStringParameter[2];
                                        foreach (ConnStringParameter c in newDBConfig.ParameterList)
                                        {
                                            if (c.ParameterName.ToUpper() == "DATABASE")
                                                list[0] = c;
                                            if (c.ParameterName.ToUpper() == "UID" || c.ParameterName.ToUpper() == "USERID")
                                                list[1] = c;
                                        }
                                        if (list[0] != null && !string.IsNullOrEmpty(list[0].ParameterValue))
                                            newDBConfig.DatabaseName = list[0].ParameterValue;
                                        if (list[1] != null && !string.IsNullOrEmpty(list[1].ParameterValue))
                                            newDBConfig.UserID = list[1].ParameterValue;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Password entries are matched on their DBId attribute against the parsed
                        // ID, only after every child setting has been read.
                        if (PwdInfos != null)
                        {
                            XmlNodeList PwdList = PwdInfos.SelectNodes(
                                string.Format("//DBPwd[@DBId='{0}']", newDBConfig.ID));
                            if (PwdList != null && PwdList.Count > 0)
                            {
                                // With exactly one entry: if it has a ParaName attribute, it fills
                                // the first password-type parameter of that name; if not, it
                                // becomes the database password and switches Authentication on.
                                // For example, an entry with DBId '2' and ParaName 'PWD' fills
                                // parameter PWD of database 2, while an entry with only DBId '2'
                                // sets database 2's Password.
                                if (PwdList.Count == 1)
                                {
                                    if (PwdList[0].Attributes["ParaName"] != null)
                                    {
                                        foreach (ConnStringParameter cnp in newDBConfig.ParameterList)
                                        {
                                            if (cnp.ParameterType == ConnStringParameter.ConnStringParameterType.password
                                                && cnp.ParameterName == PwdList[0].Attributes["ParaName"].InnerText)
                                            {
                                                cnp.ParameterValue = PwdList[0].InnerText;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        newDBConfig.Password = PwdList[0].InnerText;
                                        newDBConfig.Authentication = true;
                                    }
                                }
                                else
                                {
                                    // With several entries, each password-type parameter takes the
                                    // text of the first entry whose ParaName equals its name.
                                    // Entries without ParaName are ignored, so Password is never
                                    // set on this path.
                                    foreach (ConnStringParameter cnp in newDBConfig.ParameterList)
                                    {
                                        if (cnp.ParameterType == ConnStringParameter.ConnStringParameterType.password)
                                        {
                                            foreach (XmlNode node in PwdList)
                                            {
                                                if (node.Attributes["ParaName"] != null
                                                    && cnp.ParameterName == node.Attributes["ParaName"].InnerText)
                                                {
                                                    cnp.ParameterValue = node.InnerText;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        newDBConfig.Temporary = false;
                        // The default name is 'Database' plus the ID, with no space; ID 3 gives
                        // 'Database3'.
                        if (string.IsNullOrEmpty(newDBConfig.Name))
                            newDBConfig.Name = "Database" + newDBConfig.ID;
                        // Stored under the parsed ID, which groups' DBId values refer to.
                        this._Config.DatabaseList.Add(newDBConfig.ID, newDBConfig);
                    }
                }
                // Devices go into a local dictionary rather than _Config, because in this layout
                // each group gets its own device entry built from them further down.
                XmlNodeList deviceNodeList = xmldoc.SelectNodes(".//BaseConfig/Devices/AdsDevice");
                Dictionary<UInt32, IADSDevice> adsDeviceNameTmp = new Dictionary<uint, IADSDevice>();
                foreach (XmlNode devs in deviceNodeList)
                {
                    ADSDevice newADSDev = new ADSDevice();
                    foreach (XmlNode deviceSettings in devs.ChildNodes)
                    {

                        String strName = deviceSettings.Name;
                        switch (strName)
                        {
                            case "DeviceId":
                                // The name comes from the parent's DeviceName attribute when
                                // DeviceId is reached. Without that attribute, the default name
                                // below applies.
                                newADSDev.ID = UInt32.Parse(deviceSettings.InnerText);
                                // The name is the DeviceName attribute that the 2.x writer emits.
                                if (devs.Attributes.Count > 0 && devs.Attributes["DeviceName"] != null)
                                    newADSDev.Name = devs.Attributes["DeviceName"].Value;
                                break;
                            case "NetID":
                                // Empty text falls back to the fixed local net ID string in the
                                // code instead of failing.
                                if (deviceSettings.InnerText != "")
                                    newADSDev.DeviceNetID = new AmsNetId(
                                        deviceSettings.InnerText);
                                else
                                    newADSDev.DeviceNetID = new AmsNetId("127.0.0.1.1.1");
                                break;
                            case "Port":
                                newADSDev.DevicePort = UInt32.Parse(deviceSettings.InnerText);
                                break;
                            case "ADSReadWriteSetting":
                                // The integer value is cast to the enum without range checking.
                                newADSDev.ConnectionType =
                                    (TF6420DBSrv.Configuration.BaseObjects.E_ConnectionType)Enum.ToObject(
                                        typeof(TF6420DBSrv.Configuration.BaseObjects.E_ConnectionType),
                                        int.Parse(deviceSettings.InnerText));
                                break;
                            case "Timeout":
                                // Read when present, but the group step below always overwrites
                                // the timeout of the copy each group receives, so this value does
                                // not reach _Config.
                                newADSDev.Timeout = Int32.Parse(deviceSettings.InnerText);
                                break;
                            default:
                                break;
                        }

                    }
                    if (string.IsNullOrEmpty(newADSDev.Name))
                        newADSDev.Name = "ADSDevice" + newADSDev.ID;
                    // Dictionary.Add throws on a repeated DeviceId, which fails the read.
                    adsDeviceNameTmp.Add(newADSDev.ID, newADSDev);
                }
                // Groups are what fill TableList, SymbolsList and, in this layout, AdsDeviceList.
                // Groups without child nodes are skipped.
                foreach (XmlNode group in xmldoc.SelectNodes(".//BaseConfig/AutoLogGroups/AutoLogGroup"))
                {
                    if (group.HasChildNodes)
                    {
                        TF6420DBSrv.Configuration.BaseObjects.AutoLogGroup newGroup =
                            new TF6420DBSrv.Configuration.BaseObjects.AutoLogGroup();
                        // A Name attribute is required; without it the read fails.
                        newGroup.Name = group.Attributes["Name"].Value;
                        foreach (XmlNode curSetting in group.ChildNodes)
                        {
                            string curName = curSetting.Name;
                            switch (curName)
                            {
                                case "AutoLogGrpID":
                                    // This element must come before Device, because the group's
                                    // device entry is keyed by the group ID held at that moment.
                                    // The writer emits AutoLogGrpID first.
                                    newGroup.ID = uint.Parse(curSetting.InnerText);
                                    break;
                                case "StartUp":
                                    // Compared in upper case. The writer stores the enum name in
                                    // upper case, for example 'AUTOSTART', and unknown text
                                    // becomes Invalid.
                                    switch (curSetting.InnerText.ToUpper())
                                    {
                                        case "MANUAL":
                                            newGroup.StartMode = E_StartMode.Manual;
                                            break;
                                        case "AUTOSTART":
                                            newGroup.StartMode = E_StartMode.AutoStart;
                                            break;
                                        default:
                                            newGroup.StartMode = E_StartMode.Invalid;
                                            break;
                                    }
                                    break;
                                case "Direction":
                                    // Accepts both the older ADS_to_DB and DB_to_ADS spellings and
                                    // the enum names the writer emits, case-sensitively. Unknown
                                    // text leaves WriteDirection unchanged.
                                    switch (curSetting.InnerText)
                                    {
                                        case ("ADS_to_DB"):
                                        case ("DeviceAsSource"):
                                            newGroup.WriteDirection = TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection.DeviceAsSource;
                                            break;
                                        case ("DB_to_ADS"):
                                        case ("DeviceAsTarget"):
                                            newGroup.WriteDirection = TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection.DeviceAsTarget;
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "WriteSettings":
                                    foreach (XmlNode settings in curSetting.ChildNodes)
                                    {
                                        switch (settings.Name)
                                        {
                                            case "WriteMode":
                                                // Enum names are matched case-sensitively, as the
                                                // writer emits them. An unknown mode leaves
                                                // WriteMode unchanged.
                                                switch (settings.InnerText)
                                                {
                                                    case "APPEND":
                                                        newGroup.WriteMode = E_WriteMode.APPEND;
                                                        break;
                                                    case "UPDATE":
                                                        newGroup.WriteMode = E_WriteMode.UPDATE;
                                                        break;
                                                    case "RINGBUFFER_TIME":
                                                        newGroup.WriteMode = E_WriteMode.RINGBUFFER_TIME;
                                                        break;
                                                    case "RINGBUFFER_COUNT":
                                                        newGroup.WriteMode = E_WriteMode.RINGBUFFER_COUNT;
                                                        break;
                                                }
                                                break;
                                            case "RingBuffPara":
                                                // Read whatever the write mode is. The writer only
                                                // emits it for the two ring-buffer modes.
                                                newGroup.RingBuffParameter = uint.Parse(settings.InnerText);
                                                break;
                                        }
                                    }
                                    break;
                                case "SamplingSettings":
                                    foreach (XmlNode settings in curSetting.ChildNodes)
                                    {
                                        switch (settings.Name)
                                        {
                                            case "SamplingRate":
                                                newGroup.CycleTime = uint.Parse(settings.InnerText);
                                                break;
                                            case "SamplingMode":
                                                // '3' and '4' are numeric forms that Enum.Parse
                                                // converts. 'CYCLIC' and 'ONCHANGE' match the enum
                                                // names the writer stores, compared in upper case.
                                                // Other text leaves LogMode unchanged.
                                                switch (settings.InnerText.ToUpper())
                                                {
                                                    case ("3"):
                                                    case ("4"):
                                                        newGroup.LogMode = (E_LogMode)Enum.Parse(typeof(E_LogMode), settings.InnerText, true);
                                                        break;
                                                    case ("CYCLIC"):
                                                        newGroup.LogMode = E_LogMode.cyclic;
                                                        break;
                                                    case ("ONCHANGE"):
                                                        newGroup.LogMode = E_LogMode.onChange;
                                                        break;
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                case "Device":
                                    // Only DeviceId children are acted on. The element right after
                                    // each one is read as its timeout.
                                    foreach (XmlNode device in curSetting.ChildNodes)
                                    {
                                        if (device.Name == "DeviceId")
                                        {
                                            // The file's device ID is used only to find the parsed
                                            // device; afterwards the group's reference becomes the
                                            // group's own ID, which also keys the copy in
                                            // AdsDeviceList. For example, group 5 pointing at
                                            // device 2 yields AdsDeviceList[5] built from device
                                            // 2, with ADSDevID 5.
                                            newGroup.ADSDevID = uint.Parse(device.InnerText);
                                            ADSDevice adsDev = new ADSDevice();
                                            // An unknown device ID is not an error: the group then
                                            // keeps a device built only by the ADSDevice
                                            // constructor.
                                            if (adsDeviceNameTmp.ContainsKey(newGroup.ADSDevID))
                                                adsDeviceNameTmp[newGroup.ADSDevID].Copy(adsDev);
                                            adsDev.ID = newGroup.ID;
                                            newGroup.ADSDevID = adsDev.ID;
                                            // The Timeout element is expected right after
                                            // DeviceId, as the writer emits it, and its name is
                                            // compared in lower case. Any other sibling gives the
                                            // fixed value 2000, and a DeviceId with no following
                                            // sibling fails the read.
                                            if (device.NextSibling.Name.ToLower() == "timeout")
                                                adsDev.Timeout = int.Parse(device.NextSibling.InnerText);
                                            else
                                                adsDev.Timeout = 2000;
                                            // Stored under the group ID, not under the device ID
                                            // from the file.
                                            this._Config.AdsDeviceList.Add(adsDev.ID, adsDev);
                                        }
                                    }
                                    break;
                                case "Database":
                                    foreach (XmlNode db in curSetting.ChildNodes)
                                    {
                                        switch (db.Name)
                                        {
                                            case "DBId":
                                                // Stored as given, without checking that
                                                // DatabaseList contains this ID.
                                                newGroup.DBID = uint.Parse(db.InnerText);
                                                break;
                                            // DBTable and FailOverDBTable are parsed the same way
                                            // into separate Table objects. The ID child decides
                                            // which group reference is filled: DBTableID here,
                                            // FailOverDBTableID in the other case.
                                            case "DBTable":
                                                {
                                                    Table table = new Table();
                                                    // A Name attribute is required, and the read fails
                                                    // without one.
                                                    table.TableName = db.Attributes["Name"].Value;
                                                    if (db.HasChildNodes)
                                                    {
                                                        foreach (XmlNode tableSettings in db.ChildNodes)
                                                        {
                                                            switch (tableSettings.Name)
                                                            {
                                                                case "ID":
                                                                    // The table ID is both the key in TableList and the
                                                                    // group's reference. A table without an ID child is
                                                                    // added under whatever ID a new Table holds.
                                                                    table.ID = UInt32.Parse(tableSettings.InnerText);
                                                                    newGroup.DBTableID = table.ID;
                                                                    break;
                                                                case "TableMode":
                                                                    // Compared in upper case. Text other than STANDARD
                                                                    // or CUSTOM leaves the table's mode unchanged.
                                                                    switch (tableSettings.InnerText.ToUpper())
                                                                    {
                                                                        case ("STANDARD"):
                                                                            table.TableMode = E_TableMode.STANDARD;
                                                                            break;
                                                                        case ("CUSTOM"):
                                                                            table.TableMode = E_TableMode.CUSTOM;
                                                                            break;
                                                                    }
                                                                    break;
                                                                case "Columns":
                                                                    foreach (XmlNode column in tableSettings.ChildNodes)
                                                                    {
                                                                        Column col = new Column();
                                                                        // Each Column needs a Type attribute holding an
                                                                        // integer, a Mode attribute holding an enum name in
                                                                        // any casing, and a SymbolID attribute. The element
                                                                        // text is the column name. The writer only emits
                                                                        // columns for CUSTOM tables, but any columns present
                                                                        // here are read.
                                                                        col.Type = (E_ColumnType)Enum.ToObject(typeof(E_ColumnType),
                                                                            int.Parse(column.Attributes["Type"].Value));
                                                                        col.Mode = (E_ColumnMode)Enum.Parse(typeof(E_ColumnMode),
                                                                            column.Attributes["Mode"].Value, true);
                                                                        col.MappedSymbolID = uint.Parse(column.Attributes["SymbolID"].Value);
                                                                        col.Name = column.InnerText;
                                                                        table.Columns.Add(col);
                                                                    }
                                                                    break;
                                                                case "AdditionalParameter":
                                                                    foreach (XmlNode parameter in tableSettings.ChildNodes)
                                                                    {
                                                                        table.AdditionalSettings.Add(
                                                                            new AdditionalParameter(parameter.Attributes["Name"].Value,
                                                                                parameter.Attributes["Value"].Value));
                                                                    }
                                                                    break;
                                                                case "FailoverTableName":
                                                                    table.FailOverTableName = tableSettings.InnerText;
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                    // Added to the shared TableList under its ID.
                                                    this._Config.TableList.Add(table.ID, table);
                                                }
                                                break;
                                            case "FailOverDBTable":
                                                {
                                                    // Failover tables go into the same TableList; only
                                                    // the group reference set from the ID differs.
                                                    Table table = new Table();
                                                    table.TableName = db.Attributes["Name"].Value;
                                                    if (db.HasChildNodes)
                                                    {
                                                        foreach (XmlNode tableSettings in db.ChildNodes)
                                                        {
                                                            switch (tableSettings.Name)
                                                            {
                                                                case "ID":
                                                                    table.ID = UInt32.Parse(tableSettings.InnerText);
                                                                    newGroup.FailOverDBTableID = table.ID;
                                                                    break;
                                                                case "TableMode":
                                                                    switch (tableSettings.InnerText.ToUpper())
                                                                    {
                                                                        case ("STANDARD"):
                                                                            table.TableMode = E_TableMode.STANDARD;
                                                                            break;
                                                                        case ("CUSTOM"):
                                                                            table.TableMode = E_TableMode.CUSTOM;
                                                                            break;
                                                                    }
                                                                    break;
                                                                case "Columns":
                                                                    foreach (XmlNode column in tableSettings.ChildNodes)
                                                                    {
                                                                        Column col = new Column();
                                                                        col.Type = (E_ColumnType)Enum.ToObject(typeof(E_ColumnType),
                                                                            int.Parse(column.Attributes["Type"].Value));
                                                                        col.Mode = (E_ColumnMode)Enum.Parse(typeof(E_ColumnMode),
                                                                            column.Attributes["Mode"].Value, true);
                                                                        col.MappedSymbolID = uint.Parse(column.Attributes["SymbolID"].Value);
                                                                        col.Name = column.InnerText;
                                                                        table.Columns.Add(col);
                                                                    }
                                                                    break;
                                                                case "AdditionalParameter":
                                                                    foreach (XmlNode parameter in tableSettings.ChildNodes)
                                                                    {
                                                                        table.AdditionalSettings.Add(
                                                                            new AdditionalParameter(parameter.Attributes["Name"].Value,
                                                                                parameter.Attributes["Value"].Value));
                                                                    }
                                                                    break;
                                                                case "FailoverTableName":
                                                                    table.FailOverTableName = tableSettings.InnerText;
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                    this._Config.TableList.Add(table.ID, table);
                                                }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    break;
                                case "Symbols":
                                    {
                                        // Only AdsSymbol children with exactly six attributes are
                                        // kept. Those are the six the writer emits: ID, Type,
                                        // IGroup, IOffset, BitSize and AllocationName. An element
                                        // with an extra or a missing attribute is skipped
                                        // silently, and the element text becomes the symbol name.
                                        XmlNodeList slist = curSetting.ChildNodes;
                                        TF6420DBSrv.Configuration.BaseObjects.SymbolList sdlist = new
                                            TF6420DBSrv.Configuration.BaseObjects.SymbolList();
                                        foreach (XmlNode s in slist)
                                        {
                                            if (s.Name == "AdsSymbol")
                                            {
                                                TF6420DBSrv.Configuration.BaseObjects.Symbol newSymbol =
                                                    new TF6420DBSrv.Configuration.BaseObjects.Symbol();
                                                if (s.Attributes.Count == 6)
                                                {
                                                    newSymbol.ID = uint.Parse(s.Attributes["ID"].Value);
                                                    newSymbol.DataType = s.Attributes["Type"].Value;
                                                    newSymbol.IndexGroup = uint.Parse(s.Attributes["IGroup"].Value);
                                                    newSymbol.IndexOffset = uint.Parse(s.Attributes["IOffset"].Value);
                                                    newSymbol.BitSize = uint.Parse(s.Attributes["BitSize"].Value);
                                                    newSymbol.AllocationName = s.Attributes["AllocationName"].Value;
                                                    newSymbol.Name = s.InnerText;
                                                    sdlist.Add(newSymbol);
                                                }
                                            }
                                        }
                                        // List IDs are handed out by count, ignoring anything in
                                        // the file. The first three groups that have Symbols get
                                        // lists 1, 2 and 3.
                                        sdlist.ID = (uint)(_Config.SymbolsList.Count + 1);
                                        newGroup.SymbolListID = sdlist.ID;
                                        this._Config.SymbolsList.Add(sdlist.ID, sdlist);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        //standard name if not predefined
                        newGroup.Temporary = false;
                        // The default name is 'AutoLogGrp' plus the ID, with no space, for example
                        // 'AutoLogGrp4'. It is used when the Name attribute is empty.
                        if (string.IsNullOrEmpty(newGroup.Name))
                            newGroup.Name = "AutoLogGrp" + newGroup.ID;
                        // Stored under the ID read from AutoLogGrpID.
                        this._Config.AutoLogGroupList.Add(
                            newGroup.ID, newGroup);
                    }
                }
            }
            catch
            {
                // Any exception ends the parse here. Entries already added to _Config remain.
                return false;
            }
            finally
            {
                xmldoc = null;
            }
            return true;
        }

        /// <summary>
        /// Parses the flat layout: global log settings, impersonation and a single start mode for
        /// all groups, then the encrypted password block, databases, ADS devices and symbol groups.
        /// Server limits that this layout does not store come from registry-backed properties and
        /// fixed timeouts. Groups reference devices directly by their IDs, and each group gets a
        /// new STANDARD table named after its database's DBTable. Any exception returns false and
        /// leaves what was added in _Config.
        /// </summary>
        private bool ReadConfigXML_V1_0(XmlDocument xmldoc)
        {
            try
            {
                _Config.DBSrvSettings = new TF6420DBSrv.Configuration.BaseObjects.ServerSettings(false);
                //logging
                XmlNode nodeLog = xmldoc.SelectSingleNode("//Log");
                // LogMode becomes 0 when the Log element is missing or not numeric. The writer
                // omits Log exactly when LogMode is not above 0, so the value round-trips.
                int i = 0;
                if (nodeLog != null)
                {
                    Int32.TryParse(nodeLog.InnerText, out i);
                }
                _Config.DBSrvSettings.LogMode = i;
                XmlNode nodePath = xmldoc.SelectSingleNode("//LogPath");
                if (nodePath != null)
                {
                    _Config.DBSrvSettings.LogPath = nodePath.InnerText;
                    // MaxFileLength is optional; when it is present, it must be numeric or the
                    // read fails.
                    XmlAttribute nodeLogMaxSize = nodePath.Attributes["MaxFileLength"];
                    if (nodeLogMaxSize != null)
                        _Config.DBSrvSettings.LogMaxLength = Int32.Parse(nodeLogMaxSize.Value);
                }

                // This layout does not store these limits. Reading the three registry-backed
                // properties can write default values into the registry, and the two timeouts are
                // fixed numbers.
                _Config.DBSrvSettings.DBNULLAllowed = DBNullAllowed;
                _Config.DBSrvSettings.MaxByteArrayLength = MaxByteArrayLength;
                _Config.DBSrvSettings.MaxStringLength = MaxStringLength;
                _Config.DBSrvSettings.DBCommandTimeout = DBCommandTimeout;
                _Config.DBSrvSettings.DBConnectionTimeout = DBConnectionTimeout;

                XmlNode nodeImpersonate = xmldoc.SelectSingleNode("//Impersonate");
                if (nodeImpersonate != null)
                {
                    // Only the text '1' counts as true. The writer emits the element only when
                    // impersonation is on.
                    _Config.DBSrvSettings.Impersonate = (nodeImpersonate.InnerText == "1") ? true : false;
                }
                else
                {
                    _Config.DBSrvSettings.Impersonate = false;
                }

                XmlNode nodeStartUp = xmldoc.SelectSingleNode("//StartUp");
                // One start mode for the whole file, applied to every group at the end. Without a
                // StartUp element it stays Invalid.
                Configuration.BaseObjects.E_StartMode defStartMode = BaseObjects.E_StartMode.Invalid;
                if (nodeStartUp != null)
                {
                    switch (nodeStartUp.InnerText.ToUpper())
                    {
                        case "MANUAL":
                            defStartMode = BaseObjects.E_StartMode.Manual;
                            break;
                        case "AUTOSTART":
                            defStartMode = BaseObjects.E_StartMode.AutoStart;
                            break;
                        default:
                            defStartMode = BaseObjects.E_StartMode.Invalid;
                            break;
                    }
                }

                //passwords can have been encrypted - decrypt to get
                XmlNode PwdInfos = xmldoc.SelectSingleNode("//PwdInfos");
                string PwdInfo;
                if (PwdInfos != null)
                {
                    // The decrypted markup replaces the element's text inside the loaded document
                    // itself, so PwdInfos then holds ConfigPwd and DBPwds elements for the
                    // database loop to query.
                    PwdInfo = EncryptionClass.DecryptString(PwdInfos.InnerText);
                    PwdInfos.InnerXml = PwdInfo;
                    // A decrypted block without ConfigPwd makes this throw and fails the read. The
                    // 1.0 writer emits the block only together with a ConfigPwd element.
                    if (PwdInfos.SelectSingleNode("//ConfigPwd").InnerText != "")
                        _ConfigPwd = PwdInfos.SelectSingleNode("//ConfigPwd").InnerText;
                }

                // The path is evaluated from the document, so Databases elements at any depth
                // match. Database elements without children are skipped.
                foreach (XmlNode myDB in xmldoc.SelectNodes(".//Databases/Database"))
                {
                    if (myDB.HasChildNodes)
                    {
                        BaseObjects.Database newDBConfig = new BaseObjects.Database();
                        // A Type attribute is required. Its value is one of the type names the 1.0
                        // writer emits, and an unknown name leaves DBType at its default. ASCII
                        // also sets the old format with ';' as separator, which later
                        // DBOldAsciiFormat or DBAsciiSeparator children can still override.
                        String strType = myDB.Attributes["Type"].InnerText;
                        switch (strType)
                        {
                            case "Mobile-Server":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.MS_Compact_Server;
                                break;
                            case "Access":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.MS_Access;
                                break;
                            case "Excel":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.MS_Excel;
                                break;
                            case "Sequal-Server":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.MS_Server;
                                break;
                            case "ASCII":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.ASCII;
                                newDBConfig.OLDASCIIFormat = true;
                                newDBConfig.ASCIISeparator = ";";
                                break;
                            case "AzureSQL":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.AzureSQL;
                                break;
                            case "ODBC_MySQL":
                                newDBConfig.DBType = E_DatabaseType.ODBC_MySQL;
                                break;
                            case "ODBC_PostgreSQL":
                                newDBConfig.DBType = E_DatabaseType.ODBC_PostgreSQL;
                                break;
                            case "ODBC_Oracle":
                                newDBConfig.DBType = E_DatabaseType.ODBC_Oracle;
                                break;
                            case "ODBC_DB2":
                                newDBConfig.DBType = E_DatabaseType.ODBC_DB2;
                                break;
                            case "ODBC_InterBase":
                                newDBConfig.DBType = E_DatabaseType.ODBC_InterBase;
                                break;
                            case "ODBC_Firebird":
                                newDBConfig.DBType = E_DatabaseType.ODBC_Firebird;
                                break;
                            case "ODBC_AS400ISeries":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.AS400ISeries;
                                break;
                            case "SQLite":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.SQLite;
                                break;
                            case "XML":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.XML;
                                break;
                            case "OCI_Oracle":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.OCI_Oracle;
                                break;
                            case "Odp_Oracle":
                                newDBConfig.DBType = E_DatabaseType.ODP_Oracle;
                                break;
				            case "NET_MySQL":
                                newDBConfig.DBType = BaseObjects.E_DatabaseType.NET_MySQL;
                                break;
                            case "OleDBConn":
                                newDBConfig.DBType = E_DatabaseType.Database_OleDB;
                                break;
                            case "OdbcConn":
                                newDBConfig.DBType = E_DatabaseType.Database_Odbc;
                                break;
                        }
                        // A ValueType attribute is required. 'Double' maps to Alphanumeric and
                        // 'Bytes' to ByteStream, in any casing, and any other text maps to NONE.
                        switch (myDB.Attributes["ValueType"].InnerText.ToUpper())
                        {
                            case "DOUBLE":
                                newDBConfig.DBValueType = TF6420DBSrv.Configuration.BaseObjects.E_ValueType.Alphanumeric;
                                break;
                            case "BYTES":
                                newDBConfig.DBValueType = TF6420DBSrv.Configuration.BaseObjects.E_ValueType.ByteStream;
                                break;
                            default:
                                newDBConfig.DBValueType = TF6420DBSrv.Configuration.BaseObjects.E_ValueType.NONE;
                                break;
                        }
                        foreach (XmlNode curSetting in myDB.ChildNodes)
                        {
                            string curName = curSetting.Name;
                            switch (curName)
                            {
                                // The Name attribute is only read here, so a database without a
                                // DBId child never takes its Name and gets the default name
                                // instead.
                                case "DBId":
                                    newDBConfig.ID = UInt32.Parse(curSetting.InnerText);
                                    if (myDB.Attributes.GetNamedItem("Name") != null)
                                        newDBConfig.Name = myDB.Attributes["Name"].Value;
                                    break;
                                case "DBUrl":
                                    //for Mobile SQL and ASCII DBs the Url contains the full path of the DB and its name
                                    //other DB have a server name and a database name
                                    if (newDBConfig.DBType == BaseObjects.E_DatabaseType.ASCII
                                        || newDBConfig.DBType == BaseObjects.E_DatabaseType.XML
                                        || newDBConfig.DBType == BaseObjects.E_DatabaseType.MS_Compact_Server
                                        || newDBConfig.DBType == BaseObjects.E_DatabaseType.MS_Access
                                        || newDBConfig.DBType == BaseObjects.E_DatabaseType.MS_Excel
                                        || newDBConfig.DBType == BaseObjects.E_DatabaseType.SQLite)
                                    {
                                        // File-based types keep their file path in ServerName. The
                                        // XML type also gets a schema path with the extension
                                        // swapped, so 'log.xml' gives 'log.xsd'.
                                        newDBConfig.ServerName = curSetting.InnerText;
                                        if (newDBConfig.DBType == BaseObjects.E_DatabaseType.XML)
                                            newDBConfig.Scheme = Path.ChangeExtension(newDBConfig.ServerName, ".xsd");
                                    }
                                    else
                                    {
                                        // Other types take the URL as the database name. This
                                        // split relies on DBType having been set from the Type
                                        // attribute before the child loop.
                                        newDBConfig.DatabaseName = curSetting.InnerText;
                                    }
                                    break;
                                case "DBServer":
                                    // For the XML type, DBServer carries the database name. This
                                    // mirrors the 1.0 writer, which stores DatabaseName in
                                    // DBServer and ServerName in DBUrl for file-based types.
                                    if (newDBConfig.DBType == BaseObjects.E_DatabaseType.XML)
                                        newDBConfig.DatabaseName = curSetting.InnerText;
                                    else
                                        newDBConfig.ServerName = curSetting.InnerText;
                                    break;
                                case "DBProvider":
                                    newDBConfig.Provider = curSetting.InnerText;
                                    break;
                                case "DBDatabase":
                                    newDBConfig.DatabaseName = curSetting.InnerText;
                                    break;
                                case "DBSystemDB":
                                    newDBConfig.SystemDB = curSetting.InnerText;
                                    break;
                                case "DBUserId":
                                    newDBConfig.UserID = curSetting.InnerText;
                                    // A non-empty user ID switches Authentication on, and an empty
                                    // one switches it off. A password entry found after the loop
                                    // switches it on regardless.
                                    newDBConfig.Authentication = !String.IsNullOrEmpty(newDBConfig.UserID);
                                    break;
                                case "DBTable":
                                    // The 1.0 layout keeps the table name on the database; the
                                    // group step further down turns it into a Table object.
                                    newDBConfig.TableName = curSetting.InnerText;
                                    break;
                                case "DBDriver":
                                    newDBConfig.Driver = curSetting.InnerText;
                                    break;
                                case "DBPort":
                                    if (!String.IsNullOrEmpty(curSetting.InnerText))
                                        newDBConfig.Port = UInt32.Parse(curSetting.InnerText);
                                    break;
                                case "DBProtocol":
                                    newDBConfig.Protocol = curSetting.InnerText;
                                    break;
                                case "DBScheme":
                                    newDBConfig.Scheme = curSetting.InnerText;
                                    break;
                                case "DBClientDll":
                                    newDBConfig.FireBird_ClientDLLPath = curSetting.InnerText;
                                    break;
                                case "DBSequence":
                                    newDBConfig.Sequence = curSetting.InnerText;
                                    break;
                                case "DBOldAsciiFormat":
                                    newDBConfig.OLDASCIIFormat = bool.Parse(curSetting.InnerText);
                                    break;
                                case "DBAsciiSeparator":
                                    newDBConfig.ASCIISeparator = curSetting.InnerText;
                                    break;
                                case "DBOdbcPredefinedType":
                                    newDBConfig.OdbcSubType = (E_OdbcSubType)Enum.Parse(
                                        typeof(E_OdbcSubType), curSetting.InnerText, true);
                                    break;
                                case "AuthenticationMechanism":
                                    newDBConfig.AuthenticationMechanism = (E_AuthenticationMechanism)Enum.Parse(typeof(E_AuthenticationMechanism), curSetting.InnerText);
                                    break;
                                case "SslCa":
                                    newDBConfig.SslCa = curSetting.InnerText;
                                    break;
                                case "SslCertificateFilePath":
                                    newDBConfig.SslCertFilePath = curSetting.InnerText;
                                    break;
                                case "SslCertificatePassword":
                                    newDBConfig.EncryptedSslCertPassword = curSetting.InnerText;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Passwords are matched on the Id attribute, the 1.0 spelling. A match
                        // sets the password and forces Authentication on.
                        if (PwdInfos != null)
                        {
                            XmlNode PwdList = PwdInfos.SelectSingleNode(
                                string.Format("//DBPwd[@Id='{0}']", newDBConfig.ID));
                            if (PwdList != null)
                            {
                                newDBConfig.Password = PwdList.InnerText;
                                newDBConfig.Authentication = true;
                            }
                        }
                        newDBConfig.Temporary = false;
                        if (string.IsNullOrEmpty(newDBConfig.Name))
                            newDBConfig.Name = "Database" + newDBConfig.ID;
                        this._Config.DatabaseList.Add(newDBConfig.ID, newDBConfig);
                    }
                }
                // Devices go straight into AdsDeviceList under their AdsId, and groups refer to
                // them by that ID.
                foreach (XmlNode devs in xmldoc.SelectNodes(".//AdsDevices/AdsDevice"))
                {
                    if (devs.HasChildNodes)
                    {
                        BaseObjects.ADSDevice newADSDev = new TF6420DBSrv.Configuration.BaseObjects.ADSDevice();
                        foreach (XmlNode deviceSettings in devs.ChildNodes)
                        {

                            String strName = deviceSettings.Name;
                            switch (strName)
                            {
                                case "AdsId":
                                    newADSDev.ID = UInt32.Parse(deviceSettings.InnerText);
                                    // The name is the Name attribute when present, otherwise
                                    // 'ADSDevice ' plus the ID, with a space, for example
                                    // 'ADSDevice 2'.
                                    if (devs.Attributes.GetNamedItem("Name") != null)
                                        newADSDev.Name = devs.Attributes["Name"].Value;
                                    else
                                        newADSDev.Name = "ADSDevice " + newADSDev.ID;
                                    break;
                                case "NetID":
                                    if (deviceSettings.InnerText != "")
                                        newADSDev.DeviceNetID = new AmsNetId(
                                            deviceSettings.InnerText);
                                    else
                                        newADSDev.DeviceNetID = new AmsNetId("127.0.0.1.1.1");
                                    break;
                                case "Port":
                                    newADSDev.DevicePort = UInt32.Parse(deviceSettings.InnerText);
                                    break;
                                case "Timeout":
                                    newADSDev.Timeout = Int32.Parse(deviceSettings.InnerText);
                                    break;
                                case "ADSReadWriteSetting":
                                    newADSDev.ConnectionType =
                                        (BaseObjects.E_ConnectionType)Enum.ToObject(typeof(BaseObjects.E_ConnectionType),
                                        int.Parse(deviceSettings.InnerText));
                                    break;
                                default:
                                    break;
                            }
                        }
                        newADSDev.Temporary = false;
                        // Reached only when the name is still empty, for example with an empty
                        // Name attribute or no AdsId child. This fallback uses the prefix
                        // 'AutoLogGrp'.
                        if (string.IsNullOrEmpty(newADSDev.Name))
                            newADSDev.Name = "AutoLogGrp" + newADSDev.ID;
                        this._Config.AdsDeviceList.Add(newADSDev.ID, newADSDev);
                    }
                }
                // Symbol groups become auto-log groups. Child order matters: Direction must come
                // before the RingBuff elements, which check the write mode it sets, and devices
                // and databases must already be parsed for AdsId and DBId to resolve.
                foreach (XmlNode group in xmldoc.SelectNodes(".//SymbolGroups/SymbolGroup"))
                {
                    if (group.HasChildNodes)
                    {
                        BaseObjects.AutoLogGroup newGroup = new TF6420DBSrv.Configuration.BaseObjects.AutoLogGroup();
                        foreach (XmlNode logGroupSettings in group.ChildNodes)
                        {

                            string curName = logGroupSettings.Name;
                            switch (curName)
                            {
                                case "Direction":
                                    // The text encodes direction and write mode together.
                                    // ADS_to_DB and ADS_to_DB_APPEND give source with APPEND,
                                    // ADS_to_DB_UPDATE gives source with UPDATE, and DB_to_ADS
                                    // gives target with APPEND. Unknown text changes neither.
                                    switch (logGroupSettings.InnerText)
                                    {
                                        case ("ADS_to_DB"):
                                        case ("ADS_to_DB_APPEND"):
                                            newGroup.WriteDirection = TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection.DeviceAsSource;
                                            newGroup.WriteMode = TF6420DBSrv.Configuration.BaseObjects.E_WriteMode.APPEND;
                                            break;
                                        case ("ADS_to_DB_UPDATE"):
                                            newGroup.WriteDirection = TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection.DeviceAsSource;
                                            newGroup.WriteMode = TF6420DBSrv.Configuration.BaseObjects.E_WriteMode.UPDATE;
                                            break;
                                        case ("DB_to_ADS"):
                                            newGroup.WriteDirection = TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection.DeviceAsTarget;
                                            newGroup.WriteMode = E_WriteMode.APPEND;
                                            break;
                                        case ("ADS_to_DB_RINGBUFFER"):
                                            {
                                                newGroup.WriteDirection = TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection.DeviceAsSource;
                                                // The ring-buffer kind comes from the first
                                                // attribute of Direction, which is where the writer
                                                // puts RingBuffMode. 'Time' selects the time variant
                                                // and any other value the count variant; a Direction
                                                // without attributes fails the read.
                                                if (logGroupSettings.Attributes[0].InnerText == "Time")
                                                    newGroup.WriteMode = E_WriteMode.RINGBUFFER_TIME;
                                                else
                                                    newGroup.WriteMode = E_WriteMode.RINGBUFFER_COUNT;
                                                break;
                                            }
                                        default:
                                            break;
                                    }
                                    break;
                                case "SymGrpID":
                                    // The Name attribute is read when the ID is reached. Without
                                    // it, the name is 'SymbolGroup ' plus the ID, with a space.
                                    newGroup.ID = uint.Parse(logGroupSettings.InnerText);
                                    if (group.Attributes.GetNamedItem("Name") != null)
                                        newGroup.Name = group.Attributes["Name"].Value;
                                    else
                                        newGroup.Name = "SymbolGroup " + newGroup.ID;
                                    break;
                                case "RingBuffTime":
                                    // Applied only if Direction, earlier in the group, already
                                    // chose the matching ring-buffer mode; otherwise the value is
                                    // dropped.
                                    if (newGroup.WriteMode == E_WriteMode.RINGBUFFER_TIME)
                                        newGroup.RingBuffParameter = uint.Parse(logGroupSettings.InnerText);
                                    break;
                                case "RingBuffCount":
                                    if (newGroup.WriteMode == E_WriteMode.RINGBUFFER_COUNT)
                                        newGroup.RingBuffParameter = uint.Parse(logGroupSettings.InnerText);
                                    break;
                                case "CycleTime":
                                    newGroup.CycleTime = uint.Parse(logGroupSettings.InnerText);
                                    break;
                                case "AdsId":
                                    // The device reference is kept only if that device was already
                                    // parsed; otherwise ADSDevID keeps its default. Non-numeric
                                    // text fails the read.
                                    if (_Config.AdsDeviceList.ContainsKey(uint.Parse(logGroupSettings.InnerText)))
                                        newGroup.ADSDevID = uint.Parse(logGroupSettings.InnerText);
                                    break;
                                case "DBId":
                                    // Each group that references a known database gets its own new
                                    // STANDARD table, named after the database's DBTable and
                                    // stored under the smallest unused table ID. With tables 1 and
                                    // 2 present, the next group's table gets ID 3. An unknown
                                    // database ID leaves DBTableID unset.
                                    newGroup.DBID = uint.Parse(logGroupSettings.InnerText);
                                    if (_Config.DatabaseList.ContainsKey(newGroup.DBID))
                                    {
                                        Table table = new Table();
                                        table.TableName = _Config.DatabaseList[newGroup.DBID].TableName;
                                        table.TableMode = E_TableMode.STANDARD;
                                        //find free id for new table
                                        uint tableId = 1;
                                        while (_Config.TableList.ContainsKey(tableId))
                                            tableId++;
                                        //assign id and add to list
                                        table.ID = tableId;
                                        _Config.TableList.Add(tableId, table);
                                        newGroup.DBTableID = tableId;
                                    }
                                    break;
                                case "Symbols":
                                    {
                                        XmlNodeList slist = logGroupSettings.ChildNodes;
                                        TF6420DBSrv.Configuration.BaseObjects.SymbolList sdlist = new
                                            TF6420DBSrv.Configuration.BaseObjects.SymbolList();
                                        // Symbol elements without children are skipped, and their
                                        // unrecognised children are ignored by the continue in the
                                        // inner switch.
                                        foreach (XmlNode s in slist)
                                        {
                                            TF6420DBSrv.Configuration.BaseObjects.Symbol newSymbol =
                                                new TF6420DBSrv.Configuration.BaseObjects.Symbol();
                                            if (s.HasChildNodes)
                                            {
                                                foreach (XmlNode curSymSetting in s.ChildNodes)
                                                {
                                                    switch (curSymSetting.Name)
                                                    {
                                                        case "DBName":
                                                            newSymbol.AllocationName = curSymSetting.InnerText;
                                                            break;
                                                        case "Name":
                                                            newSymbol.Name = curSymSetting.InnerText;
                                                            break;
                                                        case "Type":
                                                            newSymbol.DataType = curSymSetting.InnerText;
                                                            break;
                                                        case "IGroup":
                                                            newSymbol.IndexGroup = uint.Parse(curSymSetting.InnerText);
                                                            break;
                                                        case "IOffset":
                                                            newSymbol.IndexOffset = uint.Parse(curSymSetting.InnerText);
                                                            break;
                                                        case "BitSize":
                                                            newSymbol.BitSize = uint.Parse(curSymSetting.InnerText);
                                                            break;
                                                        case "DBLogMode":
                                                            {
                                                                // This layout stores the log mode on each symbol,
                                                                // but the mode belongs to the group, so the last
                                                                // symbol with a DBLogMode decides it. The number is
                                                                // converted with Enum.ToObject, as for the 3 and 4
                                                                // the writer emits.
                                                                newGroup.LogMode = (E_LogMode)Enum.ToObject(typeof(E_LogMode), uint.Parse(curSymSetting.InnerText));
                                                                break;
                                                            }
                                                        default:
                                                            continue;
                                                    }
                                                }
                                                // The file carries no symbol IDs, so each symbol
                                                // gets its 1-based position in the group's list.
                                                newSymbol.ID = (uint)(sdlist.Count + 1);
                                                sdlist.Add(newSymbol);
                                            }
                                        }
                                        // List IDs follow the count of lists already present, as
                                        // in the 2.x reader.
                                        sdlist.ID = (uint)(_Config.SymbolsList.Count + 1);
                                        newGroup.SymbolListID = sdlist.ID;
                                        this._Config.SymbolsList.Add(sdlist.ID, sdlist);
                                    }
                                    break;
                                default:
                                    continue;
                            }
                        }
                        // Every group gets the file-wide start mode read from StartUp.
                        newGroup.StartMode = defStartMode;
                        newGroup.Temporary = false;
                        if (string.IsNullOrEmpty(newGroup.Name))
                            newGroup.Name = "SymbolGroup" + newGroup.ID;
                        this._Config.AutoLogGroupList.Add(
                            newGroup.ID, newGroup);
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                xmldoc = null;
            }
            return true;
        }

        /// <summary>
        /// Reads the byte-array limit from the server's registry configuration key. A missing value
        /// comes back as -1; a missing key comes back as null, and casting null to int throws. In
        /// both cases 256 is returned and stored as a DWORD, and a failure of that registry write
        /// is ignored. A value of another type also throws and is reset the same way.
        /// </summary>
        private int MaxByteArrayLength
        {
            get
            {
                int maxByteArrayLength = 256;
                try
                {
                    maxByteArrayLength = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration", "MaxByteArrayLength", -1);
                    if (maxByteArrayLength == -1)
                    {
                        try
                        {
                            Microsoft.Win32.Registry.SetValue(
                                @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration",
                                "MaxByteArrayLength", (UInt32)256, Microsoft.Win32.RegistryValueKind.DWord);
                        }
                        catch { }
                        maxByteArrayLength = 256;
                    }
                }
                catch
                {
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(
                            @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration",
                            "MaxByteArrayLength", (UInt32)256, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    catch { }
                    maxByteArrayLength = 256;
                }
                return maxByteArrayLength;
            }
        }

        /// <summary>
        /// Same scheme as MaxByteArrayLength, applied to the string limit, with the same default of
        /// 256.
        /// </summary>
        private int MaxStringLength
        {
            get
            {
                int maxStringLength = 256;
                try
                {
                    maxStringLength = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration", "MaxStringLength", -1);
                    if (maxStringLength == -1)
                    {
                        try
                        {
                            Microsoft.Win32.Registry.SetValue(
                                @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration",
                                "MaxStringLength", (UInt32)256, Microsoft.Win32.RegistryValueKind.DWord);
                        }
                        catch { }
                        maxStringLength = 256;
                    }
                }
                catch
                {
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(
                            @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration",
                            "MaxStringLength", (UInt32)256, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    catch { }
                    maxStringLength = 256;
                }
                return maxStringLength;
            }
        }

        /// <summary>
        /// The default argument is a string, so a missing value makes the int cast throw, and the
        /// catch then stores 0 and returns false. A stored 1 gives true; any other integer gives
        /// false without touching the registry.
        /// </summary>
        private bool DBNullAllowed
        {
            get
            {
                bool allowDBNullValue = false;
                try
                {
                    allowDBNullValue = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration", "DBNullAllowed", "Error") == 1;
                }
                catch
                {
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(
                            @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\TF6420 Database Server\Configuration",
                            "DBNullAllowed", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    catch { }
                    allowDBNullValue = false;
                }
                return allowDBNullValue;
            }
        }

        /// <summary>
        /// Fixed values given to 1.0 reads, because that layout stores no timeouts.
        /// DBCommandTimeout below works the same way with its own constant.
        /// </summary>
        private int DBConnectionTimeout
        {
            get { return 15; }
        }

        private int DBCommandTimeout
        {
            get { return 30; }
        }

        /// <summary>
        /// Write all settings and databases to the config file with the current path
        /// </summary>
        /// <returns>true if successful</returns>
        public bool WriteConfigXML()
        {
            // Resolving the path here also stores it in ConfigPath, so later patch calls go to the
            // same file.
            if (string.IsNullOrEmpty(ConfigPath))
                ConfigPath = GetConfigPath();
            // Without a target argument, the Header's TargetSystemNetID becomes the fixed local
            // net ID string in the code.
            return WriteConfigXML(ConfigPath, "127.0.0.1.1.1");
        }

        /// <summary>
        /// Write all settings and databases to the config file with the current path
        /// </summary>
        /// <returns>true if successful</returns>
        public bool WriteConfigXML(string TargetSystemNetID)
        {
            if (string.IsNullOrEmpty(ConfigPath))
                ConfigPath = GetConfigPath();
            return WriteConfigXML(ConfigPath, TargetSystemNetID);
        }

        /// <summary>
        /// Write all settings and databases to the config file
        /// </summary>
        /// <param name="configPath">path to the file</param>
        /// <returns>true if successful</returns>
        public bool WriteConfigXML(string configPath, string TargetSystemNetID)
        {

            // Holds the builders' result: true means an exception occurred while building, so the
            // file is only written while this stays false.
            bool bExceptionFree = false;
            XmlTextWriter xmlFileWriter = null;
            try
            {
                // Stored before building because the 2.x builder reads it back through
                // TargetSystem. It stays changed even if the write fails afterwards.
                this._TargetSystem = TargetSystemNetID;
                XmlDocument thisConfigInfo = new XmlDocument();
                // Only the declaration and the root element are created here. The builders add
                // children and attributes to the root, and the root is attached to the document
                // only after they succeed.
                thisConfigInfo.AppendChild(thisConfigInfo.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                XmlNode rootNode = thisConfigInfo.CreateElement("Configuration");

                // The version string decides the layout. Only when it is unrecognized, for example
                // still empty on an instance that never read a file, does ConfigFileType decide,
                // and the version is then set to '1.0' or '2.1'. With neither, nothing is written
                // and false is returned.
                switch (this._FileVersion)
                {
                    case "1.0":
                        ConfigFileType = ConfigurationFileType.FileType1_0;
                        bExceptionFree = WriteConfigXML_V1_0(rootNode, thisConfigInfo);
                        break;
                    case "2.0":
                    case "2.1":
                        ConfigFileType = ConfigurationFileType.FileType2_0;
                        bExceptionFree = WriteConfigXML_V2_0(rootNode, thisConfigInfo);
                        break;
                    default:
                        if (ConfigFileType == ConfigurationFileType.FileType1_0)
                        {
                            this._FileVersion = "1.0";
                            bExceptionFree = WriteConfigXML_V1_0(rootNode, thisConfigInfo);
                        }
                        else if (ConfigFileType == ConfigurationFileType.FileType2_0)
                        {
                            this._FileVersion = "2.1";
                            bExceptionFree = WriteConfigXML_V2_0(rootNode, thisConfigInfo);
                        }
                        else
                        {
                            this.ConfigFileType = ConfigurationFileType.Unspecified;
                            return false;
                        }
                        break;
                }
                // The whole document is built in memory before the target file is opened, so a
                // builder failure leaves the file on disk untouched.
                if (!bExceptionFree)
                {
                    thisConfigInfo.AppendChild(rootNode);
                    // XmlTextWriter with a null encoding writes UTF-8, which matches the
                    // declaration. The file is created or overwritten at this point and indented
                    // with one tab per level.
                    xmlFileWriter = new XmlTextWriter(configPath, null);
                    xmlFileWriter.Formatting = Formatting.Indented;
                    xmlFileWriter.Indentation = 1;
                    xmlFileWriter.IndentChar = '\t';
                    thisConfigInfo.Save(xmlFileWriter);
                    if (xmlFileWriter != null)
                        xmlFileWriter.Close();
                }
                else
                    return false;
            }
            catch
            {
                // Closing here releases the file handle when Save throws.
                if (xmlFileWriter != null)
                    xmlFileWriter.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the nested layout under rootNode: schema attributes, the Header, GlobalConfig
        /// with the encrypted password block, and BaseConfig with databases, deduplicated devices
        /// and one AutoLogGroup per group. It returns true when an exception occurred and false on
        /// success. As a side effect, it renumbers the ADS device objects held in the shared
        /// config.
        /// </summary>
        private bool WriteConfigXML_V2_0(XmlNode rootNode, XmlDocument xmlDoc)
        {
            //rootnode = confgi
            bool bExceptionFree = false;
            // Declares the xs prefix and names the schema file in noNamespaceSchemaLocation.
            // Neither reader looks at these attributes.
            try
            {
                //Version Info
                rootNode.Attributes.Append(
                    xmlDoc.CreateAttribute(
                        "xmlns", "xs", "http://www.w3.org/2000/xmlns/")).Value =
                        "http://www.w3.org/2001/XMLSchema-instance";
                rootNode.Attributes.Append(
                    xmlDoc.CreateAttribute(
                        "xs", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance")).Value =
                        "CurrentConfigDataStores.xsd";

                //Config Info - Header
                XmlNode cfgInfo = xmlDoc.CreateElement("Header");
                // The configurator text is fixed; CreatedBy is not used when writing.
                cfgInfo.AppendChild(xmlDoc.CreateElement("Configurator")).InnerText = "TF6420 Database Configurator 3.0";
                // The round-trip 'o' format is cut at the first '.', which drops the fractional
                // seconds and the offset. The stored timestamp is therefore local time to whole
                // seconds.
                string tmpTimstamp = System.DateTime.Now.ToString("o");
                tmpTimstamp = tmpTimstamp.Substring(0, tmpTimstamp.IndexOf("."));
                cfgInfo.AppendChild(xmlDoc.CreateElement("Timestamp")).InnerText = tmpTimstamp;
                // WriteConfigXML has already set this to '2.0' or '2.1', which the reader
                // dispatches on.
                cfgInfo.AppendChild(xmlDoc.CreateElement("FileVersion")).InnerText = _FileVersion;
                cfgInfo.AppendChild(xmlDoc.CreateElement("TargetSystemNetID")).InnerText = TargetSystem;
                rootNode.AppendChild(cfgInfo);
                // Each GCfg element names its setting in the Name attribute and carries the value
                // as text, in the forms the reader parses: integers, '1' or '0' for Impersonate,
                // and 'True' or 'False' for the Boolean settings.
                XmlNode globalConfig = xmlDoc.CreateElement("GlobalConfig");
                //general options
                XmlNode generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "LogMode";
                generalOption.InnerText = this.Config.DBSrvSettings.LogMode.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "LogPath";
                generalOption.InnerText = this.Config.DBSrvSettings.LogPath;
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "MaxLogFileSize";
                generalOption.InnerText = this.Config.DBSrvSettings.LogMaxLength.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "Impersonate";
                generalOption.InnerText = (this.Config.DBSrvSettings.Impersonate == true) ? "1" : "0";
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "DBNULLAllowed";
                generalOption.InnerText = this.Config.DBSrvSettings.DBNULLAllowed.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "DBConnectionTimeout";
                generalOption.InnerText = this.Config.DBSrvSettings.DBConnectionTimeout.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "DBCommandTimeout";
                generalOption.InnerText = this.Config.DBSrvSettings.DBCommandTimeout.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "MaxByteArrayLength";
                generalOption.InnerText = this.Config.DBSrvSettings.MaxByteArrayLength.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "MaxStringLength";
                generalOption.InnerText = this.Config.DBSrvSettings.MaxStringLength.ToString();
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "WSTRINGSupportActive";
                generalOption.InnerText = this.Config.DBSrvSettings.WSTRINGSupportActive.ToString();
                //password
                generalOption = globalConfig.AppendChild(xmlDoc.CreateElement("GCfg"));
                generalOption.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = "PwdInfos";
                // The password markup is built in a separate Pwd element that is never attached.
                // Only its inner XML, ConfigPwd followed by DBPwds when there are any, is
                // encrypted into the text of the PwdInfos GCfg.
                XmlNode PwdInfos = xmlDoc.CreateElement("Pwd");
                PwdInfos.AppendChild(xmlDoc.CreateElement("ConfigPwd")).InnerText = this.ConfigPwd;
                XmlNode DBPwds = xmlDoc.CreateElement("DBPwds");
                //write the passwords
                foreach (TF6420DBSrv.Configuration.BaseObjects.IDatabase db in this.Config.DatabaseList.Values)
                {
                    // A non-ODBC database with Authentication stores a single entry for its
                    // Password, keyed by DBId. Every other database, ODBC or not authenticating,
                    // stores one entry per password-type connection parameter, with ParaName
                    // giving the parameter. The reader maps both forms back the same way.
                    if (db.Authentication && db.DBType != E_DatabaseType.Database_Odbc)
                    {
                        XmlNode curDBPwd = xmlDoc.CreateElement("DBPwd");
                        curDBPwd.Attributes.Append(xmlDoc.CreateAttribute("DBId")).Value = db.ID.ToString();
                        curDBPwd.InnerText = db.Password;
                        DBPwds.AppendChild(curDBPwd);
                    }
                    else //for ODBC parameter with masked password
                        foreach (ConnStringParameter cnp in db.ParameterList)
                        {
                            if (cnp.ParameterType == ConnStringParameter.ConnStringParameterType.password)
                            {
                                XmlNode curDBPwd = xmlDoc.CreateElement("DBPwd");
                                curDBPwd.Attributes.Append(xmlDoc.CreateAttribute("DBId")).Value = db.ID.ToString();
                                curDBPwd.Attributes.Append(xmlDoc.CreateAttribute("ParaName")).Value = cnp.ParameterName;
                                curDBPwd.InnerText = cnp.ParameterValue;
                                DBPwds.AppendChild(curDBPwd);
                            }
                        }
                }
                // DBPwds is left out when it is empty, so the decrypted block then holds only
                // ConfigPwd.
                if (DBPwds.ChildNodes.Count > 0)
                    PwdInfos.AppendChild(DBPwds);
                generalOption.InnerText = EncryptionClass.EncryptString(PwdInfos.InnerXml);
                rootNode.AppendChild(globalConfig);

                //base config
                XmlNode baseConfig = xmlDoc.CreateElement("BaseConfig");
                //write Databases
                XmlNode DataStore = xmlDoc.CreateElement("DataStores");
                XmlNode Databases = xmlDoc.CreateElement("Databases");

                foreach (IDatabase curDB in this.Config.DatabaseList.Values)
                {
                    XmlNode nodeDB = xmlDoc.CreateElement("Database");
                    // The Type attribute is the integer enum value, which the 2.x reader turns
                    // back with Enum.ToObject.
                    nodeDB.Attributes.Append(xmlDoc.CreateAttribute("Type")).Value = ((Int32)curDB.DBType).ToString();
                    nodeDB.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = curDB.Name;
                    nodeDB.AppendChild(xmlDoc.CreateElement("DBId")).InnerText = curDB.ID.ToString();

                    // Optional strings are written only when non-empty; on reading, an absent
                    // element leaves the property at its default.
                    if (!String.IsNullOrEmpty(curDB.ServerName))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBServer")).InnerText = curDB.ServerName;
                    if (!String.IsNullOrEmpty(curDB.Provider))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBProvider")).InnerText = curDB.Provider;
                    if (!String.IsNullOrEmpty(curDB.DatabaseName))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBDatabase")).InnerText = curDB.DatabaseName;
                    if (!String.IsNullOrEmpty(curDB.SystemDB))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBSystemDB")).InnerText = curDB.SystemDB;
                    if (!String.IsNullOrEmpty(curDB.UserID))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBUserId")).InnerText =
                            curDB.UserID;
                    // DBAuthentication is always written, as Boolean.ToString text.
                    nodeDB.AppendChild(xmlDoc.CreateElement("DBAuthentication")).InnerText =
                        curDB.Authentication.ToString();
                    if (!String.IsNullOrEmpty(curDB.Driver))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBDriver")).InnerText = curDB.Driver;
                    // Port 0 is omitted, and the reader leaves Port unset when DBPort is missing.
                    if (curDB.Port > 0)
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBPort")).InnerText = curDB.Port.ToString();
                    if (!String.IsNullOrEmpty(curDB.Protocol))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBProtocol")).InnerText = curDB.Protocol;
                    if (!String.IsNullOrEmpty(curDB.Scheme))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBScheme")).InnerText = curDB.Scheme;
                    if (!String.IsNullOrEmpty(curDB.FireBird_ClientDLLPath))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBClientDll")).InnerText =
                            curDB.FireBird_ClientDLLPath;
                    if (!String.IsNullOrEmpty(curDB.Sequence))
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBSequence")).InnerText =
                            curDB.Sequence;
                    //ascii separator and ole db connection - see following if
                    if (!String.IsNullOrEmpty(curDB.ASCIISeparator))
                        nodeDB.AppendChild(xmlDoc.CreateElement("ASCIISeparator")).InnerText =
                            curDB.ASCIISeparator;
                    //oledb only
                    if (curDB.OLDASCIIFormat)
                    {
                        // Written only for databases in the old ASCII format, and the value type
                        // only when it is not NONE. For other databases both elements are absent
                        // and read back with default values.
                        nodeDB.AppendChild(xmlDoc.CreateElement("OLDASCIIFormat")).InnerText =
                            curDB.OLDASCIIFormat.ToString();
                        if (curDB.DBValueType != E_ValueType.NONE)
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBValueType")).InnerText =
                                Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_ValueType), curDB.DBValueType);
                    }
                    //odbc
                    if (curDB.DBType == E_DatabaseType.Database_Odbc)
                    {
                        // The ODBC subtype is written by name, and the reader parses it ignoring
                        // case.
                        nodeDB.AppendChild(xmlDoc.CreateElement("DBOdbcPredefinedType")).InnerText =
                            Convert.ToString(curDB.OdbcSubType);
                    }
                    // The failover database reference is written only when FailOverDB is set.
                    if (curDB.FailOverDB)
                        nodeDB.AppendChild(xmlDoc.CreateElement("FailOverDBID")).InnerText =
                            curDB.FailOverDBID.ToString();
                    // Parameters are written in list order. Values of password-type parameters are
                    // replaced by '#PWD#', and their real values sit in the encrypted block under
                    // the parameter's name.
                    if (curDB.ParameterList.Count > 0)
                    {
                        XmlNode nodeParameters = nodeDB.AppendChild(xmlDoc.CreateElement("AdditionalParameter"));

                        foreach (ConnStringParameter cnParameter in curDB.ParameterList)
                        {
                            XmlNode node = nodeParameters.AppendChild(xmlDoc.CreateElement("Parameter"));
                            node.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = cnParameter.ParameterName;
                            if (cnParameter.ParameterType !=
                               BaseObjects.ConnStringParameter.ConnStringParameterType.password)
                                node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = cnParameter.ParameterValue;
                            else
                                node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = "#PWD#";
                        }
                    }
                    //Use SSL
                    if (curDB.AuthenticationMechanism != E_AuthenticationMechanism.None)
                    {
                        // Written only for a mechanism other than None. The reader parses the name
                        // case-sensitively.
                        nodeDB.AppendChild(xmlDoc.CreateElement("AuthenticationMechanism")).InnerText =
                            curDB.AuthenticationMechanism.ToString();
                    }
                    if (!String.IsNullOrEmpty(curDB.SslCa))
                        nodeDB.AppendChild(xmlDoc.CreateElement("SslCa")).InnerText = curDB.SslCa;
                    if (!String.IsNullOrEmpty(curDB.SslCertFilePath))
                        nodeDB.AppendChild(xmlDoc.CreateElement("SslCertificateFilePath"))
                            .InnerText = curDB.SslCertFilePath;
                    // The presence check is on SslCertPassword, but the value written is
                    // EncryptedSslCertPassword, the form the reader stores back into that
                    // property.
                    if (!String.IsNullOrEmpty(curDB.SslCertPassword))
                        nodeDB.AppendChild(xmlDoc.CreateElement("SslCertPassword"))
                            .InnerText = curDB.EncryptedSslCertPassword;
                    Databases.AppendChild(nodeDB);
                }
                DataStore.AppendChild(Databases);
                baseConfig.AppendChild(DataStore);
                //write ADS Devices
                XmlNode devices = xmlDoc.CreateElement("Devices");
                // Devices shared by several groups are written once. A device that Equals one
                // already written is skipped. The first device of each kind is renumbered 1, 2 and
                // so on in iteration order, and groups refer to that new ID.
                List<TF6420DBSrv.Configuration.BaseObjects.IADSDevice> AdsDevList = new List<IADSDevice>();
                foreach (IADSDevice ADSDevice in this.Config.AdsDeviceList.Values)
                {
                    // For example, devices stored under keys 4 and 7 that compare equal produce a
                    // single AdsDevice element with DeviceId 1, and both groups then reference 1.
                    if (AdsDevList.Exists(a => a.Equals(ADSDevice)))
                        continue;
                    //write each device only once and assign its id to the corresponding group
                    ADSDevice.ID = (UInt32)(AdsDevList.Count + 1);

                    // The timeout is not written here; each group's Device element carries it.
                    XmlNode device = xmlDoc.CreateElement("AdsDevice");
                    device.Attributes.Append(xmlDoc.CreateAttribute("DeviceName")).Value =
                        ADSDevice.Name;
                    device.AppendChild(xmlDoc.CreateElement("DeviceId")).InnerText = ADSDevice.ID.ToString();
                    device.AppendChild(xmlDoc.CreateElement("NetID")).InnerText =
                        ADSDevice.DeviceNetID.ToString();
                    device.AppendChild(xmlDoc.CreateElement("Port")).InnerText =
                        ADSDevice.DevicePort.ToString();
                    device.AppendChild(xmlDoc.CreateElement("ADSReadWriteSetting")).InnerText =
                        ((Int32)ADSDevice.ConnectionType).ToString();
                    devices.AppendChild(device);

                    AdsDevList.Add(ADSDevice);
                }
                baseConfig.AppendChild(devices);
                //write autolog groups
                XmlNode autologGroups = xmlDoc.CreateElement("AutoLogGroups");
                // Children are written in the order the reader relies on: AutoLogGrpID first, so
                // the Device step sees the group ID, and Timeout directly after DeviceId.
                foreach (IAutoLogGroup AutoLogGrp in this.Config.AutoLogGroupList.Values)
                {
                    XmlNode logGroup = xmlDoc.CreateElement("AutoLogGroup");
                    logGroup.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = AutoLogGrp.Name;
                    logGroup.AppendChild(xmlDoc.CreateElement("AutoLogGrpID")).InnerText = AutoLogGrp.ID.ToString();
                    // StartUp is the enum name in upper case, which the reader compares
                    // case-insensitively.
                    logGroup.AppendChild(xmlDoc.CreateElement("StartUp")).InnerText =
                        Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_StartMode), AutoLogGrp.StartMode).ToUpper();
                    logGroup.AppendChild(xmlDoc.CreateElement("Direction")).InnerText =
                        Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_WriteDirection), AutoLogGrp.WriteDirection);
                    XmlNode writeNode = xmlDoc.CreateElement("WriteSettings");
                    writeNode.AppendChild(xmlDoc.CreateElement("WriteMode")).InnerText =
                        Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_WriteMode), AutoLogGrp.WriteMode);
                    // RingBuffPara is written only for the two ring-buffer modes.
                    if (AutoLogGrp.WriteMode.Equals(TF6420DBSrv.Configuration.BaseObjects.E_WriteMode.RINGBUFFER_COUNT)
                        || AutoLogGrp.WriteMode.Equals(TF6420DBSrv.Configuration.BaseObjects.E_WriteMode.RINGBUFFER_TIME))
                        writeNode.AppendChild(xmlDoc.CreateElement("RingBuffPara")).InnerText =
                            AutoLogGrp.RingBuffParameter.ToString();
                    logGroup.AppendChild(writeNode);
                    // SamplingMode is the enum name, for example 'cyclic', which the reader
                    // upper-cases before matching.
                    XmlNode samplingNode = logGroup.AppendChild(xmlDoc.CreateElement("SamplingSettings"));
                    samplingNode.AppendChild(xmlDoc.CreateElement("SamplingMode")).InnerText =
                        Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_LogMode), AutoLogGrp.LogMode);
                    samplingNode.AppendChild(xmlDoc.CreateElement("SamplingRate")).InnerText =
                        AutoLogGrp.CycleTime.ToString();

                    //Database Settings
                    XmlNode databaseNode = xmlDoc.CreateElement("Database");
                    databaseNode.AppendChild(xmlDoc.CreateElement("DBId")).InnerText =
                        AutoLogGrp.DBID.ToString();
                    XmlNode table = databaseNode.AppendChild(xmlDoc.CreateElement("DBTable"));
                    // The group's table must exist in TableList; a missing key throws and fails
                    // the whole write.
                    ITable tableSettings = this.Config.TableList[AutoLogGrp.DBTableID];
                    table.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = tableSettings.TableName;
                    table.AppendChild(xmlDoc.CreateElement("ID")).InnerText = tableSettings.ID.ToString();
                    table.AppendChild(xmlDoc.CreateElement("TableMode")).InnerText =
                        Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_TableMode), tableSettings.TableMode);
                    // FailoverTableName is always written.
                    table.AppendChild(xmlDoc.CreateElement("FailoverTableName")).InnerText =
                            tableSettings.FailOverTableName;
                    // Columns are written only for CUSTOM tables that have a column list.
                    if (tableSettings.TableMode == TF6420DBSrv.Configuration.BaseObjects.E_TableMode.CUSTOM 
                        && tableSettings.Columns != null)
                    {
                        XmlNode columnsNode = table.AppendChild(xmlDoc.CreateElement("Columns"));
                        foreach (TF6420DBSrv.Configuration.BaseObjects.IColumn curCol in tableSettings.Columns)
                        {
                            XmlNode colNode = columnsNode.AppendChild(xmlDoc.CreateElement("Column"));
                            // Writes the four pieces the reader expects: Type as an integer, Mode
                            // as the enum name, SymbolID as the mapped symbol, and the column name
                            // as text.
                            XmlAttribute colAttribute = colNode.Attributes.Append(xmlDoc.CreateAttribute("Type"));
                            colAttribute.Value = ((int)curCol.Type).ToString();
                            colNode.Attributes.Append(xmlDoc.CreateAttribute("Mode")).Value =
                                curCol.Mode.ToString();
                            colAttribute = colNode.Attributes.Append(xmlDoc.CreateAttribute("SymbolID"));
                            colAttribute.Value = curCol.MappedSymbolID.ToString();
                            colNode.InnerText = curCol.Name;
                        }
                    }
                    if (tableSettings.AdditionalSettings.Count > 0)
                    {
                        XmlNode paraNode = table.AppendChild(xmlDoc.CreateElement("AdditionalParameter"));
                        foreach (AdditionalParameter para in tableSettings.AdditionalSettings)
                        {
                            XmlNode node = paraNode.AppendChild(xmlDoc.CreateElement("Parameter"));
                            node.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = para.ParameterName;
                            node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = para.ParameterValue;
                        }
                    }
                    logGroup.AppendChild(databaseNode);

                    XmlNode deviceNode = xmlDoc.CreateElement("Device");
                    //find the assigned node in the device node list
                    IADSDevice curDev = AdsDevList.Find(a => a.Equals(this.Config.AdsDeviceList[AutoLogGrp.ADSDevID]));
                    deviceNode.AppendChild(xmlDoc.CreateElement("DeviceId")).InnerText = (curDev.ID).ToString();
                    // The timeout goes here, right after DeviceId, where the reader looks for it
                    // as the next sibling.
                    deviceNode.AppendChild(xmlDoc.CreateElement("Timeout")).InnerText = (curDev.Timeout).ToString();
                    logGroup.AppendChild(deviceNode);

                    //add symbols last
                    XmlNode symbolsNode = xmlDoc.CreateElement("Symbols");
                    // The group's symbol list must exist under SymbolListID, or the write fails.
                    // Each symbol gets exactly the six attributes the reader requires, with its
                    // name as text.
                    foreach (ISymbol curSym in this.Config.SymbolsList[AutoLogGrp.SymbolListID])
                    {
                        XmlNode symbol = xmlDoc.CreateElement("AdsSymbol");
                        XmlAttribute attri = symbol.Attributes.Append(xmlDoc.CreateAttribute("ID"));
                        attri.InnerText = curSym.ID.ToString();
                        symbol.Attributes.Append(xmlDoc.CreateAttribute("Type")).InnerText = curSym.DataType;
                        attri = symbol.Attributes.Append(xmlDoc.CreateAttribute("IGroup"));
                        attri.InnerText = curSym.IndexGroup.ToString();
                        attri = symbol.Attributes.Append(xmlDoc.CreateAttribute("IOffset"));
                        attri.InnerText = curSym.IndexOffset.ToString();
                        attri = symbol.Attributes.Append(xmlDoc.CreateAttribute("BitSize"));
                        attri.InnerText = curSym.BitSize.ToString();
                        symbol.Attributes.Append(xmlDoc.CreateAttribute("AllocationName")).Value =
                            curSym.AllocationName;
                        symbol.InnerText = curSym.Name;
                        symbolsNode.AppendChild(symbol);
                    }
                    logGroup.AppendChild(symbolsNode);

                    autologGroups.AppendChild(logGroup);
                }
                baseConfig.AppendChild(autologGroups);
                rootNode.AppendChild(baseConfig);
            }
            catch
            {
                // Any exception marks the build as failed; the caller then discards the partly
                // filled rootNode.
                bExceptionFree = true;
            }
            return bExceptionFree;
        }

        /// <summary>
        /// Returns true on failure. It builds the flat 1.0 layout in the order Log settings,
        /// Impersonate, StartUp, PwdInfos, Databases, AdsDevices, SymbolGroups; the caller attaches
        /// rootNode to the document.
        /// </summary>
        private bool WriteConfigXML_V1_0(XmlNode rootNode, XmlDocument xmlDoc)
        {
            bool bExceptionFree = false;
            try
            {
                //create the content of the document

                //check if there are any databases with authentication, which includes the file version
                bool bAuth = false;
                // bAuth, together with a non-empty ConfigPwd, decides whether the encrypted
                // password block is written at all.
                foreach (TF6420DBSrv.Configuration.BaseObjects.IDatabase db in
                    this.Config.DatabaseList.Values)
                {
                    if (db.Authentication)
                    {
                        bAuth = true;
                        break;
                    }
                }

                //write the settings in the beginning
                if (Config.DBSrvSettings.LogMode > 0)
                {
                    // Log and LogPath are written only when logging is on. With LogMode 0 both are
                    // left out, and the reader falls back to 0.
                    XmlNode nodeLog = rootNode.AppendChild(xmlDoc.CreateElement("Log"));
                    nodeLog.InnerText = this.Config.DBSrvSettings.LogMode.ToString();
                    XmlNode nodePath = rootNode.AppendChild(xmlDoc.CreateElement("LogPath"));
                    nodePath.InnerText = this.Config.DBSrvSettings.LogPath;
                    XmlAttribute nodeLogMaxSize = nodePath.Attributes.Append(
                        xmlDoc.CreateAttribute("MaxFileLength"));
                    nodeLogMaxSize.Value = this.Config.DBSrvSettings.LogMaxLength.ToString();
                }

                // Emitted only when impersonation is on, so the value written is always '1'; when
                // the element is absent, the reader returns false.
                if (Config.DBSrvSettings.Impersonate)
                {
                    rootNode.AppendChild(xmlDoc.CreateElement("Impersonate")).InnerText =
                        (Config.DBSrvSettings.Impersonate ? "1" : "0");
                }
                // Per-group start modes collapse into one value for the file: AutoStart if any
                // group auto-starts, else Manual. For example, one Manual and one AutoStart group
                // both read back as AutoStart, and Invalid groups become Manual.
                string defStartMode = "Manual";

                if (Config.AutoLogGroupList.Count > 0)
                {
                    //according to the documentation this should be in the beginning as of version 1.0
                    foreach (TF6420DBSrv.Configuration.BaseObjects.IAutoLogGroup group in Config.AutoLogGroupList.Values)
                    {
                        if (group.StartMode == TF6420DBSrv.Configuration.BaseObjects.E_StartMode.AutoStart)
                        {
                            defStartMode = "AutoStart";
                            break;
                        }

                    }
                }
                rootNode.AppendChild(xmlDoc.CreateElement("StartUp")).InnerText = defStartMode;
                //if any password is stored it must be encrypted
                XmlNode PwdInfos = xmlDoc.CreateElement("PwdInfos");
                XmlNode DBPwds = xmlDoc.CreateElement("DBPwds");
                XmlNode Pwd = xmlDoc.CreateElement("Pwd");
                XmlNode Databases = xmlDoc.CreateElement("Databases");
                XmlNode AdsDevices = xmlDoc.CreateElement("AdsDevices");
                XmlNode SymbolGroups = xmlDoc.CreateElement("SymbolGroups");
                // ConfigPwd is added under the same condition that later decides whether the block
                // is written.
                if (bAuth || this.ConfigPwd != "")
                    Pwd.AppendChild(xmlDoc.CreateElement("ConfigPwd")).InnerText = this.ConfigPwd;
                foreach (TF6420DBSrv.Configuration.BaseObjects.IDatabase curDB in this.Config.DatabaseList.Values)
                {
                    // Every authenticating database stores its password keyed by the Id attribute,
                    // the 1.0 spelling, whatever its type.
                    if (curDB.Authentication)
                    {
                        XmlNode curDBPwd = xmlDoc.CreateElement("DBPwd");
                        curDBPwd.Attributes.Append(xmlDoc.CreateAttribute("Id")).Value = curDB.ID.ToString();
                        curDBPwd.InnerText = curDB.Password;
                        DBPwds.AppendChild(curDBPwd);
                    }
                    XmlNode nodeDB = xmlDoc.CreateElement("Database");
                    string strType = string.Empty;
                    // Type names are the inverse of the reader's switch. Types without a case
                    // here, such as SQLite, use the enum name, which for SQLite is the text the
                    // reader recognizes.
                    switch (curDB.DBType)
                    {
                        case (E_DatabaseType.MS_Compact_Server):
                            strType = "Mobile-Server";
                            break;
                        case (E_DatabaseType.MS_Access):
                            strType = "Access";
                            break;
                        case (E_DatabaseType.MS_Server):
                            strType = "Sequal-Server";
                            break;
                        case (E_DatabaseType.MS_Excel):
                            strType = "Excel";
                            break;
                        case (E_DatabaseType.AzureSQL):
                            strType = "AzureSQL";
                            break;
                        case (E_DatabaseType.AS400ISeries):
                            strType = "ODBC_AS400ISeries";
                            break;
                        case (E_DatabaseType.Database_OleDB):
                            strType = "OleDBConn";
                            break;
                        case (E_DatabaseType.Database_Odbc):
                            strType = "OdbcConn";
                            break;
                        case (E_DatabaseType.ASCII):
                            strType = "ASCII";
                            break;
                        case (E_DatabaseType.ODBC_MySQL):
                            strType = "ODBC_MySQL";
                            break;
                        case (E_DatabaseType.ODBC_PostgreSQL):
                            strType = "ODBC_PostgreSQL";
                            break;
                        case (E_DatabaseType.ODBC_Oracle):
                            strType = "ODBC_Oracle";
                            break;
                        case (E_DatabaseType.ODBC_DB2):
                            strType = "ODBC_DB2";
                            break;
                        case (E_DatabaseType.ODBC_InterBase):
                            strType = "ODBC_InterBase";
                            break;
                        case (E_DatabaseType.ODBC_Firebird):
                            strType = "ODBC_Firebird";
                            break;
                        case (E_DatabaseType.XML):
                            strType = "XML";
                            break;
                        case (E_DatabaseType.OCI_Oracle):
                            strType = "OCI_Oracle";
                            break;
                        case (E_DatabaseType.NET_MySQL):
                            strType = "NET_MySQL";
                            break;
                        case (E_DatabaseType.ODP_Oracle):
                            strType = "Odp_Oracle";
                            break;
                        default:
                            strType = Enum.GetName(typeof(TF6420DBSrv.Configuration.BaseObjects.E_DatabaseType),
                                curDB.DBType);
                            break;

                    }
                    nodeDB.Attributes.Append(xmlDoc.CreateAttribute("Type")).Value = strType;
                    // NONE and Alphanumeric both become 'Double', so NONE reads back as
                    // Alphanumeric.
                    switch (curDB.DBValueType)
                    {
                        case TF6420DBSrv.Configuration.BaseObjects.E_ValueType.Alphanumeric:
                        case E_ValueType.NONE:
                            nodeDB.Attributes.Append(xmlDoc.CreateAttribute("ValueType")).Value = "Double";
                            break;
                        case TF6420DBSrv.Configuration.BaseObjects.E_ValueType.ByteStream:
                            nodeDB.Attributes.Append(xmlDoc.CreateAttribute("ValueType")).Value = "Bytes";
                            break;
                        default:
                            break;
                    }
                    nodeDB.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = curDB.Name;
                    // The set of elements depends on the type and mirrors the reader. OLE DB and
                    // ODBC write empty DBServer and DBUrl. File-based types put the database name
                    // in DBServer and the file path in DBUrl. SQL Server and Access or Excel put
                    // the database or file in DBUrl and add DBSystemDB and DBUserId only with
                    // authentication. Networked types write every connection element, even empty
                    // ones. Types without a case get no DBId, only DBTable.
                    switch (curDB.DBType)
                    {
                        case BaseObjects.E_DatabaseType.Database_OleDB:
                        case BaseObjects.E_DatabaseType.Database_Odbc:
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBId")).InnerText = curDB.ID.ToString();
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBServer")).InnerText = "";
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBProvider")).InnerText = curDB.Provider;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBUrl")).InnerText = "";
                            break;
                        case BaseObjects.E_DatabaseType.ASCII:
                        case BaseObjects.E_DatabaseType.XML:
                        case BaseObjects.E_DatabaseType.MS_Compact_Server:
                        case BaseObjects.E_DatabaseType.SQLite:
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBId")).InnerText = curDB.ID.ToString();
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBServer")).InnerText = curDB.DatabaseName;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBProvider")).InnerText = curDB.Provider;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBUrl")).InnerText = curDB.ServerName;
                            if (curDB.DBType == BaseObjects.E_DatabaseType.SQLite && curDB.Authentication)
                                nodeDB.AppendChild(xmlDoc.CreateElement("DBUserId")).InnerText = curDB.UserID;
                            break;
                        case BaseObjects.E_DatabaseType.MS_Server:
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBId")).InnerText = curDB.ID.ToString();
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBServer")).InnerText = curDB.ServerName;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBProvider")).InnerText = curDB.Provider;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBUrl")).InnerText = curDB.DatabaseName;
                            if (curDB.Authentication)
                            {
                                nodeDB.AppendChild(xmlDoc.CreateElement("DBSystemDB")).InnerText = curDB.SystemDB;
                                nodeDB.AppendChild(xmlDoc.CreateElement("DBUserId")).InnerText =
                                    curDB.UserID;
                            }
                            break;
                        case BaseObjects.E_DatabaseType.MS_Access:
                        case BaseObjects.E_DatabaseType.MS_Excel:
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBId")).InnerText = curDB.ID.ToString();
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBProvider")).InnerText = curDB.Provider;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBUrl")).InnerText = curDB.ServerName;
                            if (curDB.Authentication)
                            {
                                nodeDB.AppendChild(xmlDoc.CreateElement("DBSystemDB")).InnerText = curDB.SystemDB;
                                nodeDB.AppendChild(xmlDoc.CreateElement("DBUserId")).InnerText =
                                    curDB.UserID;
                            }
                            break;
                        case BaseObjects.E_DatabaseType.ODBC_MySQL:
                        case BaseObjects.E_DatabaseType.ODBC_PostgreSQL:
                        case BaseObjects.E_DatabaseType.ODBC_Oracle:
                        case BaseObjects.E_DatabaseType.ODBC_DB2:
                        case BaseObjects.E_DatabaseType.ODBC_InterBase:
                        case BaseObjects.E_DatabaseType.ODBC_Firebird:
                        case BaseObjects.E_DatabaseType.OCI_Oracle:
                        case BaseObjects.E_DatabaseType.ODP_Oracle:
                        case BaseObjects.E_DatabaseType.NET_MySQL:
                        case BaseObjects.E_DatabaseType.AzureSQL:
                        case BaseObjects.E_DatabaseType.AS400ISeries:
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBId")).InnerText = curDB.ID.ToString();
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBServer")).InnerText = curDB.ServerName;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBDatabase")).InnerText = curDB.DatabaseName;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBDriver")).InnerText = curDB.Driver;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBUserId")).InnerText =
                                curDB.UserID;
                            // Port is written even when it is 0. The reader skips only empty text,
                            // so 0 reads back as 0.
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBPort")).InnerText =
                                curDB.Port.ToString();
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBProtocol")).InnerText = curDB.Protocol;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBScheme")).InnerText = curDB.Scheme;
                            nodeDB.AppendChild(xmlDoc.CreateElement("DBSequence")).InnerText = curDB.Sequence;
                            // Only InterBase and Firebird get the client library path.
                            if (curDB.DBType == BaseObjects.E_DatabaseType.ODBC_InterBase
                                || curDB.DBType == BaseObjects.E_DatabaseType.ODBC_Firebird)
                                nodeDB.AppendChild(xmlDoc.CreateElement("DBClientDll")).InnerText =
                                    curDB.FireBird_ClientDLLPath;
                            break;
                    }
                    // The database's table name, which the reader turns into the table of each
                    // group that references this database.
                    nodeDB.AppendChild(xmlDoc.CreateElement("DBTable")).InnerText = curDB.TableName;
                    Databases.AppendChild(nodeDB);
                }
                // Unlike the 2.x layout, devices keep their own IDs and carry their timeouts, and
                // groups reference them by those IDs.
                foreach (IADSDevice curDevice in this.Config.AdsDeviceList.Values)
                {
                    XmlNode device = xmlDoc.CreateElement("AdsDevice");
                    device.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = curDevice.Name;
                    device.AppendChild(xmlDoc.CreateElement("AdsId")).InnerText = curDevice.ID.ToString();
                    device.AppendChild(xmlDoc.CreateElement("NetID")).InnerText = curDevice.DeviceNetID.ToString();
                    device.AppendChild(xmlDoc.CreateElement("Port")).InnerText = curDevice.DevicePort.ToString();
                    device.AppendChild(xmlDoc.CreateElement("Timeout")).InnerText = curDevice.Timeout.ToString();
                    device.AppendChild(xmlDoc.CreateElement("ADSReadWriteSetting")).InnerText = ((Int32)curDevice.ConnectionType).ToString();
                    AdsDevices.AppendChild(device);
                }
                //add groups in the end
                foreach (IAutoLogGroup curGroup in this.Config.AutoLogGroupList.Values)
                {
                    XmlNode group = xmlDoc.CreateElement("SymbolGroup");
                    group.Attributes.Append(xmlDoc.CreateAttribute("Name")).Value = curGroup.Name;
                    XmlNode direction = group.AppendChild(xmlDoc.CreateElement("Direction"));
                    // Direction and write mode are folded into one text, the inverse of the
                    // reader's mapping. Ring-buffer modes also add a RingBuffMode attribute as
                    // Direction's first attribute, and a RingBuffCount or RingBuffTime element
                    // right after Direction, so on reading the mode is known before the parameter.
                    switch (curGroup.WriteDirection)
                    {
                        case BaseObjects.E_WriteDirection.DeviceAsSource:
                            switch (curGroup.WriteMode)
                            {
                                case BaseObjects.E_WriteMode.APPEND:
                                    direction.InnerText = "ADS_to_DB_APPEND";
                                    break;
                                case BaseObjects.E_WriteMode.UPDATE:
                                    direction.InnerText = "ADS_to_DB_UPDATE";
                                    break;
                                case BaseObjects.E_WriteMode.RINGBUFFER_COUNT:
                                    direction.InnerText = "ADS_to_DB_RINGBUFFER";
                                    direction.Attributes.Append(xmlDoc.CreateAttribute("RingBuffMode")).Value
                                        = "Count";
                                    XmlNode ringCount = group.AppendChild(xmlDoc.CreateElement("RingBuffCount"));
                                    ringCount.InnerText = curGroup.RingBuffParameter.ToString();
                                    break;
                                case BaseObjects.E_WriteMode.RINGBUFFER_TIME:
                                    direction.InnerText = "ADS_to_DB_RINGBUFFER";
                                    direction.Attributes.Append(xmlDoc.CreateAttribute("RingBuffMode")).Value
                                        = "Time";
                                    XmlNode ringTime = group.AppendChild(xmlDoc.CreateElement("RingBuffTime"));
                                    ringTime.InnerText = curGroup.RingBuffParameter.ToString();
                                    break;
                            }
                            break;
                        case BaseObjects.E_WriteDirection.DeviceAsTarget:
                            direction.InnerText = "DB_to_ADS";
                            break;
                    }
                    // Group ID, cycle time and the device and database references follow. The
                    // reader resolves AdsId and DBId against entries parsed earlier in the file.
                    XmlNode nodeID = group.AppendChild(xmlDoc.CreateElement("SymGrpID"));
                    nodeID.InnerText = curGroup.ID.ToString();
                    XmlNode nodeCT = group.AppendChild(xmlDoc.CreateElement("CycleTime"));
                    nodeCT.InnerText = curGroup.CycleTime.ToString();
                    XmlNode nodeIDA = group.AppendChild(xmlDoc.CreateElement("AdsId"));
                    nodeIDA.InnerText = curGroup.ADSDevID.ToString();
                    XmlNode nodeIDD = group.AppendChild(xmlDoc.CreateElement("DBId"));
                    nodeIDD.InnerText = curGroup.DBID.ToString();
                    XmlNode symbols = xmlDoc.CreateElement("Symbols");

                    // In this layout symbols carry their data as child elements rather than
                    // attributes, and no ID; the reader numbers them by position.
                    foreach (ISymbol curSym in this.Config.SymbolsList[curGroup.SymbolListID])
                    {
                        XmlNode symbol = xmlDoc.CreateElement("Symbol");
                        symbol.AppendChild(xmlDoc.CreateElement("DBName")).InnerText = curSym.AllocationName;
                        symbol.AppendChild(xmlDoc.CreateElement("Name")).InnerText = curSym.Name;
                        symbol.AppendChild(xmlDoc.CreateElement("Type")).InnerText = curSym.DataType;
                        XmlNode item = symbol.AppendChild(xmlDoc.CreateElement("IGroup"));
                        item.InnerText = curSym.IndexGroup.ToString();
                        item = symbol.AppendChild(xmlDoc.CreateElement("IOffset"));
                        item.InnerText = curSym.IndexOffset.ToString();
                        item = symbol.AppendChild(xmlDoc.CreateElement("BitSize"));
                        item.InnerText = curSym.BitSize.ToString();
                        // The group's log mode is repeated on every symbol, as 3 for cyclic and 4
                        // for onChange. Other modes write no DBLogMode.
                        switch (curGroup.LogMode)
                        {
                            case E_LogMode.cyclic:
                                symbol.AppendChild(xmlDoc.CreateElement("DBLogMode")).InnerText =
                                    "3";
                                break;
                            case E_LogMode.onChange:
                                symbol.AppendChild(xmlDoc.CreateElement("DBLogMode")).InnerText =
                                    "4";
                                break;
                        }
                        symbols.AppendChild(symbol);
                    }
                    group.AppendChild(symbols);
                    SymbolGroups.AppendChild(group);
                }

                // The block is encrypted from Pwd's inner XML and attached before Databases, but
                // only when a database authenticates or a configuration password is set.
                if (bAuth || this.ConfigPwd != "")
                {
                    if (DBPwds.ChildNodes.Count > 0) Pwd.AppendChild(DBPwds);
                    PwdInfos.InnerText = EncryptionClass.EncryptString(Pwd.InnerXml);
                    rootNode.AppendChild(PwdInfos);
                }
                rootNode.AppendChild(Databases);
                rootNode.AppendChild(AdsDevices);
                rootNode.AppendChild(SymbolGroups);
            }
            catch
            {
                bExceptionFree = true;
            }
            return bExceptionFree;
        }

        /// <summary>
        /// Insert a Database Configuration in the config file.
        /// Should be checked if this funtionality is still a valid use case.
        /// </summary>
        public bool AddDatabaseConfig(Configuration.BaseObjects.Database db)
        {
            // The default name here is 'Database ' plus the ID, with a space, for example
            // 'Database 7'. It is also written back into the object passed in.
            if (string.IsNullOrEmpty(db.Name))
                db.Name = "Database " + db.ID;
            return this.AddDatabaseConfig(db, db.Name);
        }

        /// <summary>
        /// Insert a Database Configuration in the config file.
        /// Should be checked if this funtionality is still a valid use case.
        /// </summary>
        /// <param name="db">database Settings</param>
        /// <param name="DBConnectionName">name of the database configuration to be addressed from within TwinCAT</param>
        public bool AddDatabaseConfig(Configuration.BaseObjects.Database db, string DBConnectionName)
        {
            // Patches the file at ConfigPath directly instead of rewriting it from _Config, which
            // this method leaves unchanged. Errors while loading, querying or saving propagate to
            // the caller, and the method returns false whenever it completes.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(ConfigPath);
            String strType = string.Empty;
            // Type names as the 1.0 writer uses them, written only into a 1.0 file. Types without
            // a case here, such as Excel or SQLite, get an empty name.
            switch (db.DBType)
            {
                case (E_DatabaseType.MS_Compact_Server):
                    strType = "Mobile-Server";
                    break;
                case (E_DatabaseType.MS_Access):
                    strType = "Access";
                    break;
                case (E_DatabaseType.MS_Server):
                    strType = "Sequal-Server";
                    break;
                case (E_DatabaseType.ASCII):
                    strType = "ASCII";
                    break;
                case (E_DatabaseType.ODBC_MySQL):
                    strType = "ODBC_MySQL";
                    break;
                case (E_DatabaseType.ODBC_PostgreSQL):
                    strType = "ODBC_PostgreSQL";
                    break;
                case (E_DatabaseType.ODBC_Oracle):
                    strType = "ODBC_Oracle";
                    break;
                case (E_DatabaseType.ODBC_DB2):
                    strType = "ODBC_DB2";
                    break;
                case (E_DatabaseType.ODBC_InterBase):
                    strType = "ODBC_InterBase";
                    break;
                case (E_DatabaseType.ODBC_Firebird):
                    strType = "ODBC_Firebird";
                    break;
                case (E_DatabaseType.XML):
                    strType = "XML";
                    break;
                case (E_DatabaseType.OCI_Oracle):
                    strType = "OCI_Oracle";
                    break;
                case (E_DatabaseType.ODP_Oracle):
                    strType = "Odp_Oracle";
                    break;
                case (E_DatabaseType.NET_MySQL):
                    strType = "NET_MySQL";
                    break;
                case (E_DatabaseType.MongoDb):
                    strType = "MongoDB";
                    break;
            }
            // A user ID on its own also creates a password entry. AddPassword edits the same
            // loaded document without saving, so the single save at the end writes both changes.
            if (!string.IsNullOrEmpty(db.Password) || !string.IsNullOrEmpty(db.UserID))
                this.AddPassword(db.ID, db.Password, ref doc, ConfigPath, false);
            XmlNode Database = doc.CreateElement("Database");
            // Any file type other than FileType1_0, including Unspecified on an instance that
            // never read or wrote a file, gets the 2.x form with the integer type.
            if (this._ConfigFileType == ConfigurationFileType.FileType1_0)
            {
                Database.Attributes.Append(doc.CreateAttribute("Type")).Value = strType;
                Database.Attributes.Append(doc.CreateAttribute("ValueType")).Value =
                    db.DBValueType == E_ValueType.NONE ? "Double" : "Bytes";
            }
            else
                Database.Attributes.Append(doc.CreateAttribute("Type")).Value = ((int)db.DBType).ToString();
            Database.Attributes.Append(doc.CreateAttribute("Name")).Value = DBConnectionName;
            Database.AppendChild(doc.CreateElement("DBId")).InnerText = db.ID.ToString();
            if (!String.IsNullOrEmpty(db.ServerName))
                Database.AppendChild(doc.CreateElement("DBServer")).InnerText = db.ServerName;
            if (!String.IsNullOrEmpty(db.Provider))
                Database.AppendChild(doc.CreateElement("DBProvider")).InnerText = db.Provider;
            if (!String.IsNullOrEmpty(db.Driver))
                Database.AppendChild(doc.CreateElement("DBDriver")).InnerText = db.Driver;
            if (!String.IsNullOrEmpty(db.DatabaseName))
                Database.AppendChild(doc.CreateElement("DBDatabase")).InnerText = db.DatabaseName;
            if (!String.IsNullOrEmpty(db.UserID))
                Database.AppendChild(doc.CreateElement("DBUserId")).InnerText = db.UserID;
            if (db.Port != 0)
                Database.AppendChild(doc.CreateElement("DBPort")).InnerText = db.Port.ToString();
            if (!String.IsNullOrEmpty(db.Protocol))
                Database.AppendChild(doc.CreateElement("DBProtocol")).InnerText = db.Protocol;
            if (!String.IsNullOrEmpty(db.Scheme))
                Database.AppendChild(doc.CreateElement("DBScheme")).InnerText = db.Scheme;
            if (!String.IsNullOrEmpty(db.Sequence))
                Database.AppendChild(doc.CreateElement("DBSequence")).InnerText =
                    db.Sequence;
            if (!String.IsNullOrEmpty(db.SystemDB))
                Database.AppendChild(doc.CreateElement("DBSystemDB")).InnerText =
                    db.SystemDB;
            if (!String.IsNullOrEmpty(db.FireBird_ClientDLLPath))
                Database.AppendChild(doc.CreateElement("DBClientDll")).InnerText =
                    db.FireBird_ClientDLLPath;
            // A 1.0 file keeps the table name on the database; a 2.x file gets an empty FailOver
            // element instead.
            if (_ConfigFileType == ConfigurationFileType.FileType1_0)
                Database.AppendChild(doc.CreateElement("DBTable")).InnerText = db.TableName;
            else
                Database.AppendChild(doc.CreateElement("FailOver"));
            // AuthenticationMechanism is written whenever an SSL CA is set.
            if (!String.IsNullOrEmpty(db.SslCa))
                Database.AppendChild(doc.CreateElement("AuthenticationMechanism")).InnerText =
                    db.AuthenticationMechanism.ToString();
            if (!String.IsNullOrEmpty(db.SslCa))
                Database.AppendChild(doc.CreateElement("SslCa")).InnerText =
                    db.SslCa.ToString();
            if (!String.IsNullOrEmpty(db.SslCertFilePath))
                Database.AppendChild(doc.CreateElement("SslCertificateFilePath"))
                    .InnerText = db.SslCertFilePath;
            if (!String.IsNullOrEmpty(db.SslCertPassword))
                Database.AppendChild(doc.CreateElement("SslCertPassword"))
                    .InnerText = db.EncryptedSslCertPassword;
            // The target container must already exist in the file; if it does not, appending
            // throws.
            XmlNode dbs = null;
            if (_ConfigFileType == ConfigurationFileType.FileType1_0)
                dbs = doc.SelectSingleNode("//Databases");
            else
                dbs = doc.SelectSingleNode("//BaseConfig/DataStores/Databases");
            dbs.AppendChild(Database);

            doc.Save(this.ConfigPath);
            return false;
        }

        /// <summary>
        /// Store Password
        /// </summary>
        /// <param name="dbid">database for password</param>
        /// <param name="dbPwd">password</param>
        /// <param name="xmldoc">current document</param>
        /// <param name="path">path to database config</param>
        public void AddPassword(UInt32 dbid, string dbPwd, ref XmlDocument xmldoc, string path, bool save)
        {
            // Finds the encrypted password container for the current layout and decrypts it in
            // place. It then inserts or replaces the DBPwd entry for dbid, encrypts the container
            // again and puts it back into the document, saving to path only when save is true. If
            // no container exists, a new one with an empty ConfigPwd is created: a PwdInfos
            // element for 1.0, or a GCfg named PwdInfos for 2.x.
            XmlNode nodePasswords = null;
            if (this._ConfigFileType == ConfigurationFileType.FileType1_0)
                nodePasswords = xmldoc.SelectSingleNode("//PwdInfos");
            else
                nodePasswords = xmldoc.SelectSingleNode("//Configuration/GlobalConfig/GCfg[@Name='PwdInfos']");
            //unfortunately it is not possible to set the innertext and the innerxml of a node at the same time
            if (nodePasswords == null)
            {
                if (this._ConfigFileType == ConfigurationFileType.FileType1_0)
                {
                    nodePasswords = xmldoc.CreateElement("PwdInfos");
                    XmlNode nodeConfigPwd = nodePasswords.AppendChild(xmldoc.CreateElement("ConfigPwd"));
                }
                else //V2
                {
                    nodePasswords = xmldoc.CreateElement("GCfg");
                    nodePasswords.Attributes.Append(xmldoc.CreateAttribute("Name")).Value = "PwdInfos";
                    nodePasswords.AppendChild(xmldoc.CreateElement("ConfigPwd"));
                }
            }
            else
                nodePasswords.InnerXml = EncryptionClass.DecryptString(nodePasswords.InnerText);
            XmlNode nodeDBPwds;
            // More than one child means the decrypted block already has DBPwds next to ConfigPwd;
            // otherwise a new DBPwds element is built.
            if (nodePasswords.ChildNodes.Count > 1)
                nodeDBPwds = nodePasswords.SelectSingleNode("//DBPwds");
            else
                nodeDBPwds = xmldoc.CreateElement("DBPwds");
            // Entries are keyed by 'Id' in 1.0 and by 'DBId' in 2.x, matching what each reader
            // queries.
            string DBIdString = "DBId";
            if (_ConfigFileType == ConfigurationFileType.FileType1_0)
                DBIdString = "Id";
            XmlNode curNode = null;
            // An existing entry for this ID is reused, or else a new one is created. Either way
            // its text becomes the new password, so calling this twice for one ID still leaves one
            // entry.
            if ((curNode = nodeDBPwds.SelectSingleNode(
                string.Format("//DBPwd[@{1}='{0}']", dbid.ToString(), DBIdString))) == null)
            {
                curNode = xmldoc.CreateElement("DBPwd");
                curNode.Attributes.Append(xmldoc.CreateAttribute(DBIdString)).Value = dbid.ToString();
            }
            curNode.InnerText = dbPwd;
            // Whether to replace or append is decided by searching the serialized DBPwds for the
            // entry's start tag, for example '<DBPwd Id="5"' in a 1.0 file.
            if (nodeDBPwds.InnerXml.Contains(string.Format("<DBPwd {1}=\"{0}\"", dbid.ToString(), DBIdString)))
                nodeDBPwds.ReplaceChild(curNode, nodeDBPwds.SelectSingleNode(
                    string.Format("//DBPwd[@{1}='{0}']", dbid.ToString(), DBIdString)));
            else
                nodeDBPwds.AppendChild(curNode);
            if (nodePasswords.ChildNodes.Count > 1)
                nodePasswords.ReplaceChild(nodeDBPwds, nodePasswords.SelectSingleNode("//DBPwds"));
            else
                nodePasswords.AppendChild(nodeDBPwds);
            //Save the config
            nodePasswords.InnerXml = EncryptionClass.EncryptString(nodePasswords.InnerXml);
            // An existing container is replaced in place. A new 1.0 block goes right after
            // StartUp, where the 1.0 writer puts it, and a new 2.x block is appended to
            // GlobalConfig.
            if (this._ConfigFileType == ConfigurationFileType.FileType1_0)
            {
                if (xmldoc.SelectSingleNode("//PwdInfos") != null)
                    xmldoc.SelectSingleNode("//Configuration").ReplaceChild(nodePasswords, xmldoc.SelectSingleNode("//PwdInfos"));
                else
                    xmldoc.SelectSingleNode("//Configuration").InsertAfter(nodePasswords,
                        xmldoc.SelectSingleNode("//Configuration/StartUp"));
            }
            else
            {
                if (xmldoc.SelectSingleNode("//Configuration/GlobalConfig/GCfg[@Name='PwdInfos']") != null)
                    xmldoc.SelectSingleNode("//Configuration/GlobalConfig").ReplaceChild(nodePasswords, xmldoc.SelectSingleNode("//Configuration/GlobalConfig/GCfg[@Name='PwdInfos']"));
                else
                    xmldoc.SelectSingleNode("//Configuration/GlobalConfig").AppendChild(nodePasswords);
            }
            // AddDatabaseConfig passes false here and saves the document itself.
            if (save)
                xmldoc.Save(path);
        }

        /// <summary>
        /// Removes a database from the file and from DatabaseList, and ignores IDs that are not in
        /// DatabaseList. The file lookup uses the 2.x path DataStores/Databases, so in a 1.0 file
        /// nothing matches and only the in-memory entry is removed. If loading, editing or saving
        /// the file throws, the exception propagates before the in-memory removal.
        /// </summary>
        public void DeleteDatabase(UInt32 id)
        {

            if (_Config.DatabaseList.ContainsKey(id))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(ConfigPath);
                XmlNode DbToDel = doc.SelectSingleNode(string.Format(
                    "//DataStores/Databases/Database[DBId='{0}']", id.ToString()));
                if (DbToDel != null)
                {
                    XmlNode PwdNode = doc.SelectSingleNode("//GlobalConfig/GCfg[@Name='PwdInfos']");
                    if (PwdNode != null)
                    {
                        // The block is decrypted in place. ChildNodes[0] is ConfigPwd and
                        // ChildNodes[1] is the DBPwds element the entry is removed from, the order
                        // that the 2.x writer and AddPassword produce.
                        PwdNode.InnerXml = EncryptionClass.DecryptString(PwdNode.InnerText);
                        XmlNode DeletePwd = null;
                        if ((DeletePwd = PwdNode.ChildNodes[0].SelectSingleNode(
                            string.Format("//DBPwd[@DBId='{0}']", id.ToString()))) != null)
                            PwdNode.ChildNodes[1].RemoveChild(DeletePwd);
                        // Encrypted again so that the saved file keeps the block in the form the
                        // readers decrypt.
                        PwdNode.InnerXml = EncryptionClass.EncryptString(PwdNode.InnerXml);
                    }
                    // '//Databases' takes the first Databases element in the document, which in a
                    // 2.x file is the parent of the node being deleted.
                    doc.SelectSingleNode("//Databases").RemoveChild(DbToDel);
                    doc.Save(ConfigPath);
                }
                this._Config.DatabaseList.Remove(id);
            }
        }

        /// <summary>
        /// Insert a ADS Device Configuration in the config file.
        /// Should be checked if this funtionality is still a valid use case.
        /// </summary>
        /// <param name="dev">ADS Device Config</param>
        public bool AddADSDeviceConfig(BaseObjects.ADSDevice dev)
        {
            // The default is 'ADSDevice ' plus the ID, with a space, and it is written back into
            // the object passed in.
            if (string.IsNullOrEmpty(dev.Name))
                dev.Name = "ADSDevice " + dev.ID;
            return this.AddADSDeviceConfig(dev, dev.Name);
        }

        /// <summary>
        /// Insert an ADS Device Configuration in the config file.
        /// Should be checked if this funtionality is still a valid use case.
        /// </summary>
        /// <param name="ADSDevCfg">ADS Device Config</param>
        /// <param name="AdsDevName">name to be referenced by TwinCAT</param>
        public bool AddADSDeviceConfig(BaseObjects.ADSDevice ADSDevCfg, string AdsDevName)
        {
            // Appends one AdsDevice element to the device container of the current layout and
            // saves. _Config is left unchanged, exceptions propagate, and false is returned on
            // completion. The 1.0 form uses a Name attribute, an AdsId element and a Timeout
            // element; the 2.x form uses DeviceName and DeviceId and leaves the timeout to the
            // groups' Device elements.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(ConfigPath);
            XmlNode devList = null;
            string DevIdName = string.Empty;
            string strAttributeString = string.Empty;
            if (_ConfigFileType == ConfigurationFileType.FileType1_0)
            {
                devList = doc.SelectSingleNode("//AdsDevices");
                DevIdName = "AdsId";
                strAttributeString = "Name";
            }
            else
            {
                devList = doc.SelectSingleNode("//BaseConfig/Devices");
                DevIdName = "DeviceId";
                strAttributeString = "DeviceName";
            }
            XmlNode device = doc.CreateElement("AdsDevice");
            device.Attributes.Append(doc.CreateAttribute(strAttributeString)).Value = ADSDevCfg.Name;
            device.AppendChild(doc.CreateElement(DevIdName)).InnerText = ADSDevCfg.ID.ToString();
            device.AppendChild(doc.CreateElement("NetID")).InnerText =
                ADSDevCfg.DeviceNetID.ToString();
            device.AppendChild(doc.CreateElement("Port")).InnerText =
                ADSDevCfg.DevicePort.ToString();
            if (_ConfigFileType == ConfigurationFileType.FileType1_0)
                device.AppendChild(doc.CreateElement("Timeout")).InnerText =
                    ADSDevCfg.Timeout.ToString();
            device.AppendChild(doc.CreateElement("ADSReadWriteSetting")).InnerText =
                ((Int32)ADSDevCfg.ConnectionType).ToString();
            devList.AppendChild(device);
            doc.Save(ConfigPath);
            return false;
        }

        /// <summary>
        /// if an old style configuration from within TwinCAT 2.11 is read this function is used to upload the file to the server
        /// and convert it to the new XML structure.
        /// </summary>
        /// <param name="offset">needed for transfer issues, to denote which part of an array is 
        /// currently transferred</param>
        /// <param name="data">The data for the current transfer</param>
        /// <returns>Byte Array of length 4 for success. The 4 bytes code a status ID if the transfer was unsuccessful.</returns>
        public Byte[] UploadConfigXML(UInt32 offset, Byte[] data)
        {
            // The offset is a phase code, not a byte position: 0 appends a chunk, 1 writes
            // everything collected so far to ConfigPath, and 2 reloads the file. Callers must send
            // all phase-0 chunks, then 1, then 2, since the buffer lives in a field between calls.
            // Success returns four zero bytes and failure the four BitConverter bytes of 1.
            try
            {
                switch (offset)
                {
                    case 0:
                        // Each chunk is decoded on its own with Encoding.Default and appended. A
                        // null chunk throws, which clears the buffer and reports failure.
                        XML_CONFIG_STRING += Encoding.Default.GetString(data, 0, data.Length);
                        return new Byte[4];
                    case 1:
                        // File.CreateText creates or truncates the file and writes UTF-8. An empty
                        // ConfigPath makes it throw, which clears the buffer and reports failure.
                        using (StreamWriter writer = File.CreateText(ConfigPath))
                        {
                            //run throug the text and write it to the file
                            writer.Write(this.XML_CONFIG_STRING);
                        }
                        // Clearing the buffer after a successful write lets the next upload start
                        // empty.
                        this.XML_CONFIG_STRING = string.Empty;
                        //after writing the doc  read and apply it
                        return new Byte[4];
                    // The reload goes through the parameterless read, so the new content replaces
                    // _Config. A file that fails to parse reports 1, although it has already been
                    // written to disk.
                    case 2:
                        //everything finished
                        if (ReadConfigXML())
                            return new Byte[4];
                        else
                            return BitConverter.GetBytes((UInt32)1);
                    default:
                        return BitConverter.GetBytes((UInt32)1);
                }
            }
            catch
            {
                // Any failure discards the partial upload, so a retry must start again at phase 0.
                XML_CONFIG_STRING = string.Empty;
                return BitConverter.GetBytes((UInt32)1);
            }
        }

        /// <summary>
        /// if an old style file config from within TwinCAT 2.11 is requested read by the configuration tool this function can be used,
        /// to download the file. Notice that in this case the configuration files really should be requested and set as read only,
        /// files that use the new type positionen their config even outside their home directory as per TcRTS.
        /// </summary>
        /// <param name="offset">needed for transfer issues, to denote which part of an array is currently transferred</param>
        /// <param name="resultLength">length of the requested data</param>
        public Byte[] DownloadConfigXML(uint offset, uint resultLength)
        {
            //a request never needs more than the length prefix or the file content plus the status bytes
            long maxResultLength = 8;
            // Download driven by phases, with offset as the phase. Phase 0 opens the file and
            // returns 8 bytes, a zero status word followed by the file length. Phase 1 returns a
            // zero status word followed by the next resultLength minus 4 bytes of content. Phase 2
            // closes the file. The stream stays in configFile between calls, so phases must come
            // in order. For a 1000-byte file, a caller requests phase 0 with 8, phase 1 with 1004,
            // then phase 2.
            try
            {
                if (configFile != null)
                    maxResultLength = Math.Max(maxResultLength, configFile.Length + 4);
            }
            catch { }
            // A request may be at most 8 bytes, or the file length plus the 4 status bytes while a
            // file is open. A larger request returns only the 4-byte error code.
            if (resultLength > maxResultLength)
                return BitConverter.GetBytes((UInt32)1);   //transfer failed
            // The array is sized by the request and starts zeroed, so a zero status word means
            // success and any unread tail stays zero.
            Byte[] result = new Byte[resultLength];
            try
            {
                // An offset other than 0, 1 or 2 returns the zeroed array unchanged, whose status
                // word reads as success.
                switch (offset)
                {
                    case 0: //opening and building length prefix
                        // Phase 0 works only with exactly 8 bytes; any other size returns the
                        // error code without opening the file.
                        if (resultLength == 8)
                        {
                            // The file length goes into bytes 4 to 7, and bytes 0 to 3 stay zero
                            // as the success status.
                            configFile = File.OpenRead(ConfigPath);
                            //storage space for length and transfer status of a 2^32byte file
                            BitConverter.GetBytes((uint)configFile.Length).CopyTo(result, 4);
                        }
                        else
                        {
                            BitConverter.GetBytes((UInt32)1).CopyTo(result, 0);   //transfer fehlgeschlagen
                        }
                        break;
                    case 1: //returning the actual content
                        // Reading continues from the stream's current position, so repeated
                        // phase-1 calls return consecutive chunks. Read can fill fewer bytes than
                        // requested, and the rest stays zero.
                        if (configFile != null)
                            configFile.Read(result, 4, (int)resultLength - 4);
                        else
                            BitConverter.GetBytes((UInt32)1).CopyTo(result, 0);   //returnt an error
                        break;
                    case 2: //confirming by closing the file
                        // Phase 2 without an open file throws, and the catch reports it as an
                        // error.
                        configFile.Close();
                        configFile.Dispose();
                        configFile = null;
                        break;
                }
            }
            catch
            {
                //storage space for transfer status of a 2^32byte file
                BitConverter.GetBytes((UInt32)1).CopyTo(result, 0);  //transfer failed
                // After any error the stream is closed and released, so the caller must start
                // again at phase 0.
                if (configFile != null)
                {
                    configFile.Close();
                    configFile.Dispose();
                    configFile = null;
                }
            }
            return result;
        }
        #endregion public functions
    }
}
