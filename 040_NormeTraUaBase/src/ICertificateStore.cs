/*
 * Defines a disposable, enumerable collection of ICertificate entries addressed mainly by
 * thumbprint, with add, find, remove, revocation check and private key file path lookup.
 */
namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;

    public interface ICertificateStore : IEnumerable<ICertificate>, System.Collections.IEnumerable, IDisposable
    {
        void Add(ICertificate certificate, bool replaceExisting, bool savePrivateKey);

        ICertificate Find(string thumbprint);

        /// <summary>
        /// Of the three Find overloads, this one also takes a subject name and whether a private
        /// key is needed.
        /// </summary>
        ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey);

        ICertificate Find(string thumbprint, bool needPrivateKey);

        string GetPrivateKeyFilePath(string thumbprint);

        /// <summary>
        /// Revocation is reported as a StatusCode and takes the issuer as well as the certificate.
        /// </summary>
        StatusCode IsRevoked(ICertificate issuer, ICertificate certificate);

        void Remove(string thumbprint);

        CertificateValidationOptions ValidationOptions { get; set; }

        string StorePath { get; }

        string StoreType { get; }
    }
}
