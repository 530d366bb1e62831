using System;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{     
    /// <summary>
    /// An exception raised when a problem occurs accessing the license database.
    /// </summary>
    [XmlRoot(Namespace = "http://www.vendor.example/licensing/")]
    public class ApplicationLicenseException : ApplicationException
    {
        #region Constructors, Destructor, Initialization
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="message">The message.</param>
        public ApplicationLicenseException(string message)
            : this(null, message)
        {
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="message">The message.</param>
        public ApplicationLicenseException(LicensedProduct product, string message)
            : base(message)
        {
            // A null product leaves both name properties null.
            if (product != null)
            {
                // ProductName holds the product id taken from the certificate CN.
                ProductName = product.ProductId;
                ProductVendorName = product.ProductVendorName;
            }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ApplicationLicenseException(LicensedProduct product, string message, Exception innerException)
            : base(message, innerException)
        {
            if (product != null)
            {
                ProductName = product.ProductId;
                ProductVendorName = product.ProductVendorName;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public string ProductName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the product vendor.
        /// </summary>
        /// <value>The name of the product vendor.</value>
        public string ProductVendorName
        {
            get;
            private set;
        }
        #endregion
    }
}
