#region Using Directives
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// Configuration object for a certificate.
    /// </summary>
    [XmlRoot(Namespace = "http://www.vendor.example/licensing/")]
    public class LicensedProduct : IFormattable
    {
        #region Constructors, Destructor, Initialization
        /// <summary>
        /// Initializes an instance of the object with the specified values.
        /// </summary>
        /// <param name="certificate">The licensed product certificate.</param>
        public LicensedProduct(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            // parse the product name and vendor name from the certificate subject name.
            string[] values = SecurityUtils.ParseDistinguishedName(certificate.SubjectName);

            for (int ii = 0; ii < values.Length; ii++)
            {
                // When a part appears more than once, the last CN or O found wins. A missing part
                // leaves the property null.
                if (values[ii].StartsWith("CN="))
                {
                    ProductId = values[ii].Substring(3);
                }

                if (values[ii].StartsWith("O="))
                {
                    ProductVendorName = values[ii].Substring(2);
                }
            }

            // save certificate instance.
            Certificate = certificate;
        }

        /// <summary>
        /// Initializes an instance of the object with the specified product key.
        /// </summary>
        /// <param name="productKey">The product key.</param>
        public LicensedProduct(string productKey)
        {
            if (string.IsNullOrEmpty(productKey))
            {
                throw new ArgumentNullException("productKey");
            }

            // Throws FormatException when the key is not valid Base64.
            byte[] data = Convert.FromBase64String(productKey);

            using (System.Security.SecureString password = new System.Security.SecureString())
            {
                // The key is loaded with an empty password and kept exportable so it can be used
                // for signing.
                X509Certificate2 certificate2 = new X509Certificate2(data, password, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);

                // parse the product name and vendor name from the certificate subject name.
                string[] values = SecurityUtils.ParseDistinguishedName(certificate2.Subject);

                for (int ii = 0; ii < values.Length; ii++)
                {
                    if (values[ii].StartsWith("CN="))
                    {
                        ProductId = values[ii].Substring(3);
                    }

                    if (values[ii].StartsWith("O="))
                    {
                        ProductVendorName = values[ii].Substring(2);
                    }
                }

                Certificate = new Certificate(certificate2);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Signs a license and packs it together with the product key.
        /// </summary>
        /// <param name="license">The license to sign.</param>
        /// <returns>The signed license.</returns>
        public EncryptedLicense EncryptLicense(ApplicationLicense license)
        {
            try
            {
                // automatically assign a Guid if not already given.
                if (String.IsNullOrEmpty(license.Guid))
                {
                    license.Guid = System.Guid.NewGuid().ToString();
                }

                // generate xml.
                MemoryStream ostrm = new MemoryStream();
                license.Serialize(ostrm);
                ostrm.ToArray();

                // sign it.
                byte[] data = ostrm.ToArray();
                SignatureData signature = SecurityUtils.Sign(Certificate.InternalCertificate, SecurityPolicies.Basic256, data);

                // append signature.
                byte[] activationKey = SecurityUtils.Concat(data, signature.Signature);

                EncryptedLicense licence = new EncryptedLicense()
                {
                    ProductId = license.ProductId,
                    ProductKey = Convert.ToBase64String(this.Certificate.GetRawData()),
                    EncryptedData = Convert.ToBase64String(activationKey)
                };

                return licence;
            }
            catch (Exception)
            {
                // Any failure, including a null license, is reported as this one exception without
                // the inner cause.
                throw new ApplicationLicenseException(this, "Could not create license.");
            }
        }

        /// <summary>
        /// Parses a license key from an XML document.
        /// </summary>
        /// <param name="licence">The encoded license.</param>
        /// <returns>The ApplicationLicense with the contained identification data.</returns>
        public ApplicationLicense ValidateLicence(string licence)
        {
            ApplicationLicense retLicense = null;

            try
            {
                byte[] activationKey = Convert.FromBase64String(licence);

                // The RSA signature is as long as the key, for example a 2048-bit key gives 256
                // bytes.
                int signatureLength = Certificate.InternalCertificate.PublicKey.Key.KeySize / 8;
                // Input shorter than the signature gives a negative length. The allocation then
                // throws, and that is reported as a verification failure.
                int dataLength = activationKey.Length - signatureLength;

                byte[] signature = new byte[signatureLength];
                byte[] data = new byte[dataLength];

                // extract actual license data.
                Buffer.BlockCopy(activationKey, dataLength, signature, 0, signatureLength);
                Buffer.BlockCopy(activationKey, 0, data, 0, dataLength);

                SignatureData signatureData = new SignatureData();

                // The algorithm field is set so that verification uses RSA with SHA-1.
                signatureData.Algorithm = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                signatureData.Signature = signature;

                // verify signature
                bool valid = SecurityUtils.Verify(Certificate.InternalCertificate, SecurityPolicies.Basic256, data, signatureData);

                if (valid)
                {
                    MemoryStream istrm = new MemoryStream(data);
                    retLicense = ApplicationLicense.Deserialize(istrm);
                    istrm.Close();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationLicenseException(this, "Could not verify license key.", e);
            }

            // A signature that fails verification leaves the result null and ends up here.
            if (retLicense == null)
            {
                throw new ApplicationLicenseException(this, "License is not valid.");
            }

            // An expired license is only logged here and is still returned; callers must check
            // ExpiryDate themselves.
            if (retLicense.ExpiryDate != DateTime.MinValue && retLicense.ExpiryDate < DateTime.UtcNow)
            {
                TraceBase<TraceStackModuleInfo>.Warning("License key has expired. Falling back to trial", new object[] { });
            }

            return retLicense;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Reveals the product's ID
        /// </summary>
        [XmlElement]
        public string ProductId
        {
            get;
            set;
        }

        /// <summary>
        /// Reveals the license's vendor name
        /// </summary>
        [XmlElement]
        public string ProductVendorName
        {
            get;
            set;
        }
        /// <summary>
        /// Reveals the product's certificate
        /// </summary>
        public ICertificate Certificate
        {
            get;
            private set;
        }
        #endregion

        #region IFormattable Members
        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            return ProductId;
        }
        #endregion


    }
}
