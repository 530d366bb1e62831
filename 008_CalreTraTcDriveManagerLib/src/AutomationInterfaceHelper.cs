/*
 * Round-trips a tree item's XML: LoadXML parses the item's produced text into an XDocument,
 * FindElements and FindElement query it by XPath, and WriteXML serializes the edited document back
 * through tcLogic. Failures are swallowed and reported as null or false.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public static class AutomationInterfaceHelper
    {
        public static XDocument LoadXML(TcSmTreeItem tcitem)
        {
            XDocument xd = null;
            try
            {
                // Any failure producing or parsing the XML leaves xd null, so callers must check
                // it before querying.
                xd = XDocument.Load(new StringReader(tcitem.ProduceXml()));
            }
            catch (System.Exception)
            {
            }
            return xd;
        }

        public static bool WriteXML(TwinCATLogic tcLogic, TcSmTreeItem tcitem, XDocument xDoc)
        {
            var bxml = false;

            try
            {
                using (StringWriter textWriter = new StringWriter())
                {
                    xDoc.Save(textWriter);
                    // When tcLogic is null nothing is sent, yet the method still returns true.
                    tcLogic?.EnsureConsumeXml(tcitem, textWriter.ToString());

                    bxml = true;
                }
            }
            catch
            {
            }

            return bxml;
        }

        public static IEnumerable<XElement> FindElements(this XDocument xDoc, string sPath)
        {
            IEnumerable<XElement> xElements = null;

            if (xDoc != null)
            {
                try
                {
                    // ToList runs the query here, so an invalid XPath is caught now instead of
                    // during later enumeration.
                    xElements = xDoc.XPathSelectElements(sPath).ToList();
                }
                catch { xDoc = null; }
            }

            return xElements;
        }

        /// <summary>
        /// Find an XElement that matches the supplied xpath.
        /// </summary>
        /// <param name="xDoc">A TcSmTreeItem cast as an XDocument</param>
        /// <param name="sPath">An XPath that represents the child element you're trying to find</param>
        public static XElement FindElement(XDocument xDoc, string sPath)
        {
            XElement xElements = null;

            if (xDoc != null)
            {
                try
                {
                    // Yields the first match, or null for no match, an invalid path or a null
                    // document.
                    xElements = xDoc.XPathSelectElement(sPath);
                }
                catch { xDoc = null; }
            }

            return xElements;
        }
    }
}
