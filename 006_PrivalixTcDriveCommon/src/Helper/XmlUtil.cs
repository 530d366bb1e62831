using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
 
 
namespace Privalix.TcDriveCommon.Helper
{
    public static class XmlUtil
    {
        private static XmlWriterSettings XMLSettingsWrite() => new XmlWriterSettings { Indent = true, IndentChars = "\t", Encoding = System.Text.Encoding.UTF8 };
        /// <summary>
        /// Comments, processing instructions and whitespace are dropped before deserialization.
        /// </summary>
        private static XmlReaderSettings XMLSettingsRead() => new XmlReaderSettings { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true };
 
 
        public static object CloneViaXmlSerialization(object obj, Type typ)
        {
            // If the round trip fails, the caught exception leaves the result null.
            return DeserializeXmlString(SerializeXmlString(obj, typ), typ);
        }
 
 
        /// <summary>
        /// gets the first node name in a XML-document
        /// </summary>
        /// <param name="xml">General XML-document</param>
        /// <returns>String, name of the rootNode</returns>
        public static string GetFirstNodeName(string xml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            var xmlRootNode = xmlDoc.DocumentElement;
            return xmlRootNode.Name;
        }
 
        public static string GetFirstNodeNameFromFile(string filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filename);
            var xmlRootNode = xmlDoc.DocumentElement;
            return xmlRootNode.Name;
        }
 
        /// <summary>
        /// True if the file holds text that starts (after a byte order mark and white space) with
        /// '&lt;', as XML does; false for binary (e.g. encrypted) content.
        /// </summary>
        public static bool IsXmlFile(string filename)
        {
            using (var reader = new StreamReader(filename, true))
            {
                int c;
                while ((c = reader.Read()) >= 0 && char.IsWhiteSpace((char)c)) { }
                return c == '<';
            }
        }
 
        public static string SerializeXmlString(object obj, Type typ = null)
        {
            if (typ == null) { typ = obj.GetType(); }
            string ret = null;
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, XMLSettingsWrite()))
                {
                    var xSer = new XmlSerializer(typ);     //Writes type name into header by default as root node (hopefully!!)
                    xSer.Serialize(xmlWriter, obj);
                }
                // The string is read only after the XmlWriter is disposed, so all buffered output
                // has been flushed. A StringWriter is UTF-16, so the declaration says utf-16
                // despite the UTF8 setting.
                ret = textWriter.ToString();
            }
            return ret;
        }
 
        public static string SerializeFragmentXmlString(object objectInstance, string rootName)
        {
            XDocument doc = XDocument.Parse(SerializeXmlString(objectInstance, null));
            // A null or empty rootName keeps the serialized root's name.
            XElement newRoot = new XElement(!string.IsNullOrEmpty(rootName) ? rootName : doc.Root.Name);
 
            foreach (var child in doc.Root.Elements())
                newRoot.Add(child);
 
 
            return newRoot.ToString();
        }
 
        public static void SerializeXmlFile(object obj, string filename, Type typ = null)
        {
            if (typ == null) { typ = obj.GetType(); }
            var filedir = new FileInfo(filename).Directory;
            // A missing target directory is created first, because XmlWriter.Create does not
            // create it.
            if (!filedir.Exists) { filedir.Create(); }
            using (XmlWriter xmlWriter = XmlWriter.Create(filename, XMLSettingsWrite()))
            {
                var xSer = new XmlSerializer(typ);     //Writes type name into header by default as root node (hopefully!!)
                xSer.Serialize(xmlWriter, obj);
            }
        }
 
 
        /// <summary>
        /// With autoCatchException true, any parse or type mismatch yields null instead of an
        /// exception.
        /// </summary>
        public static object DeserializeXmlString(string xml, Type typ, bool autoCatchException = true)
        {
            object ret = null;
            try
            {
                using (StringReader textWriter = new StringReader(xml))
                {
                    using (XmlReader xmlWriter = XmlReader.Create(textWriter, XMLSettingsRead()))
                    {
                        var xSer = new XmlSerializer(typ);     //Reader does not evaluate the header (while writer expects matching header)
                        ret = xSer.Deserialize(xmlWriter);
                    }
                }
            }
            catch (Exception ex)
            { if (!autoCatchException) { throw ex; } }
            return ret;
        }
 
        public static object DeserializeXmlFile(string filename, Type typ, bool autoCatchException = true)
        {
            object ret = null;
            try
            {
                // A missing file raises FileNotFoundException, which the catch below handles the
                // same way as other errors.
                if (!File.Exists(filename))
                    throw new FileNotFoundException("Cannot find file " + filename);
                using (XmlReader xmlWriter = XmlReader.Create(filename, XMLSettingsRead()))
                {
                    var xSer = new XmlSerializer(typ);     //Reader does not evaluate the header (while writer expects matching header)
                    ret = xSer.Deserialize(xmlWriter);
                }
            }
            catch (FileNotFoundException ex)
            { if (!autoCatchException) { throw ex; } }
            catch (Exception ex)
            { if (!autoCatchException) { throw ex; } }
            return ret;
        }
 
 
 
        /// <summary>
        /// Deserialize a file whose root node may carry an alternative type name; such a root node is renamed to the type name
        /// </summary>
        /// <param name="filename"> The file to deserialize</param>
        /// <returns>The deserialized object</returns>
        public static object DeserializeXmlFile(string filename, Type typ, IEnumerable<String> alternativeTypeNames, bool autoCatchException = true)
        {
            var xmlData = new XmlDocument();
            // A missing or malformed file throws here only when autoCatchException is false.
            try { xmlData.Load(filename); }
            catch (Exception ex)
            { if (!autoCatchException) { throw ex; } return null; }
            var rootNode = xmlData.DocumentElement;
            String nodeName = rootNode.Name;
 
            // The root name is compared with the namespace-qualified type name, but the
            // replacement root at line 146 uses the short type name. Only a root listed in
            // alternativeTypeNames is renamed; any other root is passed through unchanged.
            if (typ.ToString() != nodeName && alternativeTypeNames.Contains(nodeName))
            {
                XmlDocument docCopy = new XmlDocument();
                XmlElement rootCopy = docCopy.CreateElement(typ.Name);
                docCopy.AppendChild(rootCopy);
 
                XmlDeclaration xmldecl;
                xmldecl = docCopy.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = docCopy.DocumentElement;
                docCopy.InsertBefore(xmldecl, root);
 
                // copy the attributes
                foreach (XmlAttribute xmlAttribute in rootNode.Attributes)
                {
                    XmlAttribute xmlAttributeCopy = docCopy.ImportNode(xmlAttribute, true) as XmlAttribute;
                    rootCopy.Attributes.Append(xmlAttributeCopy);
                }
 
                // clone the child node
                XmlNode node;
                // All child nodes are imported, including text and comment nodes, and they keep
                // their original order.
                for (node = rootNode.FirstChild; node != null; node = node.NextSibling)
                {
                    XmlNode clone = docCopy.ImportNode(node, true);
                    rootCopy.AppendChild(clone);
                }
 
                // The renamed document is written to a new temp file, which is then read in place
                // of the original. The original file is never modified.
                var tmpFile = Path.GetTempFileName();
                docCopy.Save(tmpFile);
                filename = tmpFile;
            }
            // The caller's autoCatchException is passed on, so a failed read returns null or throws
            // as asked.
            return DeserializeXmlFile(filename, typ, autoCatchException);
 
        }
 
        public static object DeserializeXmlStream(Stream xmlStream, Type typ, bool autoCatchException = true)
        {
            object ret = null;
            try
            {
                using (XmlReader xmlWriter = XmlReader.Create(xmlStream, XMLSettingsRead()))
                {
                    var xSer = new XmlSerializer(typ);     //Reader does not evaluate the header (while writer expects matching header)
                    ret = xSer.Deserialize(xmlWriter);
                }
            }
            catch (Exception ex)
            { if (!autoCatchException) { throw ex; } }
            return ret;
        }
 
 
 
        /// <summary>
        /// The reader moves past the element. Values are split on single spaces and parsed with
        /// invariant culture. Empty or unparsable entries become 0, so "1.5  2 x" gives [1.5, 0, 2,
        /// 0].
        /// </summary>
        public static double[] ReadDoubleArray(XmlReader reader)
        {
            var strArr = reader.ReadElementContentAsString().Split(' ');
            System.Globalization.CultureInfo customCulture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            var dArr = new double[strArr.Count()];
            for (int i = 0; i < strArr.Count(); i++)
            {
                double d;
                if (double.TryParse(strArr[i], System.Globalization.NumberStyles.Float, customCulture, out d))
                { dArr[i] = d; }
                else { dArr[i] = 0; }
            }
 
            return dArr;
        }
    }
}
