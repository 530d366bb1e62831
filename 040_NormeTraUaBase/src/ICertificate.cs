/*
 * Describes an X.509 certificate through its raw bytes, identity fields (subject, issuer, common
 * name, application URI, domain names), extensions, validity window, and key and authority flags,
 * and exposes the underlying X509Certificate2.
 */
namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificate
    {
        byte[] GetRawData();

        string ApplicationUri { get; }

        string CommonName { get; }

        IEnumerable<string> DomainNames { get; }

        X509ExtensionCollection Extensions { get; }

        bool HasPrivateKey { get; }

        X509Certificate2 InternalCertificate { get; }

        bool IsApplicationCertificate { get; }

        bool IsCertificateAuthority { get; }

        string IssuerName { get; }

        string SerialNumber { get; }

        /// <summary>
        /// StorePath and ValidationOptions are the only settable members; every other member is
        /// read-only.
        /// </summary>
        string StorePath { get; set; }

        string SubjectName { get; }

        string Thumbprint { get; }

        CertificateValidationOptions ValidationOptions { get; set; }

        System.DateTime ValidFrom { get; }

        System.DateTime ValidTo { get; }
    }
}
