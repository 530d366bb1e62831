/*
 * An exception for XML automation failures that records the slash-joined element path where the
 * failure happened, plus optional XML text. Constructors either take that path as a string or
 * build it from a navigator, and the XML text stays empty until SetXml fills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace TwinCAT.XAE.Automation
{
    public class XmlAutomationException : AutomationException
    {
        /// <summary>
        /// Stays empty when the first constructor gets a null navigator.
        /// </summary>
        public readonly string XPath = string.Empty;
        
        private string _xml = string.Empty;

        public XmlAutomationException(string message, XPathNavigator xPath, Exception inner)
            : base(message, Error.XmlAutomation, inner)
        {
            if (xPath != null)
                XPath = GetXPath(xPath);
        }

        internal static string GetXPath(XPathNavigator xPath)
        {
            // With matchSelf true, a current element comes first, then its ancestors
            // nearest-first, so inserting at index 0 puts the root first: a navigator on b inside
            // a gives "a/b", with no leading slash.
            XPathNodeIterator iterator = xPath.SelectAncestors(XPathNodeType.Element, true);
            List<string> xPaths = new List<string>();

            while (iterator.MoveNext())
            {
                xPaths.Insert(0, iterator.Current.Name);
            }

            return string.Join("/", xPaths);
        }

        public XmlAutomationException(string message, string xPath, Exception inner)
            : base(message, Error.XmlAutomation, inner)
        {
            this.XPath = xPath;
        }

        /// <summary>
        /// Builds the message from the computed path and the inner message, then the chained
        /// constructor computes the path again for the XPath field.
        /// </summary>
        public XmlAutomationException(XPathNavigator xPath, Exception inner)
            : this(string.Format(Privalix.TwinCAT.XAE.Vsx.Properties.Resources.ERROR_AUTOMATION_XmlAutomationExceptionInPath_xPath_innerEx,
                    GetXPath(xPath), inner.Message),
                xPath, inner)
        {
        }

        public XmlAutomationException(string message, Exception inner)
            : this(message, string.Empty, inner)
        {
        }

        /// <summary>
        /// Chains through the (message, inner) overload, so XPath ends up empty.
        /// </summary>
        public XmlAutomationException(string message)
            : this(message, (Exception)null)
        {
        }

        public string Xml
        {
           get 
           {
               return _xml;
           }
        }

        internal void SetXml(string xml)
        {
            _xml = xml;
        }
    }
}
