using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.Errors;

namespace TF6420DBSrv.Configuration
{
    /// <summary>
    /// Provides helpers for serialisation/deserialization operations
    /// regarding the TF6420DBSrv.Configuration.BaseObjects classes.
    /// </summary>
    public static class TF6420BaseObjectXMLSerializer
    {
        /// <summary>
        /// Serializes the TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject instance
        /// to the file specified. The I_DBSrvObject instance must be decorated with
        /// XmlType and XmlElement serialization attributes.
        /// </summary>
        /// <param name="path">Path and name of the file to be created.</param>
        /// <param name="obj">The TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject instance to be serialized.</param>
        public static void Serialize(string path, I_DBSrvObject obj)
        {
            // OpenOrCreate does not truncate an existing file, so its length is reset before
            // writing; without that, a shorter document would leave the tail of the previous
            // content behind it.
            using (FileStream fs = File.Open(path, FileMode.OpenOrCreate))
            {
                fs.SetLength(0);
                Serialize(fs, obj);
            }
        }

        /// <summary>
        /// Serializes the TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject instance
        /// to a string. The I_DBSrvObject instance must be decorated with
        /// XmlType and XmlElement serialization attributes.
        /// </summary>
        /// <param name="obj">The TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject instance to be serialized to the string.</param>
        public static string Serialize(I_DBSrvObject obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, obj);

                // The serializer leaves the position at the end of the written XML, so the stream
                // is rewound before it is read back as text.
                ms.Seek(0, SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Picks the concrete serializer from obj.Type, because XmlSerializer needs the runtime
        /// type rather than the interface. For a type not listed here nothing is written, and
        /// callers get an empty file or an empty string without any error.
        /// </summary>
        private static void Serialize(Stream s, I_DBSrvObject obj)
        {
            XmlSerializer serializer = null;

            switch (obj.Type)
            {
                case E_DBSrvObjType.Database: serializer = new XmlSerializer(typeof(Database)); break;
                case E_DBSrvObjType.ADSDevice: serializer = new XmlSerializer(typeof(ADSDevice)); break;
                case E_DBSrvObjType.AutoLogGroup: serializer = new XmlSerializer(typeof(AutoLogGroup)); break;
                case E_DBSrvObjType.DBSrvSettings: serializer = new XmlSerializer(typeof(ServerSettings)); break;
                case E_DBSrvObjType.Table: serializer = new XmlSerializer(typeof(Table)); break;
                case E_DBSrvObjType.SymbolList: serializer = new XmlSerializer(typeof(SymbolList)); break;
                case E_DBSrvObjType.Symbol: serializer = new XmlSerializer(typeof(Symbol)); break;

                default:
                    return; // Nothing was serialized
            }

            serializer.Serialize(s, obj);
        }

        /// <summary>
        /// Reads a string containing a XML document.
        /// </summary>
        /// <param name="path">XML document file.</param>
        /// <returns>String containing the read XML document.</returns>
        public static string Deserialize(string path)
        {
            string xmlText;
            // FileMode.Open throws when the file is missing, unlike the typed overload, which
            // creates an empty file.
            using (FileStream fs = File.Open(path, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    xmlText = sr.ReadToEnd();
                }
            }
            return xmlText;
        }

        /// <summary>
        /// Deserializes the XML file in the specified path, returning te
        /// appropriate child instance of the TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject
        /// instance in accordance to the specified parameter TF6420DBSrv.Configuration.BaseObjects.E_DBSrvObjType.
        /// </summary>
        /// <param name="path">The XML file to be deserialized.</param>
        /// <param name="dbSrvType">The TF6420DBSrv.Configuration.BaseObjects.E_DBSrvObjType defining the actual
        /// type of the object.</param>
        /// <returns>The deserialized TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject.</returns>
        public static I_DBSrvObject Deserialize(string path, E_DBSrvObjType dbSrvType)
        {
            I_DBSrvObject obj = null;

            // readOnly keeps the original attribute so that it can be put back after reading; it
            // stays false when the attribute could not be read.
            bool readOnly = false;
            FileInfo fInfo = null;
            // Support read only xml files
            try
            {
                fInfo = new FileInfo(path);
                readOnly = fInfo.IsReadOnly;
                fInfo.IsReadOnly = false;
            }
            catch { /* place a breakpoint here, if for some reason this
                       causes trouble */
            }

            // The read-only flag was cleared above so that this open, which asks for read and
            // write access, succeeds. OpenOrCreate creates an empty file when the path is missing,
            // and deserializing an empty stream then throws.
            using (FileStream fs = File.Open(path, FileMode.OpenOrCreate))
            {
                // Any dbSrvType not listed here leaves obj null, and null is returned.
                switch (dbSrvType)
                {
                    case E_DBSrvObjType.DBSrvSettings:
                        XmlSerializer serializer = new XmlSerializer(typeof(ServerSettings));
                        obj = (ServerSettings)serializer.Deserialize(fs);
                        break;
                    case E_DBSrvObjType.Database:
                        serializer = new XmlSerializer(typeof(Database));
                        obj = (Database)serializer.Deserialize(fs);
                        break;
                    case E_DBSrvObjType.ADSDevice:
                        serializer = new XmlSerializer(typeof(ADSDevice));
                        obj = (ADSDevice)serializer.Deserialize(fs);
                        break;
                    case E_DBSrvObjType.AutoLogGroup:
                        serializer = new XmlSerializer(typeof(AutoLogGroup));
                        obj = (AutoLogGroup)serializer.Deserialize(fs);
                        break;
                    case E_DBSrvObjType.Table:
                        serializer = new XmlSerializer(typeof(Table));
                        obj = (Table)serializer.Deserialize(fs);
                        break;
                    case E_DBSrvObjType.SymbolList:
                        serializer = new XmlSerializer(typeof(SymbolList));
                        obj = (SymbolList)serializer.Deserialize(fs);
                        break;
                    case E_DBSrvObjType.Symbol:
                        serializer = new XmlSerializer(typeof(Symbol));
                        obj = (Symbol)serializer.Deserialize(fs);
                        break;
                }
            }

            // Support read only xml files
            try
            {
                // The flag is restored only when the file was read-only before the call. If
                // deserialization throws, this point is never reached and the file stays writable.
                if (readOnly && fInfo != null)
                {
                    fInfo = new FileInfo(path);
                    fInfo.IsReadOnly = true;
                }
            }
            catch
            {
                /* place a breakpoint here, if for some reason this
                   causes trouble */
            }

            return obj;
        }

        /// <summary>
        /// Deserializes the specified XML text, returning te
        /// appropriate child instance of the TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject
        /// instance in accordance to the specified parameter TF6420DBSrv.Configuration.BaseObjects.E_DBSrvObjType.
        /// </summary>
        /// <param name="xmlText">The XML text to be deserialized.</param>
        /// <param name="dbSrvType">The TF6420DBSrv.Configuration.BaseObjects.E_DBSrvObjType defining the actual
        /// type of the object.</param>
        /// <param name="dummy">Dummy argument, just to help distincting this one from the false positive overload.
        /// Just use "false".</param>
        /// <returns>The deserialized TF6420DBSrv.Configuration.BaseObjects.I_DBSrvObject.</returns>
        public static I_DBSrvObject Deserialize(string xmlText, E_DBSrvObjType dbSrvType, bool dummy)
        {
            I_DBSrvObject obj = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    sw.Write(xmlText);
                    // The writer buffers its output; without the flush the memory stream could
                    // still be empty or partial when it is rewound and parsed.
                    sw.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    // For a dbSrvType not listed here no case matches and null is returned instead
                    // of an exception.
                    switch (dbSrvType)
                    {
                        case E_DBSrvObjType.DBSrvSettings:
                            XmlSerializer serializer = new XmlSerializer(typeof(ServerSettings));
                            obj = (ServerSettings)serializer.Deserialize(ms);
                            break;
                        case E_DBSrvObjType.Database:
                            serializer = new XmlSerializer(typeof(Database));
                            obj = (Database)serializer.Deserialize(ms);
                            break;
                        case E_DBSrvObjType.ADSDevice:
                            serializer = new XmlSerializer(typeof(ADSDevice));
                            obj = (ADSDevice)serializer.Deserialize(ms);
                            break;
                        case E_DBSrvObjType.AutoLogGroup:
                            serializer = new XmlSerializer(typeof(AutoLogGroup));
                            obj = (AutoLogGroup)serializer.Deserialize(ms);
                            break;
                        case E_DBSrvObjType.Table:
                            serializer = new XmlSerializer(typeof(Table));
                            obj = (Table)serializer.Deserialize(ms);
                            break;
                        case E_DBSrvObjType.SymbolList:
                            serializer = new XmlSerializer(typeof(SymbolList));
                            obj = (SymbolList)serializer.Deserialize(ms);
                            break;
                        case E_DBSrvObjType.Symbol:
                            serializer = new XmlSerializer(typeof(Symbol));
                            obj = (Symbol)serializer.Deserialize(ms);
                            break;
                    }
                }
            }
            return obj;
        }
    }

    /// <summary>
    /// A uint-keyed dictionary whose new indexer reports a missing key as a TcDBSrvException
    /// carrying the configured code. Access through a Dictionary&lt;uint, T&gt; reference bypasses
    /// the new indexer and keeps the base behaviour.
    /// </summary>
    public class SaveDictionary<T> : Dictionary<uint, T>
    {
        private ushort InternalError = 0x03E8;

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// A value is only set if the key already exists.
        /// </summary>
        /// <param name="key">The key whose value to get or set.</param>
        /// <returns>The value associated with the specified key.</returns>
        /// <exception cref="TF6420DBSrv.Errors.TcDBSrvException">The key is not found.</exception>
        public new T this[uint key] {
            get
            {
                if (ContainsKey(key))
                {
                    return base[key];
                }
                // The HRESULT is built from the DBSRV facility, the true flag and InternalError;
                // the code given to the constructor replaces the initial value.
                throw new TcDBSrvException(new HRESULT(HRESULT.E_Facility.DBSRV, true, this.InternalError));
            }
            set
            {
                // Assigning to a missing key is silently ignored, so new entries must be added
                // with Add.
                if (ContainsKey(key))
                {
                    base[key] = value;
                }
            }
        }
        public SaveDictionary(ushort errorReturnCode)
        {
            InternalError = errorReturnCode;
        }
    }
}
