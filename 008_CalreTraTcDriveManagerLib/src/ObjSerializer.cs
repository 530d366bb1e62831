using System.IO;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>Reads objects from their XML text with the XmlSerializer.</summary>
    internal static class ObjSerializer
    {
        public static T XmlDeserializeFromString<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
