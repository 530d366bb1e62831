namespace NormeTra.UaBase
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography;
    using System.Text;

    #endregion Using Directives

    /// <summary>
    /// A wrapper for an X509 certificate.
    /// </summary>
    public class Certificate : ICertificate, IFormattable
    {
        private X509Certificate2 m_certificate;

        private string m_commonName;

        #region Constructors, Destructor, Initialization

        /// <summary>
        /// Creates a certificate from an PKCS12 file on disk.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public Certificate(string fileName)
        {
            m_certificate = new X509Certificate2(fileName);
        }

        /// <summary>
        /// Creates a certificate from an PKCS12 byte array.
        /// </summary>
        /// <param name="privateKey">The private key.</param>
        /// <param name="password">The password.</param>
        public Certificate(byte[] privateKey, string password)
        {
            // An empty or null password is passed on as an empty string, never as null.
            m_certificate = new X509Certificate2(privateKey, FormatPassword(password), X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Creates a certificate from an PKCS12 file on disk.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="password">The password.</param>
        public Certificate(string fileName, string password)
        {
            m_certificate = new X509Certificate2(fileName, FormatPassword(password), X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Creates a certificate from an X509 byte array.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        public Certificate(byte[] bytes)
        {
            m_certificate = new X509Certificate2(bytes);
        }

        /// <summary>
        /// Creates a certificate from an existing X509Certificate2 object.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        public Certificate(X509Certificate2 certificate)
        {
            // A null argument still yields a usable wrapper around an empty certificate, so the
            // properties do not throw on a null field.
            if (certificate != null)
            {
                m_certificate = certificate;
                return;
            }

            m_certificate = new X509Certificate2();
        }

        /// <summary>
        /// Creates a certificate from an unmanaged handle. Do not call otherwise.
        /// </summary>
        /// <param name="handle">The handle.</param>
        internal Certificate(IntPtr handle)
        {
            m_certificate = new X509Certificate2(handle);
        }

#pragma warning disable 1591
        /// <summary>
        /// This leaves the certificate field null, so the properties that read it will fail on an
        /// instance built this way.
        /// </summary>
        private Certificate()
#pragma warning restore 1591
        {
        }

        #endregion Constructors, Destructor, Initialization

        #region Public Properties

        /// <summary>
        /// Gets the X509Certificate's commonName.
        /// </summary>
        public string CommonName
        {
            get
            {
                // The name is computed once and cached. Because "(unknown)" is not empty, a
                // subject without a CN is also parsed only once.
                if (string.IsNullOrEmpty(m_commonName))
                {
                    m_commonName = "(unknown)";

                    foreach (var value in SecurityUtils.ParseDistinguishedName(m_certificate.Subject))
                    {
                        // The prefix match ignores case, and only the first CN component is used.
                        // For example, "CN=Server, O=Plant" yields "Server".
                        if (value.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                        {
                            m_commonName = value.Substring(3);
                            break;
                        }
                    }
                }

                return m_commonName;
            }
        }

        /// <summary>
        /// Gets the Thumbprint of the X509Certificate.
        /// </summary>
        public string Thumbprint => m_certificate.Thumbprint;

        /// <summary>
        /// Gets the subject name.
        /// </summary>
        public string SubjectName => m_certificate.Subject;

        /// <summary>
        /// Gets the issuer name.
        /// </summary>
        public string IssuerName => m_certificate.Issuer;

        /// <summary>
        /// Gets the valid until time.
        /// </summary>
        public DateTime ValidTo => m_certificate.NotAfter;

        /// <summary>
        /// Gets the valid from time.
        /// </summary>
        public DateTime ValidFrom => m_certificate.NotBefore;

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber => m_certificate.SerialNumber;

        /// <summary>
        /// Gets a value indicating whether this instance has a private key.
        /// </summary>
        public bool HasPrivateKey => m_certificate.HasPrivateKey;

        /// <summary>
        /// Gets a value indicating whether this instance is certificate authority (CA).
        /// </summary>
        public bool IsCertificateAuthority
        {
            get
            {
                // Only the first basic constraints extension decides the result. If there is no
                // such extension, the certificate is not a CA.
                var extension = m_certificate.Extensions.GetEnumerator();

                while (extension.MoveNext())
                {
                    X509BasicConstraintsExtension ex = extension.Current as X509BasicConstraintsExtension;

                    if (ex != null)
                    {
                        // A certificate that carries an application URI is never reported as a CA,
                        // even when its CA flag is set.
                        return ex.CertificateAuthority && !IsApplicationCertificate;
                        // A certificate with a property "Certificate Authority" = True generally is a CA.
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is application certificate.
        /// </summary>
        public bool IsApplicationCertificate => !string.IsNullOrEmpty(SecurityUtils.GetApplicationUriFromCertficate(m_certificate));

        /// <summary>
        /// Gets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public X509ExtensionCollection Extensions => m_certificate.Extensions;

        /// <summary>
        /// Gets the application URI.
        /// </summary>
        public string ApplicationUri => SecurityUtils.GetApplicationUriFromCertficate(m_certificate);

        /// <summary>
        /// Gets the domain names.
        /// </summary>
        public IEnumerable<string> DomainNames => SecurityUtils.GetDomainsFromCertficate(m_certificate);

        /// <summary>
        /// Gets the raw data of the certificate.
        /// </summary>
        public byte[] GetRawData()
        {
            return m_certificate.GetRawCertData();
        }

        /// <summary>
        /// Gets or sets the store path (no store type).
        /// </summary>
        /// <value>The store path.</value>
        public string StorePath { get; set; }

        /// <summary>
        /// Gets or sets the validation options.
        /// </summary>
        /// <value>The validation options.</value>
        public CertificateValidationOptions ValidationOptions { get; set; }

        /// <summary>
        /// Gets the raw certificate wrapper.
        /// </summary>
        /// <value>The X.509 certificate2.</value>
        public X509Certificate2 InternalCertificate => m_certificate;

        #endregion Public Properties

        #region Public Cast Operators

#pragma warning disable 1591

        /// <summary>
        /// Performs an explicit conversion from <see cref="Certificate"/> to <see cref="X509Certificate2"/>.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator X509Certificate2(Certificate certificate)
        {
            // A null wrapper converts to null instead of throwing.
            if (certificate != null)
            {
                return certificate.m_certificate;
            }

            return null;
        }
        #endregion Public Cast Operators

#pragma warning restore 1591

        #region Private Methods

        private static string FormatPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            return password;
        }

        #endregion Private Methods

        /// <summary>
        /// Loads the private key from the specified certificate file.
        /// </summary>
        /// <param name="filePath">The certificate file.</param>
        /// <param name="password">The password.</param>
        public static Certificate LoadPrivateKey(string filePath, string password)
        {
            lock (s_certificates)
            {
                // The file is always opened with machine key storage and export rights before the
                // cache is checked, because the cache is keyed by the thumbprint, which is only
                // known once the certificate has been read.
                var cert = new X509Certificate2(filePath, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                Certificate certificate = null;

                // A hit returns the instance cached by an earlier call, so repeated loads of the
                // same certificate share one wrapper.
                if (s_certificates.TryGetValue(cert.Thumbprint, out certificate))
                {
                    return certificate;
                }

                // The machine key container file name is derived from the RSA provider, so this
                // path assumes the private key is held by an RSACryptoServiceProvider.
                var csp = cert.PrivateKey as RSACryptoServiceProvider;
                if (csp == null)
                {
                    return new Certificate(cert);
                }
                var location = new StringBuilder();
                // This builds the machine key folder under the common application data folder. The
                // container's unique name is appended to it to give the file that holds the
                // persisted key.
                location.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                location.Append(@"\Microsoft\Crypto\RSA\MachineKeys\");
                var privateKeyFilePath = location + csp.CspKeyContainerInfo.UniqueKeyContainerName;

                // When no key file exists, the key is exported to PFX with an empty password and
                // imported again as a machine key set. Only the certificate built this way is
                // added to the cache.
                if (!File.Exists(privateKeyFilePath))
                {
                    var privateKey = cert.Export(X509ContentType.Pfx, string.Empty);
                    certificate = new Certificate(new X509Certificate2(privateKey, string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
                    // The index setter replaces any entry with the same thumbprint instead of
                    // throwing on a duplicate.
                    s_certificates[cert.Thumbprint] = certificate;
                    return certificate;
                }

                // When the key file already exists, the loaded certificate is wrapped and returned
                // without being cached, so each such call gives a new wrapper.
                return new Certificate(cert);
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

#pragma warning disable 1591
        public string ToString(string format, IFormatProvider formatProvider)
#pragma warning restore 1591
        {
            // The subject name is preferred, and the thumbprint is used only when the subject is
            // null. The format and provider arguments are not used.
            string result = SubjectName;

            if (result != null)
            {
                return result;
            }

            return Thumbprint;
        }



        /// <summary>
        /// This cache is shared by all callers and is accessed only inside the lock in
        /// LoadPrivateKey. Its entries are never removed.
        /// </summary>
        private static Dictionary<string, Certificate> s_certificates = new Dictionary<string, Certificate>();
    }
}
