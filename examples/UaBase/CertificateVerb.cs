using System;
using System.IO;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Creates a self-signed application certificate and validates it against a trust list.</summary>
    public class CertificateVerb : IVerb
    {
        public string Name { get { return "certs"; } }
        public string Usage { get { return "<pkidir> <name>   create a certificate in <pkidir>/own, validate it untrusted, accepted by the event, then trusted"; } }

        public int Run(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine(Usage); return 1; }
            ICertificate certificate = Create(Path.Combine(args[0], "own"), args[1]);
            Console.WriteLine("created " + certificate.SubjectName + " " + certificate.Thumbprint + " uri=" + certificate.ApplicationUri + " key=" + certificate.HasPrivateKey);

            CertificateValidator validator = NewValidator(args[0]);
            Console.WriteLine("untrusted: " + Check(validator, certificate));

            validator.CertificateValidation += (sender, e) => { Console.WriteLine("event: " + e.Error); e.Accept = true; };
            Console.WriteLine("accepted by the event: " + Check(validator, certificate));

            using (ICertificateStore trusted = new DirectoryCertificateStore(Path.Combine(args[0], "trusted"), true)) trusted.Add(certificate, true, false);
            Console.WriteLine("trusted: " + Check(NewValidator(args[0]), certificate));
            return 0;
        }

        /// <summary>A self-signed certificate for localhost with the URI urn:localhost:name.</summary>
        public static ICertificate Create(string storePath, string name)
        {
            CreateCertificateSettings settings = new CreateCertificateSettings()
            {
                CommonName = name,
                ApplicationUri = "urn:localhost:" + name.Replace(' ', '_'),
                DomainNames = new[] { "localhost" },
                KeySize = 2048,
                LifetimeInMonths = 12
            };

            return CertificateFactory.CreateCertificate("Directory", storePath, settings);
        }

        /// <summary>A validator with the trusted, issuer and rejected stores under the directory.</summary>
        public static CertificateValidator NewValidator(string pkiPath)
        {
            ApplicationInstance application = new ApplicationInstance()
            {
                TrustedStore = new DirectoryCertificateStore(Path.Combine(pkiPath, "trusted"), true),
                IssuerStore = new DirectoryCertificateStore(Path.Combine(pkiPath, "issuers"), true),
                RejectedStore = new DirectoryCertificateStore(Path.Combine(pkiPath, "rejected"), true)
            };

            return new CertificateValidator(application, null, null);
        }

        public static string Check(CertificateValidator validator, ICertificate certificate)
        {
            try
            {
                validator.Validate(certificate);
                return "Good";
            }
            catch (StatusException e)
            {
                return e.StatusCode.ToString();
            }
        }
    }
}
