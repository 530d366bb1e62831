using System.IO;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>Reads objects from their XML text with the XmlSerializer.</summary>
    public static class ObjSerializer
    {
        public static string XmlSerializeToString(object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                // The serializer is built from the object's runtime type, so a derived object
                // writes its own members too; a null obj throws here.
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T XmlDeserializeFromFile<T>(string path)
        {
            // The file is closed when the block ends, even when Deserialize throws on malformed
            // XML.
            using (StreamReader reader = new StreamReader(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static T XmlDeserializeFromString<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
