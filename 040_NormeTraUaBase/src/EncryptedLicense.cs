using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Configuration object for ApplicationLicense documents.
    /// </summary>
    [XmlRoot(Namespace = "http://www.vendor.example/licensing/", ElementName = "EncryptedLicense")]
    public sealed class EncryptedLicense
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the product id for the license key.
        /// </summary>
        /// <value>
        /// The product id.
        /// </value>
        [XmlElement]
        public string ProductId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the product key.
        /// </summary>
        /// <value>
        /// The product key.
        /// </value>
        [XmlElement]
        public string ProductKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the encrypted data.
        /// </summary>
        /// <value>
        /// The encrypted data.
        /// </value>
        [XmlElement]
        public string EncryptedData
        {
            get;
            set;
        }
        #endregion
    }
}
