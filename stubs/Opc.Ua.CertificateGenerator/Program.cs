// Stand-in for the external certificate generator program that CertificateFactory runs
// (Opc.Ua.CertificateGenerator.exe). It reads the request file named by "-f", carries out
// "-cmd issue" (a self-signed or CA-signed certificate with its RSA key, put into a directory
// store) and writes the result back into the same file ("-thumbprint ..." or "-error ...").
// The other commands of the real program are answered with "-error".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace Opc.Ua.CertificateGenerator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int index = Array.IndexOf(args, "-f");
            if (index < 0 || index + 1 >= args.Length) { Console.Error.WriteLine("usage: Opc.Ua.CertificateGenerator -f <request file>"); return 1; }

            string file = args[index + 1];
            Dictionary<string, string> request = Read(file);
            string result;

            try
            {
                string command;
                request.TryGetValue("-cmd", out command);
                result = command == "issue" ? "-thumbprint " + Issue(request) : "-error The command '" + command + "' is not supported.";
            }
            catch (Exception e)
            {
                result = "-error " + e.Message.Replace(Environment.NewLine, " ");
            }

            File.WriteAllText(file, result + Environment.NewLine);
            return 0;
        }

        /// <summary>The "-name value" lines of the request.</summary>
        private static Dictionary<string, string> Read(string file)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();

            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                if (!text.StartsWith("-")) continue;
                int space = text.IndexOf(' ');
                values[space < 0 ? text : text.Substring(0, space)] = space < 0 ? "" : text.Substring(space + 1).Trim();
            }

            return values;
        }

        private static string Get(Dictionary<string, string> request, string name, string defaultValue = null)
        {
            string value;
            return request.TryGetValue(name, out value) && value.Length > 0 ? value : defaultValue;
        }

        /// <summary>Makes the certificate and key, stores them and returns the thumbprint.</summary>
        private static string Issue(Dictionary<string, string> request)
        {
            if (Get(request, "-pem") == "true") throw new NotSupportedException("PEM keys are not supported.");

            string storePath = Get(request, "-storePath");
            if (storePath == null) throw new ArgumentException("No -storePath given.");
            storePath = storePath.Replace('\\', Path.DirectorySeparatorChar);

            string commonName = Get(request, "-applicationName");
            string subjectName = Get(request, "-subjectName") ?? "CN=" + commonName;
            bool isCA = Get(request, "-ca") == "true";
            int keySize = Int32.Parse(Get(request, "-keySize", "2048"), CultureInfo.InvariantCulture);
            int months = Int32.Parse(Get(request, "-lifetimeInMonths", "60"), CultureInfo.InvariantCulture);
            int hashSize = Int32.Parse(Get(request, "-hashSize", "256"), CultureInfo.InvariantCulture);
            string password = Get(request, "-password", "");

            DateTime start = DateTime.UtcNow.AddDays(-1);
            string startTime = Get(request, "-startTime");
            if (startTime != null) start = new DateTime(Int64.Parse(startTime, CultureInfo.InvariantCulture) + new DateTime(1601, 1, 1).Ticks, DateTimeKind.Utc);

            SecureRandom random = new SecureRandom();
            RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, keySize));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();

            X509Name subject = new X509Name(ToCommas(subjectName));
            X509Name issuer = subject;
            AsymmetricKeyParameter signingKey = pair.Private;
            X509Certificate issuerCertificate = null;

            string issuerCertificateHex = Get(request, "-issuerCertificate");
            string issuerKeyHex = Get(request, "-issuerKeyFilePath");

            if (issuerCertificateHex != null && issuerKeyHex != null)
            {
                issuerCertificate = new X509CertificateParser().ReadCertificate(FromHex(issuerCertificateHex));
                Pkcs12Store issuerStore = new Pkcs12StoreBuilder().Build();
                issuerStore.Load(new MemoryStream(FromHex(issuerKeyHex)), Get(request, "-issuerKeyPassword", "").ToCharArray());
                string alias = issuerStore.Aliases.Cast<string>().First(a => issuerStore.IsKeyEntry(a));
                signingKey = issuerStore.GetKey(alias).Key;
                issuer = issuerCertificate.SubjectDN;
            }

            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.One.ShiftLeft(127), random));
            generator.SetIssuerDN(issuer);
            generator.SetSubjectDN(subject);
            generator.SetNotBefore(start);
            generator.SetNotAfter(start.AddMonths(months));
            generator.SetPublicKey(pair.Public);
            generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(pair.Public));
            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, issuerCertificate != null ? new AuthorityKeyIdentifierStructure(issuerCertificate) : new AuthorityKeyIdentifierStructure(pair.Public));
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(isCA));

            if (isCA)
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign | KeyUsage.DigitalSignature));
            }
            else
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment | KeyUsage.DataEncipherment | KeyUsage.KeyCertSign));
                generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_serverAuth, KeyPurposeID.id_kp_clientAuth));

                List<GeneralName> names = new List<GeneralName>();
                string applicationUri = Get(request, "-applicationUri");
                if (applicationUri != null) names.Add(new GeneralName(GeneralName.UniformResourceIdentifier, applicationUri));

                foreach (string domain in (Get(request, "-domainNames", "")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    System.Net.IPAddress address;
                    names.Add(System.Net.IPAddress.TryParse(domain, out address) ? new GeneralName(GeneralName.IPAddress, domain) : new GeneralName(GeneralName.DnsName, domain));
                }

                if (names.Count > 0) generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(names.ToArray()));
            }

            X509Certificate certificate = generator.Generate(new Asn1SignatureFactory(hashSize >= 256 ? "SHA256WithRSA" : "SHA1WithRSA", signingKey, random));
            byte[] der = certificate.GetEncoded();
            string thumbprint = BitConverter.ToString(DigestUtilities.CalculateDigest("SHA1", der)).Replace("-", "");

            string name = (commonName ?? thumbprint) + " [" + thumbprint + "]";
            foreach (char ch in Path.GetInvalidFileNameChars()) name = name.Replace(ch, '_');

            Directory.CreateDirectory(Path.Combine(storePath, "certs"));
            Directory.CreateDirectory(Path.Combine(storePath, "private"));
            File.WriteAllBytes(Path.Combine(storePath, "certs", name + ".der"), der);

            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(commonName ?? "key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate) });

            using (MemoryStream pfx = new MemoryStream())
            {
                store.Save(pfx, password.ToCharArray(), random);
                File.WriteAllBytes(Path.Combine(storePath, "private", name + ".pfx"), pfx.ToArray());
            }

            return thumbprint;
        }

        /// <summary>"CN=a/DC=b" as "CN=a,DC=b" (quoted parts kept).</summary>
        private static string ToCommas(string name)
        {
            if (name.IndexOf('/') < 0) return name;
            StringBuilder buffer = new StringBuilder();
            bool quoted = false;
            foreach (char ch in name)
            {
                if (ch == '"') quoted = !quoted;
                buffer.Append(ch == '/' && !quoted ? ',' : ch);
            }
            return buffer.ToString();
        }

        private static byte[] FromHex(string text)
        {
            byte[] bytes = new byte[text.Length / 2];
            for (int ii = 0; ii < bytes.Length; ii++) bytes[ii] = Byte.Parse(text.Substring(ii * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }
    }
}
