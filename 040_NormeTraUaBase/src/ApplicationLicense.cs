/*
 * Holds a product license as a set of values read from or written to XML, and derives typed
 * settings from its feature list. Deserialize reads an XmlData root from a stream and then runs
 * updateFeatures, which turns enabled Feature entries into the client and server flags, the trial
 * flag, the expiry date and the product URIs. The outer properties only forward to that XmlData
 * instance. Serialize writes the same XmlData back, carrying only the raw elements and features,
 * because the derived values live in private fields. GetStatusString and ToString render the data
 * as one-line text.
 */
#region Using Directives
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;    
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// Object holding all license informations
    /// </summary>
    public sealed class ApplicationLicense : IFormattable
    {
        #region Member Definitions
        /// <summary>
        /// Holds license data
        /// </summary>
        [XmlRoot(Namespace = "http://www.vendor.example/licensing/", ElementName = "ApplicationLicense")]
        public class XmlData
        {
            #region Member Definitions
            [XmlElement(ElementName = "ProductId")]
            public string ProductId { get; set; }

            [XmlElement(ElementName = "Guid")]
            public string Guid { get; set; }

            [XmlElement(ElementName = "OwnerName")]
            public string OwnerName { get; set; }

            [XmlElement(ElementName = "OwnerCompanyName")]
            public string OwnerCompanyName { get; set; }

            [XmlElement(ElementName = "AdditionalData")]
            public string AdditionalData { get; set; }

            /// <summary>
            /// As an array marked XmlElement, each Feature is a repeated child element directly
            /// under the root with no wrapper element; these entries are the only source of the
            /// derived properties below.
            /// </summary>
            [XmlElement(ElementName = "Feature")]
            public Feature[] Features { get; set; }
            #endregion

            #region Public Methods
            /// <summary>
            /// Folds the features into the private fields in array order. Unknown names are
            /// skipped, and the continue skips a disabled entry. Flags are only ever set to true,
            /// so calling this again never clears them. For ExpiryDate and the two URIs, a later
            /// enabled entry with the same name overwrites an earlier one. The foreach throws if
            /// Features is null.
            /// </summary>
            public void updateFeatures()
            {
                foreach (Feature f in Features)
                {
                    switch (f.name)
                    {
                        case "ClientSDK":
                            {
                                if (!f.isEnabled) continue;
                                m_ClientSDK = true;
                                break;
                            }
                        case "ServerSDK":
                            {
                                if (!f.isEnabled) continue;
                                m_ServerSDK = true;
                                break;
                            }
                        case "IsTrial":
                            {
                                if (!f.isEnabled) continue;
                                m_IsTrial = true;
                                break;
                            }
                        case "ExpiryDate":
                            {
                                if (!f.isEnabled) continue;
                                // The value must match the pattern exactly, for example
                                // 2030.12.31T23:59:59Z with dots in the date part; any other shape
                                // throws FormatException, which leaves updateFeatures and so
                                // Deserialize.
                                m_ExpiryDate = DateTime.ParseExact(f.value, "yyyy.MM.ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                                break;
                            }
                        case "ProductUriClient":
                            {
                                if (!f.isEnabled) continue;
                                m_ProductUriClient = f.value;
                                break;
                            }
                        case "ProductUriServer":
                            {
                                if (!f.isEnabled) continue;
                                m_ProductUriServer = f.value;
                                break;
                            }
                    }
                }
            }
            #endregion

            #region Private Members
            /// <summary>
            /// XmlSerializer does not write private fields, so these are filled only by
            /// updateFeatures after reading and keep their defaults on a new instance.
            /// </summary>
            private bool m_ClientSDK;
            private bool m_ServerSDK;
            private bool m_IsTrial;
            /// <summary>
            /// MinValue marks a license without expiry; GetStatusString and the expiry check in
            /// ValidateLicence treat only other values as real dates.
            /// </summary>
            private DateTime m_ExpiryDate = DateTime.MinValue;
            private string m_ProductUriClient;
            private string m_ProductUriServer;
            #endregion

            #region Public Properties
            /// <summary>
            /// These properties have getters only, so XmlSerializer leaves them out of the written
            /// XML; they are recomputed from Features on each read.
            /// </summary>
            public bool ClientSDK
            {
                get { return m_ClientSDK; }
            }

            public bool ServerSDK
            {
                get { return m_ServerSDK; }
            }

            public bool IsTrial
            {
                get { return m_IsTrial; }
            }

            public DateTime ExpiryDate
            {
                get { return m_ExpiryDate; }
            }

            public string ProductUriClient
            {
                get { return m_ProductUriClient; }
            }

            public string ProductUriServer
            {
                get { return m_ProductUriServer; }
            }
            #endregion
        }

        /// <summary>
        /// A single feature entry of a license.
        /// </summary>
        [XmlRoot(Namespace = "http://www.vendor.example/licensing/", ElementName = "Feature")]
        public class Feature
        {
            #region Member Definitions
            [XmlAttribute(AttributeName = "name")]
            public string name { get; set; }

            [XmlAttribute(AttributeName = "description")]
            public string description { get; set; }

            /// <summary>
            /// A missing isEnabled attribute reads as false, so updateFeatures ignores that entry
            /// whatever its name.
            /// </summary>
            [XmlAttribute(AttributeName = "isEnabled")]
            public bool isEnabled { get; set; }

            [XmlAttribute(AttributeName = "isIdentifier")]
            public bool isIdentifier { get; set; }

            [XmlAttribute(AttributeName = "price")]
            public string price { get; set; }

            [XmlAttribute(AttributeName = "maintenancePrice")]
            public string maintenancePrice { get; set; }

            /// <summary>
            /// updateFeatures reads this only for ExpiryDate and the two product URIs; for the
            /// boolean features an enabled entry with the matching name is enough.
            /// </summary>
            [XmlAttribute(AttributeName = "value")]
            public string value { get; set; }
            #endregion
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Reveals the product's ID
        /// </summary>
        public string ProductId
        {
            get
            {
                return this.m_data.ProductId;
            }
        }

        /// <summary>
        /// Reveals the license's GUID
        /// </summary>
        public string Guid
        {
            get
            {
                return m_data.Guid;
            }
            // This is the wrapper's only setter, so a Guid can be assigned before Serialize;
            // EncryptLicense uses it to fill in a new Guid when the field is empty.
            set
            {
                m_data.Guid = value;
            }
        }

        /// <summary>
        /// Reveals the license owner
        /// </summary>
        public string OwnerName
        {
            get
            {
                return m_data.OwnerName;
            }
        }

        /// <summary>
        /// Reveals the license owner's company
        /// </summary>
        public string OwnerCompanyName
        {
            get
            {
                return m_data.OwnerCompanyName;
            }
        }

        /// <summary>
        /// Reveals the license's additional settings
        /// </summary>
        public string AdditionalData
        {
            get
            {
                return m_data.AdditionalData;
            }
        }

        /// <summary>
        /// Reveals features
        /// </summary>
        public Feature[] Features
        {
            get
            {
                return m_data.Features;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [client SDK].
        /// </summary>
        /// <value><c>true</c> if [client SDK]; otherwise, <c>false</c>.</value>
        public bool ClientSDK
        {
            get
            {
                return m_data.ClientSDK;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [server SDK].
        /// </summary>
        /// <value><c>true</c> if [server SDK]; otherwise, <c>false</c>.</value>
        public bool ServerSDK
        {
            get
            {
                return m_data.ServerSDK;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is trial.
        /// </summary>
        /// <value><c>true</c> if this instance is trial; otherwise, <c>false</c>.</value>
        public bool IsTrial
        {
            get
            {
                return m_data.IsTrial;
            }
        }

        /// <summary>
        /// Gets the expiry date; DateTime.MinValue if the license does not expire.
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                return m_data.ExpiryDate;
            }
        }

        /// <summary>
        /// Gets the product URI client.
        /// </summary>
        /// <value>The product URI client.</value>
        public string ProductUriClient
        {
            get
            {
                return m_data.ProductUriClient;
            }
        }

        /// <summary>
        /// Gets the product URI server.
        /// </summary>
        /// <value>The product URI server.</value>
        public string ProductUriServer
        {
            get
            {
                return m_data.ProductUriServer;
            }
        }
        #endregion

        #region private Members

        /// <summary>
        /// Starts as an empty XmlData, so a new instance returns null strings, false flags and
        /// MinValue; Deserialize replaces it with the parsed object.
        /// </summary>
        private XmlData m_data = new XmlData();

        #endregion

        /// <summary>
        /// Builds a one-line summary. The marker is TRIAL when the IsTrial flag is set or when a
        /// real expiry date lies before DateTime.UtcNow, and VALID otherwise. ProductId follows the
        /// marker with no separator. Each optional part is appended only when it is set and ends in
        /// " - ". Example: ProductId P with only ClientSDK enabled and no owner or dates gives
        /// "***VALID***P -  ClientSDK enabled - ".
        /// </summary>
        public string GetStatusString()
        {
            StringBuilder buffer = new StringBuilder();

            if (IsTrial || (ExpiryDate != DateTime.MinValue && ExpiryDate < DateTime.UtcNow))
            {
                buffer.Append("***TRIAL***");
            }
            else
            {
                buffer.Append("***VALID***");
            }

            buffer.Append(ProductId);
            buffer.Append(" - ");
            if (ClientSDK)
            {
                buffer.Append(" ClientSDK enabled");
                buffer.Append(" - ");
            }
            if (ServerSDK)
            {
                buffer.Append(" ServerSDK enabled");
                buffer.Append(" - ");
            }
            if (!String.IsNullOrEmpty(OwnerName))
            {
                buffer.Append(OwnerName);
                buffer.Append(" - ");
            }
            if (!String.IsNullOrEmpty(OwnerCompanyName))
            {
                buffer.Append(OwnerCompanyName);
                buffer.Append(" - ");
            }

            if (!String.IsNullOrEmpty(ProductUriClient))
            {
                buffer.Append(" ProductUriClient=");
                buffer.Append(ProductUriClient);
                buffer.Append(" - ");
            }

            if (!String.IsNullOrEmpty(ProductUriServer))
            {
                buffer.Append(" ProductUriServer=");
                buffer.Append(ProductUriServer);
                buffer.Append(" - ");
            }

            // Only the date part is shown, in the form yyyy-MM-dd, unlike the dotted form read
            // from the feature value.
            if (ExpiryDate != DateTime.MinValue)
            {
                buffer.Append(" EXPIRY=");
                buffer.Append(ExpiryDate.ToString("yyyy-MM-dd"));
            }

            return buffer.ToString();
        }

        #region IFormattable Members

        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Any non-empty format throws FormatException, and formatProvider is never used. Null
        /// values add nothing to the buffer, so ProductId P, company C and Guid G give
        /// {Product=P|Owner=C|Guid=G}. The Owner part shows the company name, not OwnerName.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            StringBuilder buffer = new StringBuilder();

            buffer.Append("{Product=");
            buffer.Append(ProductId);
            buffer.Append("|Owner=");
            buffer.Append(OwnerCompanyName);
            buffer.Append("|Guid=");
            buffer.Append(Guid);

            buffer.Append("}");

            return buffer.ToString();
        }

        #endregion


        /// <summary>
        /// Creates and serializes a XmlData instance to the specified stream.
        /// </summary>
        /// <param name="ostrm">The stream to serialize to.</param>
        internal void Serialize(Stream ostrm)
        {
            // Writes only the XmlData element values and features. The stream stays open,
            // positioned after the XML, and EncryptLicense then reads the whole buffer with
            // ToArray.
            XmlSerializer serializer = new XmlSerializer(typeof(XmlData));
            serializer.Serialize(ostrm, m_data);
        }

        /// <summary>
        /// Deserializes a XmlData object from a stream and creates a new ApplicationLicense.
        /// </summary>
        /// <param name="istrm">The input stream.</param>
        /// <returns>An ApplicationLicense instance.</returns>
        public static ApplicationLicense Deserialize(Stream istrm)
        {
            // Reads XmlData from the stream and leaves the stream open for the caller.
            // updateFeatures must run right after the read, or every derived property stays at its
            // default.
            XmlSerializer serializer = new XmlSerializer(typeof(XmlData));
            ApplicationLicense license = new ApplicationLicense();
            license.m_data = (XmlData)serializer.Deserialize(istrm);
            license.m_data.updateFeatures();
            return license;
        }
    }
}
