using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// What a new application or CA certificate is made of.
    /// </summary>
    public class CreateCertificateSettings
    {
        public CreateCertificateSettings()
        {
            KeySize = 2048;
            LifetimeInMonths = 60;
        }

        /// <summary>The common name (CN); taken from the subject name if empty.</summary>
        public string CommonName { get; set; }

        /// <summary>The subject name; "CN=common name/DC=first domain" if empty.</summary>
        public string SubjectName { get; set; }

        /// <summary>The application URI in the subject alternative name (not for a CA).</summary>
        public string ApplicationUri { get; set; }

        /// <summary>The host names in the subject alternative name (not for a CA).</summary>
        public IList<string> DomainNames { get; set; }

        /// <summary>The length of the RSA key in bits, a multiple of 1024.</summary>
        public ushort KeySize { get; set; }

        /// <summary>The start of the validity; now if not set.</summary>
        public DateTime StartTime { get; set; }

        public ushort LifetimeInMonths { get; set; }

        /// <summary>The size of the signature's hash in bits (160 or 256).</summary>
        public ushort HashSizeInBits { get; set; }

        /// <summary>True for a certificate authority that signs other certificates.</summary>
        public bool IsCA { get; set; }

        /// <summary>"PFX" (default) or "PEM".</summary>
        public string PrivateKeyFormat { get; set; }

        public string PrivateKeyPassword { get; set; }

        /// <summary>The CA that signs the certificate; self-signed if null and no key file is given.</summary>
        public CertificateKeyPair Issuer { get; set; }

        public string IssuerKeyFilePath { get; set; }

        public string IssuerKeyFilePassword { get; set; }
    }

    /// <summary>
    /// A certificate with its private key file as bytes.
    /// </summary>
    public class CertificateKeyPair
    {
        public ICertificate Certificate { get; set; }

        /// <summary>The private key file (PKCS#12 or PEM).</summary>
        public byte[] PrivateKey { get; set; }

        /// <summary>"PFX" or "PEM".</summary>
        public string PrivateKeyFormat { get; set; }

        public string PrivateKeyPassword { get; set; }
    }

    /// <summary>
    /// What a CA writes into a certificate it issues for a request.
    /// </summary>
    public class SignCertificateSettings
    {
        public string SubjectName { get; set; }

        public string ApplicationUri { get; set; }

        public IList<string> DomainNames { get; set; }

        public DateTime StartTime { get; set; }

        public ushort LifetimeInMonths { get; set; }

        public ushort HashSizeInBits { get; set; }
    }

    /// <summary>
    /// What a certificate signing request asks for.
    /// </summary>
    public class CreateRequestSettings
    {
        public string SubjectName { get; set; }

        public string ApplicationUri { get; set; }

        public IList<string> DomainNames { get; set; }

        public ushort HashSizeInBits { get; set; }
    }
}
