using System;
using System.IO;
using Examples.UaBase;
using NormeTra.UaBase;
using Xunit;

namespace Tests.UaBase
{
    public class CertificateAndLicenceTests
    {
        public CertificateAndLicenceTests()
        {
            // the test runner may load the assemblies from a copy; the generator is in the output folder.
            CertificateFactory.CertificateGeneratorPath = AppDomain.CurrentDomain.BaseDirectory;
        }

        private static string NewDirectory()
        {
            // Each test gets its own temp directory, so certificate stores and licence files are
            // never shared between tests.
            return Path.Combine(Path.GetTempPath(), "ua-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void SelfSignedCertificateIsRejectedUntilAcceptedOrTrusted()
        {
            string pki = NewDirectory();
            ICertificate certificate = CertificateVerb.Create(Path.Combine(pki, "own"), "Test Server");
            Assert.True(certificate.HasPrivateKey);
            // The application URI is built from the common name, with the space replaced by an
            // underscore.
            Assert.Equal("urn:localhost:Test_Server", certificate.ApplicationUri);
            Assert.Contains("localhost", certificate.DomainNames);

            CertificateValidator validator = CertificateVerb.NewValidator(pki);
            // A fresh self-signed certificate is not in any trusted store, so validation throws
            // BadCertificateUntrusted.
            var e = Assert.Throws<StatusException>(() => validator.Validate(certificate));
            Assert.Equal(StatusCodes.BadCertificateUntrusted, e.StatusCode.CodeBits);

            StatusCode reported = StatusCodes.Good;
            // A handler that accepts stops the throw, but it still receives the error that would
            // have been raised.
            validator.CertificateValidation += (sender, args) => { reported = args.Error; args.Accept = true; };
            validator.Validate(certificate);
            Assert.Equal(StatusCodes.BadCertificateUntrusted, reported.CodeBits);

            // Once the certificate is in the trusted store, a new validator accepts it without any
            // handler.
            using (var trusted = new DirectoryCertificateStore(Path.Combine(pki, "trusted"), true)) trusted.Add(certificate, true, false);
            CertificateVerb.NewValidator(pki).Validate(certificate);
        }

        [Fact]
        public void CertificateOfATrustedIssuerNeedsTheIssuersRevocationList()
        {
            string pki = NewDirectory();
            // The CA's private key is read from its store so that it can sign the client
            // certificate.
            ICertificate ca = CertificateFactory.CreateCertificate("Directory", Path.Combine(pki, "ca"), new CreateCertificateSettings() { CommonName = "Test CA", IsCA = true, LifetimeInMonths = 12 });
            byte[] caKey;
            using (var store = new DirectoryCertificateStore(Path.Combine(pki, "ca"), false)) caKey = File.ReadAllBytes(store.GetPrivateKeyFilePath(ca.Thumbprint));

            ICertificate certificate = CertificateFactory.CreateCertificate("Directory", Path.Combine(pki, "own"), new CreateCertificateSettings()
            {
                CommonName = "Test Client",
                ApplicationUri = "urn:localhost:Test_Client",
                DomainNames = new[] { "localhost" },
                Issuer = new CertificateKeyPair() { Certificate = ca, PrivateKey = caKey }
            });
            Assert.Equal(ca.SubjectName, certificate.IssuerName);

            // Trusting the issuer alone is not enough. Without the issuer's revocation list,
            // validation fails with RevocationUnknown.
            using (var trusted = new DirectoryCertificateStore(Path.Combine(pki, "trusted"), true)) trusted.Add(ca, true, false);
            var e = Assert.Throws<StatusException>(() => CertificateVerb.NewValidator(pki).Validate(certificate));
            Assert.Equal(StatusCodes.BadCertificateRevocationUnknown, e.StatusCode.CodeBits);
        }

        [Fact]
        public void IssuerIsSearchedInTheStoresWhenTheSuppliedChainHoldsAnotherCertificate()
        {
            string pki = NewDirectory();
            ICertificate ca = CertificateFactory.CreateCertificate("Directory", Path.Combine(pki, "ca"), new CreateCertificateSettings() { CommonName = "Test CA", IsCA = true, LifetimeInMonths = 12 });
            byte[] caKey;
            using (var store = new DirectoryCertificateStore(Path.Combine(pki, "ca"), false)) caKey = File.ReadAllBytes(store.GetPrivateKeyFilePath(ca.Thumbprint));
            ICertificate certificate = CertificateFactory.CreateCertificate("Directory", Path.Combine(pki, "own"), new CreateCertificateSettings() { CommonName = "Test Client", Issuer = new CertificateKeyPair() { Certificate = ca, PrivateKey = caKey } });
            ICertificate other = CertificateVerb.Create(Path.Combine(pki, "other"), "Other Server");

            using (var trusted = new DirectoryCertificateStore(Path.Combine(pki, "trusted"), true)) trusted.Add(ca, true, false);
            // The supplied chain holds only an unrelated certificate. The RevocationUnknown
            // result, rather than Untrusted, shows the issuer was still found in the trusted
            // store.
            var e = Assert.Throws<StatusException>(() => CertificateVerb.NewValidator(pki).Validate(certificate, new[] { other }, null, null));
            Assert.Equal(StatusCodes.BadCertificateRevocationUnknown, e.StatusCode.CodeBits);
        }

        [Fact]
        public void SavedLicenceLoadsAndValidatesAgainstItsProduct()
        {
            string dir = NewDirectory();
            string key = LicenseVerb.NewProductKey(Path.Combine(dir, "product"));
            string file = Path.Combine(dir, "license.xml");
            LicenseVerb.Save(key, "Jane Doe", file);

            EncryptedLicense loaded = ApplicationLicenseManager.LoadLicenses(file);
            ApplicationLicense license = new LicensedProduct(loaded.ProductKey).ValidateLicence(loaded.EncryptedData);
            Assert.Equal("Jane Doe", license.OwnerName);
            Assert.True(license.ServerSDK);
            Assert.False(license.IsTrial);

            byte[] data = Convert.FromBase64String(loaded.EncryptedData);
            // Flipping one bit of the encrypted data must make validation throw.
            data[10] ^= 0x01;
            Assert.Throws<ApplicationLicenseException>(() => new LicensedProduct(loaded.ProductKey).ValidateLicence(Convert.ToBase64String(data)));
            // Saving the licence to a file does not make it findable by product key.
            Assert.Null(ApplicationLicenseManager.FindLicense(key));
        }
    }
}
