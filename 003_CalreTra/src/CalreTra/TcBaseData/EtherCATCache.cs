/*
 * Models a cache of EtherCATInfo documents, each with its path and modified text kept as plain
 * serialized strings.
 */
namespace CalreTra.TcBaseData
{
    using System;
    using System.Xml.Serialization;

    public class EtherCATCacheFile : EtherCATInfo
    {
        public string Path;
        public string Modified;
    }
    public class EtherCATCache
    {
        /// <summary>
        /// XmlIgnore makes XmlSerializer skip this field, so after deserializing it stays at its
        /// default until code sets it.
        /// </summary>
        [XmlIgnore()]
        public DateTime ModifiedDate;
 
        [XmlIgnore()]
        public string FullPath;
    
        [XmlElement("File")]
        public EtherCATCacheFile[] Files;
    }
}
