using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The URIs of the OPC UA security policies.
    /// </summary>
    public static class SecurityPolicies
    {
        public const string None = "http://opcfoundation.org/UA/SecurityPolicy#None";
        public const string Basic128Rsa15 = "http://opcfoundation.org/UA/SecurityPolicy#Basic128Rsa15";
        public const string Basic256 = "http://opcfoundation.org/UA/SecurityPolicy#Basic256";
        public const string Basic256Sha256 = "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256";
    }

    /// <summary>
    /// A signature and the URI of the algorithm that made it (Part 4, 7.32).
    /// </summary>
    public class SignatureData : ICloneable
    {
        public string Algorithm { get; set; }

        public byte[] Signature { get; set; }

        public object Clone() { return new SignatureData() { Algorithm = Algorithm, Signature = Signature != null ? (byte[])Signature.Clone() : null }; }
    }

    /// <summary>
    /// Helpers for certificates, distinguished names, certificate stores and signatures.
    /// </summary>
    public static class SecurityUtils
    {
        #region Distinguished Names
        /// <summary>
        /// Splits a distinguished name ("CN=a, O=b" or "CN=a/O=b") into its parts ("CN=a", "O=b");
        /// quoted values may hold delimiters.
        /// </summary>
        public static string[] ParseDistinguishedName(string name)
        {
            List<string> fields = new List<string>();

            if (String.IsNullOrEmpty(name)) return fields.ToArray();

            char delimiter = name.IndexOf('/') >= 0 && name.IndexOf(',') < 0 ? '/' : ',';
            StringBuilder buffer = new StringBuilder();
            bool quoted = false;

            foreach (char ch in name)
            {
                if (ch == '"') { quoted = !quoted; continue; }

                if (ch == delimiter && !quoted)
                {
                    if (buffer.ToString().Trim().Length > 0) fields.Add(Normalize(buffer.ToString()));
                    buffer.Length = 0;
                    continue;
                }

                buffer.Append(ch);
            }

            if (buffer.ToString().Trim().Length > 0) fields.Add(Normalize(buffer.ToString()));

            return fields.ToArray();
        }

        private static string Normalize(string field)
        {
            field = field.Trim();
            int index = field.IndexOf('=');
            if (index < 0) return field;
            return field.Substring(0, index).Trim().ToUpperInvariant() + "=" + field.Substring(index + 1).Trim();
        }

        /// <summary>True if the two names have the same parts, in any order and case.</summary>
        public static bool CompareDistinguishedName(string name1, string name2)
        {
            if (String.Equals(name1, name2, StringComparison.OrdinalIgnoreCase)) return true;

            List<string> fields1 = new List<string>(ParseDistinguishedName(name1));
            List<string> fields2 = new List<string>(ParseDistinguishedName(name2));

            if (fields1.Count != fields2.Count) return false;

            fields1.Sort(StringComparer.OrdinalIgnoreCase);
            fields2.Sort(StringComparer.OrdinalIgnoreCase);

            for (int ii = 0; ii < fields1.Count; ii++)
            {
                if (!String.Equals(fields1[ii], fields2[ii], StringComparison.OrdinalIgnoreCase)) return false;
            }

            return true;
        }

        /// <summary>Writes the name with its parts joined by the delimiter.</summary>
        public static string ChangeSubjectNameDelimiter(string name, char delimiter)
        {
            if (String.IsNullOrEmpty(name)) return name;
            string[] fields = ParseDistinguishedName(name);
            StringBuilder buffer = new StringBuilder();

            foreach (string field in fields)
            {
                if (buffer.Length > 0) buffer.Append(delimiter);
                bool quote = field.IndexOf(delimiter) >= 0 || (delimiter != ',' && field.IndexOf(',') >= 0);
                int index = field.IndexOf('=');
                if (quote && index > 0) buffer.Append(field.Substring(0, index + 1)).Append('"').Append(field.Substring(index + 1)).Append('"');
                else buffer.Append(field);
            }

            return buffer.ToString();
        }
        #endregion

        #region Subject Alternative Name
        /// <summary>Returns the URI in the certificate's subject alternative name, or null.</summary>
        public static string GetApplicationUriFromCertficate(X509Certificate2 certificate)
        {
            foreach (string entry in GetAlternateNames(certificate))
            {
                if (entry.StartsWith("URI:", StringComparison.Ordinal)) return entry.Substring(4);
            }

            return null;
        }

        /// <summary>Returns the DNS names and IP addresses in the certificate's subject alternative name.</summary>
        public static IList<string> GetDomainsFromCertficate(X509Certificate2 certificate)
        {
            List<string> domains = new List<string>();

            foreach (string entry in GetAlternateNames(certificate))
            {
                if (entry.StartsWith("DNS:", StringComparison.Ordinal)) domains.Add(entry.Substring(4));
                else if (entry.StartsWith("IP:", StringComparison.Ordinal)) domains.Add(entry.Substring(3));
            }

            return domains;
        }

        /// <summary>True if the host of the URL is one of the certificate's domains.</summary>
        public static bool DoesUrlMatchCertificate(X509Certificate2 certificate, Uri endpointUrl)
        {
            if (endpointUrl == null || certificate == null) return false;

            foreach (string domain in GetDomainsFromCertficate(certificate))
            {
                if (AreDomainsEqual(endpointUrl.DnsSafeHost, domain)) return true;
            }

            return false;
        }

        /// <summary>True if the names are equal, or both name this machine (localhost, its host name or a loopback address).</summary>
        public static bool AreDomainsEqual(string domain1, string domain2)
        {
            if (String.IsNullOrEmpty(domain1) || String.IsNullOrEmpty(domain2)) return false;
            if (String.Equals(domain1, domain2, StringComparison.OrdinalIgnoreCase)) return true;
            return IsLocal(domain1) && IsLocal(domain2);
        }

        private static bool IsLocal(string domain)
        {
            if (String.Equals(domain, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(domain, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)) return true;
            IPAddress address;
            return IPAddress.TryParse(domain, out address) && IPAddress.IsLoopback(address);
        }

        /// <summary>
        /// Reads the subject alternative name extension (2.5.29.17) as "URI:...", "DNS:..." and
        /// "IP:..." entries.
        /// </summary>
        private static List<string> GetAlternateNames(X509Certificate2 certificate)
        {
            List<string> names = new List<string>();

            if (certificate == null) return names;

            foreach (X509Extension extension in certificate.Extensions)
            {
                if (extension.Oid.Value != "2.5.29.17" && extension.Oid.Value != "2.5.29.7") continue;

                byte[] data = extension.RawData;
                int offset = 0;
                int end;

                if (data.Length < 2 || data[0] != 0x30) continue;

                offset = 1;
                int length = ReadLength(data, ref offset);
                end = offset + length;

                while (offset < end && offset < data.Length)
                {
                    byte tag = data[offset++];
                    int size = ReadLength(data, ref offset);

                    switch (tag)
                    {
                        case 0x86: names.Add("URI:" + Encoding.UTF8.GetString(data, offset, size)); break;
                        case 0x82: names.Add("DNS:" + Encoding.UTF8.GetString(data, offset, size)); break;
                        case 0x87:
                        {
                            byte[] ip = new byte[size];
                            Buffer.BlockCopy(data, offset, ip, 0, size);
                            names.Add("IP:" + new IPAddress(ip).ToString());
                            break;
                        }
                    }

                    offset += size;
                }
            }

            return names;
        }

        internal static int ReadLength(byte[] data, ref int offset)
        {
            int length = data[offset++];

            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                length = 0;
                for (int ii = 0; ii < count; ii++) length = (length << 8) | data[offset++];
            }

            return length;
        }
        #endregion

        #region Stores
        /// <summary>True if the path names a Windows store ("LocalMachine\My", "CurrentUser\...").</summary>
        public static bool IsWindowStorePath(string storePath)
        {
            if (String.IsNullOrEmpty(storePath)) return false;
            return storePath.StartsWith("LocalMachine\\", StringComparison.OrdinalIgnoreCase) || storePath.StartsWith("CurrentUser\\", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Opens the store of the path: a Windows store or a directory.</summary>
        public static ICertificateStore CreateStore(string storePath)
        {
            return CreateStore(IsWindowStorePath(storePath) ? "Windows" : "Directory", storePath, false);
        }

        /// <summary>Opens a store of the type ("Windows" or "Directory") at the path.</summary>
        public static ICertificateStore CreateStore(string storeType, string storePath, bool noPrivateKeys)
        {
            if (String.Equals(storeType, "Windows", StringComparison.OrdinalIgnoreCase)) return new WindowsCertificateStore(storePath);
            return new DirectoryCertificateStore(storePath, noPrivateKeys);
        }

        /// <summary>Reads a DER certificate.</summary>
        public static ICertificate LoadCertificate(ByteString data)
        {
            return new Certificate((byte[])data);
        }

        /// <summary>Reads a chain of DER certificates written one after another.</summary>
        public static ICertificate[] LoadCertificateChain(byte[] data)
        {
            if (data == null) return null;

            List<ICertificate> chain = new List<ICertificate>();
            int offset = 0;

            while (offset < data.Length)
            {
                int start = offset;
                if (data[offset] != 0x30) break;
                offset++;
                int length = ReadLength(data, ref offset);
                int total = offset + length - start;
                byte[] certificate = new byte[total];
                Buffer.BlockCopy(data, start, certificate, 0, total);
                chain.Add(new Certificate(certificate));
                offset = start + total;
            }

            return chain.ToArray();
        }
        #endregion

        #region Signatures
        /// <summary>Signs the data with the certificate's private key: RSA-SHA256 for Basic256Sha256, RSA-SHA1 else.</summary>
        public static SignatureData Sign(X509Certificate2 certificate, string securityPolicyUri, byte[] data)
        {
            RSA rsa = certificate.GetRSAPrivateKey();
            if (rsa == null) throw new StatusException(StatusCodes.BadSecurityChecksFailed, "The certificate has no RSA private key.");

            bool sha256 = securityPolicyUri == SecurityPolicies.Basic256Sha256;

            return new SignatureData()
            {
                Algorithm = sha256 ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" : "http://www.w3.org/2000/09/xmldsig#rsa-sha1",
                Signature = rsa.SignData(data, sha256 ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
            };
        }

        /// <summary>Checks a signature with the certificate's public key.</summary>
        public static bool Verify(X509Certificate2 certificate, string securityPolicyUri, byte[] data, SignatureData signature)
        {
            if (signature == null || signature.Signature == null) return false;

            RSA rsa = certificate.GetRSAPublicKey();
            if (rsa == null) return false;

            bool sha256 = securityPolicyUri == SecurityPolicies.Basic256Sha256 || (signature.Algorithm ?? String.Empty).EndsWith("rsa-sha256", StringComparison.Ordinal);

            return rsa.VerifyData(data, signature.Signature, sha256 ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }

        /// <summary>Joins byte arrays.</summary>
        public static byte[] Concat(params byte[][] arrays)
        {
            int length = 0;
            foreach (byte[] array in arrays) if (array != null) length += array.Length;
            byte[] result = new byte[length];
            int offset = 0;
            foreach (byte[] array in arrays) if (array != null) { Buffer.BlockCopy(array, 0, result, offset, array.Length); offset += array.Length; }
            return result;
        }
        #endregion
    }
}

namespace NormeTra.UaBase
{
    /// <summary>
    /// The authority key identifier extension of a certificate (RFC 5280, 4.2.1.1): the key id and
    /// the serial number of the issuer's certificate, as hexadecimal text.
    /// </summary>
    public class X509AuthorityKeyIdentifierExtension : System.Security.Cryptography.X509Certificates.X509Extension
    {
        public X509AuthorityKeyIdentifierExtension(System.Security.Cryptography.AsnEncodedData encodedExtension, bool critical) : base(encodedExtension, critical)
        {
            byte[] data = RawData;
            int offset = 0;

            if (data.Length < 2 || data[offset++] != 0x30) return;

            int end = SecurityUtils.ReadLength(data, ref offset) + offset;

            while (offset < end)
            {
                byte tag = data[offset++];
                int length = SecurityUtils.ReadLength(data, ref offset);

                if (tag == 0x80) KeyId = ToHex(data, offset, length);
                else if (tag == 0x82) SerialNumber = ToHex(data, offset, length);

                offset += length;
            }
        }

        /// <summary>The identifier of the issuer's key; null if the extension has none.</summary>
        public string KeyId { get; private set; }

        /// <summary>The serial number of the issuer's certificate; null if the extension has none.</summary>
        public string SerialNumber { get; private set; }

        private static string ToHex(byte[] data, int offset, int length)
        {
            return System.BitConverter.ToString(data, offset, length).Replace("-", "");
        }
    }
}
