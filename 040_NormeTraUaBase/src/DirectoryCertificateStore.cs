using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A certificate store in a directory: "certs" holds the DER certificates, "private" the
    /// PKCS#12 files with the private keys and "crl" the revocation lists of the issuers.
    /// </summary>
    public class DirectoryCertificateStore : ICertificateStore
    {
        public DirectoryCertificateStore(string storePath, bool noPrivateKeys)
        {
            // An empty path is rejected with the same exception as null.
            if (String.IsNullOrEmpty(storePath)) throw new ArgumentNullException("storePath");
            // Backslashes become the platform separator so that Windows-style paths work
            // elsewhere. A relative path is resolved against the current directory once, at
            // construction.
            m_storePath = Path.GetFullPath(storePath.Replace('\\', Path.DirectorySeparatorChar));
            m_noPrivateKeys = noPrivateKeys;
        }

        public string StorePath { get { return m_storePath; } }

        public string StoreType { get { return "Directory"; } }

        public CertificateValidationOptions ValidationOptions { get; set; }

        private string CertsPath { get { return Path.Combine(m_storePath, "certs"); } }

        private string PrivatePath { get { return Path.Combine(m_storePath, "private"); } }

        private string CrlPath { get { return Path.Combine(m_storePath, "crl"); } }

        /// <summary>
        /// Adds a certificate as "name [thumbprint].der"; with savePrivateKey its key goes to
        /// "private" as a .pfx file without password.
        /// </summary>
        public void Add(ICertificate certificate, bool replaceExisting, bool savePrivateKey)
        {
            if (certificate == null) throw new ArgumentNullException("certificate");

            // Replacing deletes every file named with this thumbprint from "certs" and "private"
            // before the new files are written.
            if (Find(certificate.Thumbprint) != null)
            {
                if (!replaceExisting) throw new StatusException(StatusCodes.BadEntryExists, "A certificate with the thumbprint {0} is already in the store.", certificate.Thumbprint);
                Remove(certificate.Thumbprint);
            }

            // Remove and GetPrivateKeyFilePath match on the " [thumbprint]" suffix, so changing
            // this name format hides existing files from them.
            string name = FileName(certificate);
            Directory.CreateDirectory(CertsPath);
            File.WriteAllBytes(Path.Combine(CertsPath, name + ".der"), certificate.GetRawData());

            // noPrivateKeys wins over savePrivateKey, so such a store never writes a key file.
            if (savePrivateKey && certificate.HasPrivateKey && !m_noPrivateKeys)
            {
                Directory.CreateDirectory(PrivatePath);
                File.WriteAllBytes(Path.Combine(PrivatePath, name + ".pfx"), certificate.InternalCertificate.Export(X509ContentType.Pfx, String.Empty));
            }
        }

        public ICertificate Find(string thumbprint)
        {
            return Find(null, thumbprint, false);
        }

        public ICertificate Find(string thumbprint, bool needPrivateKey)
        {
            return Find(null, thumbprint, needPrivateKey);
        }

        /// <summary>
        /// Finds a certificate by thumbprint, else by subject name (a distinguished name, or a
        /// common name); with needPrivateKey only one whose private key is in the store.
        /// </summary>
        public ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey)
        {
            foreach (ICertificate certificate in this)
            {
                // A non-empty thumbprint decides alone and the subject name is ignored. A subject
                // without '=' is also compared with the common name. With both empty nothing
                // matches and null is returned.
                bool match = !String.IsNullOrEmpty(thumbprint)
                    ? String.Equals(certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)
                    : !String.IsNullOrEmpty(subjectName) && (SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName) || (subjectName.IndexOf('=') < 0 && certificate.CommonName == subjectName));

                if (!match) continue;

                // With needPrivateKey, a match without a key file is passed over and the search
                // goes on. The result is a new Certificate read from the .pfx, not the enumerated
                // one.
                if (!needPrivateKey) return certificate;

                string keyFile = GetPrivateKeyFilePath(certificate.Thumbprint);

                if (keyFile != null)
                {
                    Certificate withKey = new Certificate(File.ReadAllBytes(keyFile), null);
                    withKey.StorePath = m_storePath;
                    return withKey;
                }
            }

            return null;
        }

        /// <summary>Finds a certificate with its private key, whose file is protected by the password.</summary>
        public ICertificate Find(string subjectName, string thumbprint, string password)
        {
            // Returns null when no certificate matches or its key file is absent, which includes
            // every store created with noPrivateKeys.
            ICertificate certificate = Find(subjectName, thumbprint, false);
            string keyFile = certificate != null ? GetPrivateKeyFilePath(certificate.Thumbprint) : null;
            if (keyFile == null) return null;
            Certificate withKey = new Certificate(File.ReadAllBytes(keyFile), password);
            withKey.StorePath = m_storePath;
            return withKey;
        }

        public string GetPrivateKeyFilePath(string thumbprint)
        {
            // With noPrivateKeys, no key file is reported even when one exists on disk.
            if (m_noPrivateKeys || !Directory.Exists(PrivatePath)) return null;

            foreach (string file in Directory.GetFiles(PrivatePath, "*.pfx"))
            {
                // The first .pfx whose name ends in "[thumbprint]", ignoring case, is returned.
                if (Path.GetFileNameWithoutExtension(file).EndsWith("[" + thumbprint + "]", StringComparison.OrdinalIgnoreCase)) return file;
            }

            return null;
        }

        public void Remove(string thumbprint)
        {
            // Every file with the thumbprint suffix is deleted, whatever its extension, while
            // revocation lists stay. An unknown thumbprint changes nothing.
            foreach (string directory in new string[] { CertsPath, PrivatePath })
            {
                if (!Directory.Exists(directory)) continue;

                foreach (string file in Directory.GetFiles(directory))
                {
                    if (Path.GetFileNameWithoutExtension(file).EndsWith("[" + thumbprint + "]", StringComparison.OrdinalIgnoreCase)) File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Checks the revocation lists of the issuer: Good if a list signed by the issuer does not
        /// name the certificate, BadCertificateRevoked if one does, and
        /// BadCertificateRevocationUnknown if the store has no list of the issuer.
        /// </summary>
        public StatusCode IsRevoked(ICertificate issuer, ICertificate certificate)
        {
            if (issuer == null || certificate == null) throw new ArgumentNullException(issuer == null ? "issuer" : "certificate");

            // found means a list signed by this issuer was read. Unreadable lists and lists of
            // other issuers are ignored. The first list naming the certificate returns
            // BadCertificateRevoked at once.
            bool found = false;

            if (Directory.Exists(CrlPath))
            {
                foreach (string file in Directory.GetFiles(CrlPath, "*.crl"))
                {
                    RevocationList crl = RevocationList.Read(File.ReadAllBytes(file));

                    if (crl == null || !crl.IsIssuedBy(issuer.InternalCertificate)) continue;

                    found = true;

                    if (crl.IsRevoked(certificate.InternalCertificate)) return StatusCodes.BadCertificateRevoked;
                }
            }

            return found ? StatusCodes.Good : StatusCodes.BadCertificateRevocationUnknown;
        }

        /// <summary>
        /// Every file is read and parsed on each call, so each Find is a full scan of "certs". The
        /// list is a snapshot, and later file changes do not affect it.
        /// </summary>
        public IEnumerator<ICertificate> GetEnumerator()
        {
            List<ICertificate> certificates = new List<ICertificate>();

            if (Directory.Exists(CertsPath))
            {
                foreach (string file in Directory.GetFiles(CertsPath))
                {
                    string extension = Path.GetExtension(file).ToLowerInvariant();
                    // The extension check ignores case, so "x.DER" is read too.
                    if (extension != ".der" && extension != ".cer") continue;

                    try
                    {
                        Certificate certificate = new Certificate(File.ReadAllBytes(file));
                        certificate.StorePath = m_storePath;
                        certificates.Add(certificate);
                    }
                    catch (CryptographicException)
                    {
                        // a file that holds no certificate is not part of the store.
                    }
                }
            }

            return certificates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }

        private static string FileName(ICertificate certificate)
        {
            string name = certificate.CommonName;
            // Characters invalid in a file name on the current platform become '_'. For example, a
            // common name "a/b" gives "a_b [thumbprint]".
            foreach (char ch in Path.GetInvalidFileNameChars()) name = name.Replace(ch, '_');
            return name + " [" + certificate.Thumbprint + "]";
        }

        private string m_storePath;
        private bool m_noPrivateKeys;
    }

    /// <summary>
    /// A certificate store of the system ("LocalMachine\My", "CurrentUser\UA Applications").
    /// </summary>
    public class WindowsCertificateStore : ICertificateStore
    {
        public WindowsCertificateStore(string storePath)
        {
            m_storePath = storePath;
            // "CurrentUser\UA Applications" gives CurrentUser and "UA Applications", and a path
            // with no backslash opens "My". Any prefix other than LocalMachine means CurrentUser.
            int index = storePath.IndexOf('\\');
            m_location = storePath.StartsWith("LocalMachine", StringComparison.OrdinalIgnoreCase) ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
            m_name = index >= 0 ? storePath.Substring(index + 1) : "My";
        }

        public string StorePath { get { return m_storePath; } }

        public string StoreType { get { return "Windows"; } }

        public CertificateValidationOptions ValidationOptions { get; set; }

        public void Add(ICertificate certificate, bool replaceExisting, bool savePrivateKey)
        {
            using (X509Store store = Open(OpenFlags.ReadWrite))
            {
                // The duplicate check runs only when replaceExisting is false.
                if (!replaceExisting && store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count > 0)
                {
                    throw new StatusException(StatusCodes.BadEntryExists, "A certificate with the thumbprint {0} is already in the store.", certificate.Thumbprint);
                }

                // Without savePrivateKey, a new certificate built from the raw data is added, so
                // the key does not go into the store.
                store.Add(savePrivateKey ? certificate.InternalCertificate : new X509Certificate2(certificate.GetRawData()));
            }
        }

        public ICertificate Find(string thumbprint) { return Find(null, thumbprint, false); }

        public ICertificate Find(string thumbprint, bool needPrivateKey) { return Find(null, thumbprint, needPrivateKey); }

        public ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey)
        {
            foreach (ICertificate certificate in this)
            {
                bool match = !String.IsNullOrEmpty(thumbprint)
                    ? String.Equals(certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)
                    : !String.IsNullOrEmpty(subjectName) && (SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName) || certificate.CommonName == subjectName);

                // Unlike the directory store, a subject containing '=' is also compared with the
                // common name. A key counts whenever the certificate reports HasPrivateKey.
                if (match && (!needPrivateKey || certificate.HasPrivateKey)) return certificate;
            }

            return null;
        }

        /// <summary>A system store keeps keys itself, so there is no key file.</summary>
        public string GetPrivateKeyFilePath(string thumbprint) { return null; }

        public void Remove(string thumbprint)
        {
            using (X509Store store = Open(OpenFlags.ReadWrite))
            {
                // All certificates with the thumbprint are removed, and finding none is not an
                // error.
                foreach (X509Certificate2 certificate in store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false)) store.Remove(certificate);
            }
        }

        /// <summary>A system store has no revocation lists of its own.</summary>
        public StatusCode IsRevoked(ICertificate issuer, ICertificate certificate) { return StatusCodes.BadNotSupported; }

        public IEnumerator<ICertificate> GetEnumerator()
        {
            List<ICertificate> certificates = new List<ICertificate>();

            // The store is opened read-only and closed once its certificates are copied into the
            // list.
            using (X509Store store = Open(OpenFlags.ReadOnly))
            {
                foreach (X509Certificate2 certificate in store.Certificates) certificates.Add(new Certificate(certificate) { StorePath = m_storePath });
            }

            return certificates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }

        /// <summary>
        /// The store is returned open, and callers dispose it with using.
        /// </summary>
        private X509Store Open(OpenFlags flags)
        {
            X509Store store = new X509Store(m_name, m_location);
            store.Open(flags);
            return store;
        }

        private string m_storePath;
        private string m_name;
        private StoreLocation m_location;
    }

    /// <summary>
    /// An X.509 revocation list (RFC 5280, 5.1) read from DER: its issuer, the serial numbers it
    /// revokes and its signature.
    /// </summary>
    internal class RevocationList
    {
        /// <summary>
        /// Only the fields a revocation check needs are parsed. A wrong tag or a read past the end
        /// throws IndexOutOfRangeException, which becomes a null result, so callers must treat null
        /// as an unreadable list.
        /// </summary>
        public static RevocationList Read(byte[] data)
        {
            try
            {
                RevocationList crl = new RevocationList();
                int offset = 0;
                int end = Enter(data, ref offset, 0x30);
                // tbsStart is taken before Enter, so m_tbs keeps the tag and length bytes. The
                // signature covers that whole DER encoding, so verification fails without them.
                int tbsStart = offset;
                int tbsEnd = Enter(data, ref offset, 0x30);
                crl.m_tbs = new byte[tbsEnd - tbsStart];
                Buffer.BlockCopy(data, tbsStart, crl.m_tbs, 0, crl.m_tbs.Length);

                // The version INTEGER is optional and is skipped only when tag 0x02 is present.
                // The following Skip passes the signature algorithm inside the to-be-signed part.
                if (data[offset] == 0x02) Skip(data, ref offset);
                Skip(data, ref offset);
                // The issuer Name is copied with its tag and length so it can be compared byte for
                // byte with the issuer's SubjectName.RawData.
                int issuerStart = offset;
                Skip(data, ref offset);
                crl.m_issuer = new byte[offset - issuerStart];
                Buffer.BlockCopy(data, issuerStart, crl.m_issuer, 0, crl.m_issuer.Length);
                // This skips thisUpdate. nextUpdate is optional and is recognized by its UTCTime
                // or GeneralizedTime tag.
                Skip(data, ref offset);
                if (offset < tbsEnd && (data[offset] == 0x17 || data[offset] == 0x18)) Skip(data, ref offset);

                // The revoked list is optional. A list without it revokes nothing, but it still
                // counts as found in IsRevoked.
                if (offset < tbsEnd && data[offset] == 0x30)
                {
                    int listEnd = Enter(data, ref offset, 0x30);

                    while (offset < listEnd)
                    {
                        int entryEnd = Enter(data, ref offset, 0x30);
                        // Entry fields after the serial number are not read, because offset jumps
                        // straight to entryEnd.
                        int serialEnd = Enter(data, ref offset, 0x02);
                        byte[] serial = new byte[serialEnd - offset];
                        Buffer.BlockCopy(data, offset, serial, 0, serial.Length);
                        // Serials are kept as upper-case hex without leading zeros, the same form
                        // IsRevoked builds. For example, bytes 00 A1 2F become "00A12F" and then
                        // "A12F".
                        crl.m_serials.Add(BitConverter.ToString(serial).Replace("-", "").TrimStart('0'));
                        offset = entryEnd;
                    }
                }

                // Parsing resumes at tbsEnd whether or not a revoked list was read.
                offset = tbsEnd;
                int algorithmEnd = Enter(data, ref offset, 0x30);
                int oidEnd = Enter(data, ref offset, 0x06);
                // Only an OID of 9 content bytes ending in 11 selects SHA-256. Any other signature
                // algorithm is verified with SHA-1.
                crl.m_sha256 = oidEnd - offset == 9 && data[oidEnd - 1] == 11;
                offset = algorithmEnd;
                int signatureEnd = Enter(data, ref offset, 0x03);
                // This skips the BIT STRING's unused-bits byte, so m_signature holds only the
                // signature bytes.
                offset++;
                crl.m_signature = new byte[signatureEnd - offset];
                Buffer.BlockCopy(data, offset, crl.m_signature, 0, crl.m_signature.Length);
                return crl;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>True if the list names the issuer and its signature is the issuer's.</summary>
        public bool IsIssuedBy(X509Certificate2 issuer)
        {
            // The raw issuer name must match exactly, because no distinguished-name normalization
            // takes place. Only an RSA issuer can verify the list; any other key type yields
            // false.
            if (!TypeUtils.IsEqual(m_issuer, issuer.SubjectName.RawData)) return false;
            RSA rsa = issuer.GetRSAPublicKey();
            return rsa != null && rsa.VerifyData(m_tbs, m_signature, m_sha256 ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }

        public bool IsRevoked(X509Certificate2 certificate)
        {
            // The serial is normalized as in Read, so a serial with or without leading zeros
            // matches.
            return m_serials.Contains(certificate.SerialNumber.TrimStart('0').ToUpperInvariant());
        }

        /// <summary>
        /// Returns the offset just past the element's content and leaves offset at the start of
        /// that content.
        /// </summary>
        private static int Enter(byte[] data, ref int offset, byte tag)
        {
            if (data[offset] != tag) throw new IndexOutOfRangeException();
            offset++;
            int length = SecurityUtils.ReadLength(data, ref offset);
            return offset + length;
        }

        /// <summary>
        /// Moves past the whole element without checking its tag.
        /// </summary>
        private static void Skip(byte[] data, ref int offset)
        {
            offset++;
            int length = SecurityUtils.ReadLength(data, ref offset);
            offset += length;
        }

        private byte[] m_tbs;
        private byte[] m_issuer;
        private byte[] m_signature;
        private bool m_sha256;
        private List<string> m_serials = new List<string>();
    }
}
