/*
 * Decides whether a certificate is accepted. It checks the certificate against a trusted store and
 * an issuer store, builds its issuer list from a supplied chain or from store searches, checks
 * revocation through those stores, runs a platform X509Chain with online revocation turned off,
 * and maps each chain status to a status code. The public Validate overloads all lead into the
 * four-argument Validate. That method loops over InternalValidate and the optional application URI
 * and host name checks. For a set of recoverable errors it raises CertificateValidation; if a
 * handler accepts, the failed check is switched off in per-certificate settings and validation
 * runs again. Certificates that pass are cached by thumbprint under m_lock. Rejected certificates
 * go to a rejected store that is trimmed to 100 .der files. A nested wrapper exposes the validator
 * to WCF, and the event-args class carries the context and the Accept answer back to Validate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Validates certificates with respect to a configured set of trust lists.
    /// </summary>
    public class CertificateValidator
    {
        #region Private Members

        /// <summary>
        /// 如果不信任 自定义信任许可
        /// </summary>
        private UaSchema.CertificateCheckSettings m_settings;

        /// <summary>
        /// Cache keyed by thumbprint. InternalValidate returns early only when the cached entry's
        /// raw bytes equal the presented certificate. Successful Validate calls and Accept fill it,
        /// RemoveAcceptance removes entries, and every access happens under m_lock.
        /// </summary>
        private Dictionary<string, ICertificate> m_validatedCertificates;
        /// <summary>
        /// A certificate found here with identical bytes, or any issuer found here, makes the
        /// certificate trusted. An endpoint passed to the constructor replaces this store.
        /// </summary>
        private ICertificateStore m_trustedCertificateStore;
        /// <summary>
        /// Searched for issuers only after the trusted store fails. An issuer found here helps
        /// build the chain but does not by itself make the certificate trusted.
        /// </summary>
        private ICertificateStore m_issuerCertificateStore;
        /// <summary>
        /// Always taken from the application, even when an endpoint is given. May be null, in which
        /// case rejected certificates are only logged.
        /// </summary>
        private ICertificateStore m_rejectedCertificateStore;
        /// <summary>
        /// A certificate whose raw bytes equal this one passes InternalValidate even when neither
        /// it nor any issuer is trusted. ChangeApplicationCertificate can swap it.
        /// </summary>
        private ICertificate m_applicationCertificate;
        /// <summary>
        /// Set only when an endpoint is given. It is handed to event handlers, not used for the
        /// host name check, which uses the endpointUrl argument of Validate.
        /// </summary>
        private string m_endpointUrl;
        /// <summary>
        /// Serializes the cache, the application certificate swap, the whole body of
        /// InternalValidate and writes to the rejected store.
        /// </summary>
        private object m_lock = new object();

        #endregion //Private Members

        #region Constructors

        /// <summary>
        /// Initializes the validator by extracting settings form an application instance.
        /// </summary>        
        public CertificateValidator(
            ApplicationInstance application,
            UaSchema.EndpointConfiguration endpoint,
            UaSchema.CertificateCheckSettings settings)
        {
            // Only the application is required; endpoint and settings may be null.
            if (application == null) throw new ArgumentNullException(nameof(application));

            // When null, no per-certificate overrides are looked up, and every check in Validate
            // and CheckChainStatus applies.
            m_settings = settings;
            m_validatedCertificates = new Dictionary<string, ICertificate>();
            m_trustedCertificateStore = application.TrustedStore;
            m_issuerCertificateStore = application.IssuerStore;
            m_rejectedCertificateStore = application.RejectedStore;
            m_applicationCertificate = application.ApplicationCertificate;

            // Endpoint values replace the application's trusted store, issuer store and
            // certificate as they are, null values included. The rejected store stays the
            // application's.
            if (endpoint != null)
            {
                m_endpointUrl = endpoint.EndpointUrl;
                m_trustedCertificateStore = endpoint.TrustedStore;
                m_issuerCertificateStore = endpoint.IssuerStore;
                m_applicationCertificate = endpoint.Certificate;
            }                      
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null when the validator was built without an endpoint.
        /// </summary>
        public string EndpointUrl => m_endpointUrl;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised when the certificate is being validated.
        /// </summary>
        public event CertificateValidationEventHandler CertificateValidation;

        #endregion //Public Events

        #region Internal Methods

        /// <summary>
        /// Entry point for raw platform certificates. Each certificate is wrapped before
        /// validation, and the URI and URL are passed as null, so only trust, chain and revocation
        /// checks run.
        /// </summary>
        internal virtual void Validate(
            X509Certificate2 certificate,
            X509Certificate2[] chain)
        {
            // A missing or empty chain becomes a null chain, so every issuer must be found in the
            // stores.
            if (chain == null || chain.Length == 0)
            {
                Validate(new Certificate(certificate), null, null, null);
            }
            else
            {
                // Order is kept, because GetIssuers consumes supplied entries from index 0 upward
                // as successive issuers.
                ICertificate[] certChain = new ICertificate[chain.Length];
                for (int i = 0; i < certChain.Length; i++)
                {
                    certChain[i] = new Certificate(chain[i]);
                }

                Validate(new Certificate(certificate), certChain, null, null);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Validates the certificate with the trust list providers.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        public virtual void Validate(ICertificate certificate)
        {
            // With no chain, URI or URL, both the application URI check and the host name check
            // are skipped; only InternalValidate and the event path remain.
            Validate(certificate, null, null);
        }

        /// <summary>
        /// Validates the certificate, given a URI.
        /// </summary>        
        public virtual void Validate(
            ICertificate certificate,
            string applicationUri,
            string endpointUrl)
        {
            // Forwards with a null chain, so issuers come only from the stores.
            Validate(certificate, null, applicationUri, endpointUrl);
        }

        /// <summary>
        /// Validates the certificate, given a URI.
        /// </summary>        
        public virtual void Validate(
            ICertificate certificate,
            ICertificate[] chain,
            string applicationUri,
            string endpointUrl)
        {
            // extract required fields
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            // lookup custom settings for the certificate.
            UaSchema.SingleCertificateCheckSettings settings = null;

            // Per-certificate overrides are matched by thumbprint; when there is no entry,
            // settings stays null and all checks apply.
            if (m_settings != null)
            {
                settings = m_settings.Find(certificate.Thumbprint);
            }

            // The loop runs once per accepted error. Example: a certificate that is expired and
            // has a wrong URI. Pass one throws BadCertificateTimeInvalid from InternalValidate;
            // the handler accepts and time checking is disabled. Pass two throws
            // BadCertificateUriInvalid; the handler accepts and the URI check is disabled. Pass
            // three succeeds.
            bool validated = false;

            while (!validated)
            {
                // check if the cert is already verified.
                try
                {
                    // Trust and chain errors surface before URI or host name errors, because this
                    // runs first on every pass. A cache hit only skips this call; the URI and host
                    // checks below still run on every call.
                    InternalValidate(certificate, chain, settings);

                    // Skipped when the override disables it or no expected URI is given; the
                    // comparison below is exact, case-sensitive string equality.
                    if (settings == null || !settings.DisableApplicationUriCheck)
                    {
                        if (!String.IsNullOrEmpty(applicationUri))
                        {
                            // check for matching application uri.
                            string uri = SecurityUtils.GetApplicationUriFromCertficate(certificate.InternalCertificate);

                            if (uri != applicationUri)
                            {
                                throw new StatusException(
                                    StatusCodes.BadCertificateUriInvalid,
                                    "Certificate Application URI is {0}. It does not match the expected URI.",
                                    uri,
                                    applicationUri);
                            }
                        }
                    }

                    if (settings == null || !settings.DisableDomainCheck)
                    {
                        // check for matching domain name.
                        if (!String.IsNullOrEmpty(endpointUrl))
                        {
                            // A relative or malformed endpoint URL is reported as
                            // BadCertificateHostNameInvalid. That code is offered to the handler,
                            // and accepting it disables the domain check on the next pass.
                            if (!Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
                            {
                                throw new StatusException(
                                    StatusCodes.BadCertificateHostNameInvalid,
                                    "Cannot check certificate host name because the supplied endpoint URL is invalid: {0}",
                                    endpointUrl);
                            }

                            if (!SecurityUtils.DoesUrlMatchCertificate(certificate.InternalCertificate, new Uri(endpointUrl)))
                            {
                                // The certificate's domains are read only to build the error
                                // message.
                                IList<string> hostnames = SecurityUtils.GetDomainsFromCertficate(certificate.InternalCertificate);

                                throw new StatusException(
                                    StatusCodes.BadCertificateHostNameInvalid,
                                    "Certificate domains are {0}. They do not match the expected endpoint URL {1}.",
                                    new Variant(hostnames),
                                    endpointUrl);
                            }
                        }
                    }

                    // Reached only when every enabled check on this pass has succeeded.
                    validated = true;
                }
                catch (StatusException e)
                {
                    // Only these codes are offered to the event handler. Any other code, for
                    // example a revoked certificate, BadSecurityChecksFailed or
                    // BadCertificateInvalid, is rethrown at once without raising the event and
                    // without touching the rejected store.
                    switch (e.StatusCode.CodeBits)
                    {
                        case (uint)StatusCodes.BadCertificateUriInvalid:
                        case (uint)StatusCodes.BadCertificateTimeInvalid:
                        case (uint)StatusCodes.BadCertificateIssuerTimeInvalid:
                        case (uint)StatusCodes.BadCertificateRevocationUnknown:
                        case (uint)StatusCodes.BadCertificateIssuerRevocationUnknown:
                        case (uint)StatusCodes.BadCertificateHostNameInvalid:
                        case (uint)StatusCodes.BadCertificateUseNotAllowed:
                        case (uint)StatusCodes.BadCertificateIssuerUseNotAllowed:
                        case (uint)StatusCodes.BadCertificateUntrusted:
                        case (uint)StatusCodes.BadCertificateChainIncomplete:
                            break;
                        default:
                            // Wraps the original exception, keeping its code bits.
                            throw new StatusException(e, e.StatusCode.CodeBits);
                    }

                    // report error.
                    var handler = CertificateValidation;

                    if (handler != null)
                    {
                        // Passes the constructor's endpoint URL rather than this call's
                        // endpointUrl argument. The chain array is handed over as the issuers, and
                        // it may be null.
                        var args = new CertificateValidationEventArgs(
                            m_endpointUrl,
                            m_trustedCertificateStore,
                            m_issuerCertificateStore,
                            new StatusCode(e),
                            certificate,
                            chain);

                        // With several subscribers all of them share one args object, so the last
                        // one to set Accept decides.
                        handler(this, args);

                        // Accept starts false, so a handler that does nothing leaves the
                        // certificate rejected.
                        if (args.Accept)
                        {
                            // For the six suppressible codes this returns settings with the
                            // matching check turned off. For UseNotAllowed, IssuerUseNotAllowed,
                            // Untrusted and ChainIncomplete it returns null.
                            settings = UpdateCertificateCheckSettings(certificate.Thumbprint, e.StatusCode, settings);

                            if (settings != null)
                            {
                                // Reruns the whole validation with the updated settings. The new
                                // settings live only in this call and are not written back to
                                // m_settings.
                                continue;
                            }

                            // Accepted without another pass. Every check that would have run after
                            // the failing one is skipped; for example, accepting
                            // BadCertificateUntrusted skips the chain element checks and the URI
                            // and host checks.
                            validated = true;
                        }
                    }

                    // Reached when there is no handler, the handler declined, or nothing set
                    // validated.
                    if (!validated)
                    {
                        // Serializes logging, the rejected store write and its pruning across
                        // concurrent rejections.
                        lock (m_lock)
                        {
                            TraceBase<TraceStackModuleInfo>.Error("Certificate '{0}' rejected. Reason={1}", certificate.SubjectName, e.StatusCode);
                            if (m_rejectedCertificateStore != null)
                            {
                                TraceBase<TraceStackModuleInfo>.System("Writing rejected certificate to directory: {0}", m_rejectedCertificateStore);
                                SaveCertificateInRejectedStore(certificate);
                            }
                        }
                        // The rejection is rethrown after it has been recorded.
                        throw new StatusException(e, e.StatusCode.CodeBits);
                    }
                }
            }

            // validate the client certificate.
            if (validated)
            {
                // Certificates accepted through the handler are cached too, so a later
                // InternalValidate on the same bytes returns at once.
                lock (m_lock)
                {
                    m_validatedCertificates[certificate.Thumbprint] = certificate;
                }
            }
        }

        /// <summary>
        /// Returns settings owned by this thumbprint with the check matching the status turned off.
        /// When the incoming settings are null or belong to another thumbprint, a new object is
        /// built, copying the six flags. When they already match the thumbprint, the passed object
        /// itself is changed and returned.
        /// </summary>
        private UaSchema.SingleCertificateCheckSettings UpdateCertificateCheckSettings(
            string thumbprint,
            StatusCode status,
            UaSchema.SingleCertificateCheckSettings settings)
        {
            if (settings == null || settings.Thumbprint != thumbprint)
            {
                // The clone starts with all checks enabled, unless flags are copied from the old
                // settings below.
                var cloned = new UaSchema.SingleCertificateCheckSettings
                {
                    Thumbprint = thumbprint
                };

                if (settings != null)
                {
                    cloned.DisableApplicationUriCheck = settings.DisableApplicationUriCheck;
                    cloned.DisableDomainCheck = settings.DisableDomainCheck;
                    cloned.DisableCertificateTimeInvalid = settings.DisableCertificateTimeInvalid;
                    cloned.DisableCertificateIssuerTimeInvalid = settings.DisableCertificateIssuerTimeInvalid;
                    cloned.DisableCertificateRevocationUnknown = settings.DisableCertificateRevocationUnknown;
                    cloned.DisableCertificateIssuerRevocationUnknown = settings.DisableCertificateIssuerRevocationUnknown;
                }

                settings = cloned;
            }

            // Each suppressible code maps to exactly one flag; both time codes and both revocation
            // codes are kept separate.
            switch (status.CodeBits)
            {
                case (uint)StatusCodes.BadCertificateUriInvalid:
                    {
                        settings.DisableApplicationUriCheck = true;
                        break;
                    }

                case (uint)StatusCodes.BadCertificateHostNameInvalid:
                    {
                        settings.DisableDomainCheck = true;
                        break;
                    }

                case (uint)StatusCodes.BadCertificateTimeInvalid:
                    {
                        settings.DisableCertificateTimeInvalid = true;
                        break;
                    }

                case (uint)StatusCodes.BadCertificateIssuerTimeInvalid:
                    {
                        settings.DisableCertificateIssuerTimeInvalid = true;
                        break;
                    }

                case (uint)StatusCodes.BadCertificateRevocationUnknown:
                    {
                        settings.DisableCertificateRevocationUnknown = true;
                        break;
                    }

                case (uint)StatusCodes.BadCertificateIssuerRevocationUnknown:
                    {
                        settings.DisableCertificateIssuerRevocationUnknown = true;
                        break;
                    }

                default:
                    {
                        // Any other code yields null, and any clone built above is discarded. The
                        // caller then accepts the certificate without another pass.
                        return null;
                    }
            }

            return settings;
        }

        /// <summary>
        /// 将证书并入信任列表
        /// </summary>
        /// <param name="certificate"></param>
        public void Accept(ICertificate certificate)
        {
            // Only the in-memory cache changes; no store is written. A later InternalValidate on
            // byte-identical data returns early, but the URI and host checks in Validate still
            // run.
            lock (m_lock)
            {
                m_validatedCertificates[certificate.Thumbprint] = certificate;
            }

            TraceBase<TraceStackModuleInfo>.System("Certificate has been programmatically added to the TrustList. Certificate={0}/{1}", certificate.SubjectName, certificate.Thumbprint);
        }

        /// <summary>
        /// Removes a certificate that was previously accepted.
        /// </summary>
        /// <param name="certificate"></param>
        public void RemoveAcceptance(ICertificate certificate)
        {
            lock (m_lock)
            {
                // Does nothing when the thumbprint is not cached.
                m_validatedCertificates.Remove(certificate.Thumbprint);
            }

            TraceBase<TraceStackModuleInfo>.System("Certificate has been programmatically removed from the TrustList. Certificate={0}/{1}", certificate.SubjectName, certificate.Thumbprint);
        }

        /// <summary>
        /// Changes the application certificate.
        /// </summary>
        /// <param name="certificate"></param>
        public void ChangeApplicationCertificate(ICertificate certificate)
        {
            lock (m_lock)
            {
                // Affects only later InternalValidate calls, which read this field under the same
                // lock.
                m_applicationCertificate = certificate;
            }
        }
        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Saves the certificate in the rejected store.
        /// </summary>
        /// <param name="certificate"></param>
        private void SaveCertificateInRejectedStore(ICertificate certificate)
        {
            // A failed write is logged and does not stop the pruning below.
            try
            {
                m_rejectedCertificateStore.Add(certificate, true, false);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.System(e, "Could not write certificate to directory: {0}", m_rejectedCertificateStore);
            }

            // enforce max count on the rejected directory.
            DirectoryCertificateStore store = m_rejectedCertificateStore as DirectoryCertificateStore;

            if (store != null)
            {
                // With SuppressExceptions set, an unresolvable path is expected to yield null,
                // which skips pruning.
                string directory = FilePathUtils.GetAbsoluteDirectoryPath(
                    store.StorePath,
                    new FilePathSettings
                    {
                        SuppressExceptions = true
                    });

                if (directory != null)
                {
                    FileInfo[] files = new DirectoryInfo(directory).GetFiles("*.der");

                    // Keeps at most 100 .der files; other file types are not counted. Each pass
                    // deletes the file with the earliest creation time and then rescans. Example:
                    // 103 files take three passes and end at 100.
                    while (files.Length > 100)
                    {
                        FileInfo oldest = null;

                        foreach (var file in files)
                        {
                            if (oldest == null || oldest.CreationTime > file.CreationTime)
                            {
                                oldest = file;
                            }
                        }

                        if (oldest != null)
                        {
                            try
                            {
                                oldest.Delete();
                            }
                            catch (Exception e)
                            {
                                TraceBase<TraceStackModuleInfo>.System(e, "Could not delete certificate from rejected certifiate directory: {0}", m_rejectedCertificateStore);
                                // Stops pruning on the first failed delete, so an undeletable
                                // oldest file cannot make the loop spin.
                                break;
                            }
                        }

                        // Rescanning after each delete picks up any files added in the meantime.
                        files = new DirectoryInfo(directory).GetFiles("*.der");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the trusted certificate.
        /// </summary>
        private ICertificate GetTrustedCertificate(ICertificate certificate)
        {
            string thumbPrint = certificate.Thumbprint.ToUpper(CultureInfo.InvariantCulture);

            // find certificates.
            if (m_trustedCertificateStore != null)
            {
                // Counts as explicitly trusted only when the store holds an entry with this
                // thumbprint and identical raw bytes. The presented certificate, not the store
                // copy, is returned, with the store's validation options copied onto it.
                ICertificate trustedCertificate = m_trustedCertificateStore.Find(certificate.Thumbprint);

                if (trustedCertificate != null && TypeUtils.IsEqual(trustedCertificate.GetRawData(), certificate.GetRawData()))
                {
                    certificate.ValidationOptions = m_trustedCertificateStore.ValidationOptions;
                    return certificate;
                }
            }

            // Also returned when there is no trusted store.
            return null;
        }


        /// <summary>
        /// Finds the authority key identifier extension (if any).
        /// </summary>
        private X509AuthorityKeyIdentifierExtension FindAuthorityKeyIdentifier(ICertificate certificate)
        {
            // Returns the first extension whose OID matches either value. The caller then uses its
            // KeyId and SerialNumber to narrow the issuer search.
            for (int ii = 0; ii < certificate.Extensions.Count; ii++)
            {
                X509Extension extension = certificate.Extensions[ii];

                switch (extension.Oid.Value)
                {
                    case "2.5.29.1":
                    case "2.5.29.35":
                        {
                            // Rebuilt from the raw extension, keeping its critical flag.
                            return new X509AuthorityKeyIdentifierExtension(extension, extension.Critical);
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the subject key identifier extension (if any).
        /// </summary>
        private X509SubjectKeyIdentifierExtension FindSubjectKeyIdentifierExtension(ICertificate certificate)
        {
            for (int ii = 0; ii < certificate.Extensions.Count; ii++)
            {
                // Matches only extensions already held as the typed subject key identifier class.
                // When none is found, IsIssuer skips the key id comparison.
                X509SubjectKeyIdentifierExtension extension = certificate.Extensions[ii] as X509SubjectKeyIdentifierExtension;
                if (extension != null)
                {
                    return extension;
                }
            }

            return null;
        }

        /// <summary>
        /// Does a simple test to determine if the certificate is an issuer.
        /// </summary>
        private bool IsIssuer(ICertificate certificate, string subjectName, string serialNumber, string authorityKeyId)
        {
            // A candidate passes when every rule below holds. Its basic constraints, where
            // present, must mark it as a CA; its subject must match the expected issuer name; its
            // serial number must match when one is expected; and its subject key id must match
            // when one is expected and the candidate carries the extension.
            if (certificate == null)
            {
                return false;
            }

            // check that the certificate can act as an issuer.
            X509BasicConstraintsExtension constraints = new X509BasicConstraintsExtension();

            for (int ii = 0; ii < certificate.Extensions.Count; ii++)
            {
                constraints = certificate.Extensions[ii] as X509BasicConstraintsExtension;

                // A certificate without a basic constraints extension is not ruled out here.
                if (constraints != null && !constraints.CertificateAuthority)
                {
                    return false;
                }
            }

            // check that the subject name matches.
            if (!SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName))
            {
                // Distinguished names are compared through SecurityUtils, so formatting
                // differences the helper tolerates do not matter.
                return false;
            }

            // check that the serial number matches.
            if (!String.IsNullOrEmpty(serialNumber))
            {
                // Plain string comparison, so the serial number formats from the extension and
                // from the certificate must agree exactly.
                if (certificate.SerialNumber != serialNumber)
                {
                    return false;
                }
            }

            // check that the subject key id matches.
            if (!String.IsNullOrEmpty(authorityKeyId))
            {
                X509SubjectKeyIdentifierExtension extension = FindSubjectKeyIdentifierExtension(certificate);

                if (extension != null)
                {
                    // A candidate without a subject key identifier extension still passes this
                    // step.
                    if (extension.SubjectKeyIdentifier != authorityKeyId)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns all of the issuers for the certificate.
        /// </summary>
        /// <param name="certificate">计算机证书</param>
        public List<ICertificate> GetIssuers(ICertificate certificate)
        {
            // Walks upward from the certificate, taking each issuer from the trusted store first
            // and then the issuer store, with revocation checking off. The walk stops when an
            // issuer is self-signed or no issuer is found; the result is ordered from the nearest
            // issuer to the root.
            ICertificate issuer = null;

            List<ICertificate> issuers = new List<ICertificate>();

            do
            {
                string issuerName = certificate.IssuerName;
                string authorityKeyId = null;
                string authoritySerialNumber = null;

                X509AuthorityKeyIdentifierExtension extension = FindAuthorityKeyIdentifier(certificate);
                if (extension != null)
                {
                    authorityKeyId = extension.KeyId;
                    authoritySerialNumber = extension.SerialNumber;
                }

                // Required by GetIssuer's signature; nothing is read from it afterwards.
                StatusCode revocationUnknownStatus = StatusCodes.Good;

                // find the issuer in the trusted store.
                issuer = GetIssuer(certificate, m_trustedCertificateStore, issuerName, authorityKeyId, authoritySerialNumber, false, null, ref revocationUnknownStatus);

                // find the issuer in the issuer store.
                if (issuer == null)
                {
                    issuer = GetIssuer(certificate, m_issuerCertificateStore, issuerName, authorityKeyId, authoritySerialNumber, false, null, ref revocationUnknownStatus);
                }

                if (issuer != null)
                {
                    issuers.Add(issuer);

                    // check for self signed certificate.
                    if (SecurityUtils.CompareDistinguishedName(issuer.SubjectName, issuer.IssuerName))
                    {
                        break;
                    }

                    // move to next issuer.
                    certificate = issuer;
                }
            } while (issuer != null);

            return issuers;
        }

        /// <summary>
        /// Gets all of the issuers for the certificate.
        /// </summary>
        protected bool GetIssuers(
            ICertificate certificate,
            List<ICertificate> issuers,
            ICertificate[] chain,
            int chainIndex,
            UaSchema.SingleCertificateCheckSettings settings,
            ref ICertificate firstTrustedCertificate,
            ref StatusCode revocationUnknownStatus)
        {
            // Builds the issuer list for InternalValidate, nearest issuer first. It returns true
            // when any issuer came from the trusted store and sets firstTrustedCertificate to the
            // nearest such issuer. Revocation problems found along the way accumulate in
            // revocationUnknownStatus.
            bool trusted = false;

            ICertificate issuer = null;

            do
            {
                // The current certificate is self-signed, so the walk ends. A self-signed leaf
                // therefore yields an empty list and no trust from issuers.
                if (SecurityUtils.CompareDistinguishedName(certificate.SubjectName, certificate.IssuerName))
                {
                    break;
                }

                string issuerName = certificate.IssuerName;
                string authorityKeyId = null;
                string authoritySerialNumber = null;

                X509AuthorityKeyIdentifierExtension extension = FindAuthorityKeyIdentifier(certificate);
                if (extension != null)
                {
                    authorityKeyId = extension.KeyId;
                    authoritySerialNumber = extension.SerialNumber;
                }

                // Supplied chain entries are used first, in order. When an entry is not the
                // expected issuer, chainIndex is moved past the end so this step and every later
                // one search the stores.
                issuer = null;

                // Supplied entries are tried only while chainIndex is within the array.
                if (chain != null && chain.Length > 0 && chain.Length > chainIndex)
                {
                    issuer = chain[chainIndex];

                    if (IsIssuer(issuer, issuerName, authoritySerialNumber, authorityKeyId))
                    {
                        // A supplied issuer is checked against the stores by thumbprint. If a
                        // store holds it, the store copy is returned; otherwise the supplied entry
                        // is kept and revocation is marked unknown.
                        issuer = CheckRevocationStatus(null, issuer, certificate, true, settings, ref revocationUnknownStatus);
                    }
                    else
                    {
                        // Example: with three supplied entries, a mismatch at index 1 sets
                        // chainIndex to 3, and the increment makes it 4, so no later step reads
                        // the chain again.
                        chainIndex = chain.Length;
                        issuer = null;
                    }

                    chainIndex++;
                }

                if (issuer == null)
                {
                    // find the issuer in the trusted store.
                    issuer = GetIssuer(certificate, m_trustedCertificateStore, issuerName, authorityKeyId, authoritySerialNumber, true, settings, ref revocationUnknownStatus);

                    // find the issuer in the issuer store.
                    if (issuer == null)
                    {
                        issuer = GetIssuer(certificate, m_issuerCertificateStore, issuerName, authorityKeyId, authoritySerialNumber, true, settings, ref revocationUnknownStatus);
                    }
                }

                // Trust is detected by comparing the issuer's StorePath with the trusted store's
                // path. A supplied entry that was not replaced by a store copy therefore never
                // counts as trusted.
                if (issuer != null)
                {
                    // check if issuer is explicitly trusted.
                    if (issuer.StorePath == m_trustedCertificateStore.StorePath)
                    {
                        // save the thumbprint of the first trusted certificate.
                        if (firstTrustedCertificate == null)
                        {
                            firstTrustedCertificate = issuer;
                        }

                        trusted = true;
                    }

                    // Appended in walk order, so issuers[0] is the certificate's direct issuer;
                    // InternalValidate relies on this pairing.
                    issuers.Add(issuer);

                    // move to next issuer.
                    certificate = issuer;
                }
            } while (issuer != null);

            return trusted;
        }

        /// <summary>
        /// Checks the revocation status (if required).
        /// </summary>
        private ICertificate CheckRevocationStatus(
            ICertificateStore store,
            ICertificate issuer,
            ICertificate certificate,
            bool checkRevocationStatus,
            UaSchema.SingleCertificateCheckSettings settings,
            ref StatusCode revocationUnknownStatus)
        {
            // check if the revocation list and the issuer certificates are available.
            if (String.IsNullOrEmpty(issuer.StorePath))
            {
                // load certificate with private key.
                ICertificate issuerToUse = m_trustedCertificateStore.Find(issuer.Thumbprint);

                // The issuer has no store path, as with a supplied chain entry. It is replaced by
                // the store copy found by thumbprint, trusted store first and then issuer store.
                // If neither store holds it, revocation cannot be checked.
                if (issuerToUse == null)
                {
                    issuerToUse = m_issuerCertificateStore.Find(issuer.Thumbprint);

                    if (issuerToUse == null)
                    {
                        // Only the first problem is recorded; once the status is bad, later
                        // unknown results leave it as it is.
                        if (revocationUnknownStatus.IsGood())
                        {
                            // The status names the certificate being issued: a CA certificate gets
                            // the issuer variant, and an end certificate gets the plain variant.
                            // The matching override flag suppresses it.
                            if (certificate.IsCertificateAuthority)
                            {
                                if (settings == null || !settings.DisableCertificateIssuerRevocationUnknown)
                                {
                                    revocationUnknownStatus = StatusCodes.BadCertificateIssuerRevocationUnknown;
                                }
                            }
                            else
                            {
                                if (settings == null || !settings.DisableCertificateRevocationUnknown)
                                {
                                    revocationUnknownStatus = StatusCodes.BadCertificateRevocationUnknown;
                                }
                            }
                        }

                        // Returns the supplied entry unchanged, so its empty StorePath keeps it
                        // from counting as trusted.
                        return issuer;
                    }
                }

                issuer = issuerToUse;
            }

            if (store == null)
            {
                // With no store given, the issuer's store path is opened as a directory store to
                // look up revocation.
                store = new DirectoryCertificateStore(issuer.StorePath, true);
            }

            // False for the public GetIssuers walk, which then does no revocation lookups.
            if (checkRevocationStatus)
            {
                // Asks the store for the status of the certificate under this issuer.
                StatusCode result = store.IsRevoked(issuer, certificate);

                // BadNotSupported and good results leave the accumulated status untouched.
                if (StatusCode.IsBad(result) && result != StatusCodes.BadNotSupported)
                {
                    if (result == StatusCodes.BadCertificateRevocationUnknown)
                    {
                        if (revocationUnknownStatus.IsGood())
                        {
                            if (certificate.IsCertificateAuthority)
                            {
                                if (settings == null || !settings.DisableCertificateIssuerRevocationUnknown)
                                {
                                    revocationUnknownStatus = StatusCodes.BadCertificateIssuerRevocationUnknown;
                                }
                            }
                            else
                            {
                                if (settings == null || !settings.DisableCertificateRevocationUnknown)
                                {
                                    revocationUnknownStatus = StatusCodes.BadCertificateRevocationUnknown;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other bad result, such as a revoked certificate, overwrites the
                        // accumulated status even when an unknown status was recorded earlier, so
                        // a revocation is not hidden by an earlier unknown.
                        revocationUnknownStatus = result;
                    }
                }
            }

            return issuer;
        }

        /// <summary>
        /// Gets the issuer certificate.
        /// </summary>
        private ICertificate GetIssuer(
            ICertificate target,
            ICertificateStore storeToSearch,
            string expectedSubjectName,
            string expectedKeyId,
            string exceptedSerialNumber,
            bool checkRevocationStatus,
            UaSchema.SingleCertificateCheckSettings settings,
            ref StatusCode revocationUnknownStatus)
        {
            // search for the issuer in the trusted list.
            if (storeToSearch != null)
            {
                // The first certificate in enumeration order that passes IsIssuer is used; later
                // matches are never considered.
                foreach (var certificate in storeToSearch)
                {
                    if (certificate != null && IsIssuer(certificate, expectedSubjectName, exceptedSerialNumber, expectedKeyId))
                    {
                        return CheckRevocationStatus(storeToSearch, certificate, target, checkRevocationStatus, settings, ref revocationUnknownStatus);
                    }
                }
            }

            // Also returned for a null store, which lets callers fall through to the next store.
            return null;
        }

        /// <summary>
        /// Does the actual validation.
        /// </summary>
        /// <param name="certificate">Base Certificate</param>
        /// <param name="certificateChain">Certificate chain</param>
        /// <param name="settings">自定义许可证书验证配置</param>
        protected virtual void InternalValidate(
            ICertificate certificate,
            ICertificate[] certificateChain,
            UaSchema.SingleCertificateCheckSettings settings)
        {
            ICertificate certificateInIdentity;

            // The entire validation runs under the lock, so concurrent calls are serialized. The
            // event handler runs outside it, in Validate's catch block.
            lock (m_lock)
            {
                // check if the certificate has already been validated previously and has not changed.
                m_validatedCertificates.TryGetValue(certificate.Thumbprint, out var firstCertificate);

                // A thumbprint hit with different bytes does not count and falls through to full
                // validation.
                if (firstCertificate != null && TypeUtils.IsEqual(firstCertificate.GetRawData(), certificate.GetRawData()))
                {
                    TraceBase<TraceStackModuleInfo>.System(
                        "Certificate is trusted because it was previously verified. Certificate={0}/{1}",
                        certificate.SubjectName,
                        certificate.Thumbprint);
                    return;
                }

                // verify that the certificate has not be revoked or tampered with.             
                certificateInIdentity = GetTrustedCertificate(certificate);

                // check if the issuer has been explicitly distrusted.
                // The chain building will not find these certificates
                if (certificateInIdentity != null && (certificateInIdentity.ValidationOptions & CertificateValidationOptions.TreatAsInvalid) != 0)
                {
                    // An explicitly trusted entry whose store options include TreatAsInvalid is
                    // rejected. Validate does not offer this code to the handler, so it cannot be
                    // accepted.
                    throw new StatusException(
                        StatusCodes.BadCertificateInvalid,
                        "Certificate is not valid.\r\nSubjectName: {0}\r\nIssuerName: {1}",
                        certificate.SubjectName,
                        certificate.IssuerName);
                }

                // find all of the issuers in the explicitly trusted store.
                List<ICertificate> issuers = new List<ICertificate>();

                // check if we have found any actual Issuers from the trusted store.
                ICertificate issuer = null;

                // Collects revocation problems found while the issuer list is built and is checked
                // twice below: revocations now, unknown statuses at the very end.
                StatusCode revocationUnknownStatus = StatusCodes.Good;

                // build the issuer list.
                bool isIssuerTrusted = GetIssuers(certificate, issuers, certificateChain, 0, settings, ref issuer, ref revocationUnknownStatus);

                // A revoked certificate or issuer fails immediately. If neither the certificate
                // nor any issuer is trusted, the code becomes BadSecurityChecksFailed. None of
                // these codes is offered to the event handler.
                if (revocationUnknownStatus == StatusCodes.BadCertificateRevoked ||
                    revocationUnknownStatus == StatusCodes.BadCertificateIssuerRevoked)
                {
                    if (certificateInIdentity == null && !isIssuerTrusted)
                    {
                        revocationUnknownStatus = StatusCodes.BadSecurityChecksFailed;
                    }

                    throw new StatusException(
                        revocationUnknownStatus.Code,
                        "Certificate is not trusted AND revoked. SubjectName={0} Thumbprint={1}",
                        certificate.SubjectName,
                        certificate.Thumbprint);
                }

                // initialize verification.
                X509ChainPolicy policy = new X509ChainPolicy();
                // Has no effect while RevocationMode is NoCheck; revocation is handled through the
                // stores in CheckRevocationStatus.
                policy.RevocationFlag = X509RevocationFlag.EntireChain;
                policy.RevocationMode = X509RevocationMode.NoCheck;
                // Starts strict; ignore flags are added below only for issuers that request it.
                policy.VerificationFlags = X509VerificationFlags.NoFlag;

                // add issuers to chain.
                foreach (var issuerCert in issuers)
                {
                    // The flags are OR'd into one shared policy, so a single issuer with this
                    // option relaxes revocation-unknown checking for the whole chain build.
                    if ((issuerCert.ValidationOptions & CertificateValidationOptions.SuppressRevocationStatusUnknown) != 0)
                    {
                        policy.VerificationFlags |= X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown;
                        policy.VerificationFlags |= X509VerificationFlags.IgnoreCtlSignerRevocationUnknown;
                        policy.VerificationFlags |= X509VerificationFlags.IgnoreEndRevocationUnknown;
                        policy.VerificationFlags |= X509VerificationFlags.IgnoreRootRevocationUnknown;
                    }

                    // CheckRevocationStatus call ensures File Access Error won't occur
                    policy.RevocationMode = X509RevocationMode.NoCheck;
                    // Issuers go into ExtraStore so that Build can link the chain without relying
                    // on the platform's own stores.
                    policy.ExtraStore.Add(issuerCert.InternalCertificate);
                }

                // verify the certificate.
                X509Chain chain = new X509Chain();

                chain.ChainPolicy = policy;
                // The Boolean result of Build is not used; problems are read from ChainStatus and
                // the per-element statuses.
                chain.Build(certificate.InternalCertificate);

                foreach (var element in chain.ChainStatus)
                {
                    // Any partial-chain status fails with BadCertificateChainIncomplete, which the
                    // event handler may accept.
                    if (element.Status == X509ChainStatusFlags.PartialChain)
                    {
                        throw new StatusException(StatusCodes.BadCertificateChainIncomplete, "Cannot validate certificate because the chain is not available.");
                    }
                }

                // check the cert itself.
                ICertificate target = certificateInIdentity;

                // The target starts as the presented certificate, carrying the trusted store's
                // options when it matched there, and is checked as element 0.
                if (target == null)
                {
                    target = certificate;
                }

                // Neither the certificate nor an issuer is trusted. Only a byte-identical copy of
                // the application certificate still passes. Because this runs before the
                // per-element checks, an untrusted certificate that is also expired reports
                // BadCertificateUntrusted first.
                if (certificateInIdentity == null && !isIssuerTrusted)
                {
                    if (m_applicationCertificate == null || !TypeUtils.IsEqual(m_applicationCertificate.GetRawData(), certificate.GetRawData()))
                    {
                        throw new StatusException(
                            StatusCodes.BadCertificateUntrusted,
                            "Certificate is not trusted. SubjectName={0} Thumbprint={1}",
                            certificate.SubjectName,
                            certificate.Thumbprint);
                    }
                }
                else if (certificateInIdentity != null)
                {
                    TraceBase<TraceStackModuleInfo>.System(
                        "Certificate is Trusted explicitly. Certificate={0}/{1}",
                        certificateInIdentity.SubjectName,
                        certificateInIdentity.Thumbprint);
                }
                else if (issuer != null)
                {
                    TraceBase<TraceStackModuleInfo>.System(
                        "Certificate chain is Trusted. Issuer={0}/{1}.",
                        issuer.SubjectName,
                        issuer.Thumbprint);
                }

                // check the entire chain.
                for (int ii = 0; ii < chain.ChainElements.Count; ii++)
                {
                    X509ChainElement element = chain.ChainElements[ii];

                    ICertificate currentIssuer = null;

                    if (ii < issuers.Count)
                    {
                        currentIssuer = issuers[ii];
                    }

                    // check status for each certificate in the chain.
                    foreach (var status in element.ChainElementStatus)
                    {
                        // Elements after the first are judged as issuers, which selects the issuer
                        // variants of the status codes.
                        StatusCode statusCode = CheckChainStatus(status, target, currentIssuer, ii != 0, settings);

                        if (StatusCode.IsBad(statusCode))
                        {
                            // The first bad status on any element ends validation.
                            throw new StatusException(statusCode);
                        }
                    }

                    if (currentIssuer != null)
                    {
                        // Moves the target up one level; when the issuer list is shorter than the
                        // chain, the target stays on the last issuer.
                        target = currentIssuer;
                    }
                }

                // throw a service result if a bad result found.
                if (revocationUnknownStatus.IsBad())
                {
                    // Raised last, so usage, time and other chain errors take precedence.
                    // Accepting one of the unknown codes sets the matching override, and the next
                    // pass does not record it again.
                    throw new StatusException(revocationUnknownStatus);
                }
            }
        }

        /// <summary>
        /// Gets the channel validator.
        /// </summary>
        public X509CertificateValidator GetChannelValidator()
        {
            // A new wrapper is built on each call. It validates without a chain, URI or host name,
            // but the CertificateValidation event still applies.
            return new WcfValidatorWrapper(this);
        }
        #endregion //Private Methods

        #region Static Methods

        /// <summary>
        /// Checks the status for the certificate in trust list.
        /// </summary>
        /// <param name="status">X509 Chain Status</param>>
        /// <param name="id">计算机证书</param>
        /// <param name="issuer">父级证书</param>
        /// <param name="isIssuer"></param>
        /// <param name="settings">自定义信任证书</param>
        private static StatusCode CheckChainStatus(
            X509ChainStatus status,
            ICertificate id,
            ICertificate issuer,
            bool isIssuer,
            UaSchema.SingleCertificateCheckSettings settings)
        {
            // Maps one status entry to a code, compared as a whole value. isIssuer chooses between
            // the certificate and issuer variants, and settings or validation options can turn
            // some statuses into Good.
            switch (status.Status)
            {
                //证书用法无效错误
                case X509ChainStatusFlags.NotValidForUsage:
                    return new StatusCode(
                        isIssuer ? StatusCodes.BadCertificateIssuerUseNotAllowed : StatusCodes.BadCertificateUseNotAllowed,
                        "Certificate may not be used as an application instance certificate. {0}: {1}",
                        status.Status,
                        status.StatusInformation);

                //证书吊销状态未知时错误
                case X509ChainStatusFlags.RevocationStatusUnknown:
                    {
                        // looks case the status unknown errors which should always be flagged.
                        if (issuer != null && (issuer.ValidationOptions & CertificateValidationOptions.SuppressRevocationStatusUnknown) != 0)
                        {
                            // The issuer's options suppress revocation-unknown for the certificate
                            // it issued.
                            return StatusCodes.Good;
                        }

                        // check for self signed certificates.
                        if (SecurityUtils.CompareDistinguishedName(id.IssuerName, id.SubjectName))
                        {
                            // Unknown revocation is never reported for a self-signed certificate.
                            return StatusCodes.Good;
                        }

                        if (settings != null)
                        {
                            // The && operators bind tighter than ||, so issuers are tested against
                            // the issuer flag and end certificates against the certificate flag.
                            if (isIssuer && settings.DisableCertificateIssuerRevocationUnknown ||
                                (!isIssuer && settings.DisableCertificateRevocationUnknown))
                            {
                                return StatusCodes.Good;
                            }
                        }

                        return new StatusCode(
                            isIssuer ? StatusCodes.BadCertificateIssuerRevocationUnknown : StatusCodes.BadCertificateRevocationUnknown,
                            "Certificate revocation status cannot be verified. {0}: {1}",
                            status.Status,
                            status.StatusInformation);
                    }

                case X509ChainStatusFlags.Revoked:
                    {
                        return new StatusCode(
                            isIssuer ? StatusCodes.BadCertificateIssuerRevoked : StatusCodes.BadCertificateRevoked,
                            "Certificate has been revoked. {0}: {1}",
                            status.Status,
                            status.StatusInformation);
                    }

                case X509ChainStatusFlags.NotTimeNested:
                    {
                        // Reported as an issuer time error whatever isIssuer is, and suppressed
                        // either by the certificate's expiry option or by the issuer time
                        // override.
                        if ((id != null && (id.ValidationOptions & CertificateValidationOptions.SuppressCertificateExpired) != 0) ||
                            (settings != null && settings.DisableCertificateIssuerTimeInvalid))
                        {
                            return StatusCodes.Good;
                        }

                        return new StatusCode(StatusCodes.BadCertificateIssuerTimeInvalid, "Certificate issuer validatity time does not overhas is expired or not yet valid. {0}: {1}", status.Status, status.StatusInformation);
                    }

                case X509ChainStatusFlags.NotTimeValid:
                    {
                        // Check if the application is suppressing certificate expired checking
                        if ((id != null && (id.ValidationOptions & CertificateValidationOptions.SuppressCertificateExpired) != 0) ||
                            (settings != null &&
                             ((isIssuer && settings.DisableCertificateIssuerTimeInvalid) ||
                              (!isIssuer && settings.DisableCertificateTimeInvalid))))
                        {
                            return StatusCodes.Good;
                        }

                        return new StatusCode(
                            isIssuer ? StatusCodes.BadCertificateIssuerTimeInvalid : StatusCodes.BadCertificateTimeInvalid,
                            "Certificate has is expired or not yet valid. {0}: {1}",
                            status.Status,
                            status.StatusInformation);
                    }

                case X509ChainStatusFlags.NoError:
                case X509ChainStatusFlags.UntrustedRoot:
                case X509ChainStatusFlags.InvalidBasicConstraints:
                case X509ChainStatusFlags.PartialChain:
                case X509ChainStatusFlags.OfflineRevocation:
                    {
                        // These statuses are not treated as errors. Trust has already been decided
                        // by the store lookups above, and partial chains were rejected before the
                        // element loop.
                        return StatusCodes.Good;
                    }

                default:
                    {
                        // Any other status becomes BadCertificateInvalid, which Validate does not
                        // offer to the handler.
                        return new StatusCode(
                            StatusCodes.BadCertificateInvalid,
                            "Certificate validation failed. {0}: {1}",
                            status.Status,
                            status.StatusInformation);
                    }
            }
        }
        #endregion

        #region WcfValidatorWrapper Class

        /// <summary>
        /// Adapts the validator to WCF's X509CertificateValidator, so a channel can call it as its
        /// certificate validator.
        /// </summary>
        private class WcfValidatorWrapper : X509CertificateValidator
        {
            public WcfValidatorWrapper(CertificateValidator validator)
            {
                m_validator = validator;
            }

            public override void Validate(X509Certificate2 certificate)
            {
                try
                {
                    // Uses the single-argument overload: no chain, URI or host checks, but the
                    // event handler and the rejected store still apply.
                    m_validator.Validate(new Certificate(certificate));
                }
                catch (Exception e)
                {
                    // Every failure, StatusException included, becomes a
                    // SecurityTokenValidationException with the original kept as the inner
                    // exception.
                    throw new SecurityTokenValidationException("Could not validate certificate.", e);
                }
            }

            private CertificateValidator m_validator;
        }
        #endregion //WcfValidatorWrapper Class
    }

    /// <summary>
    /// Contains event argument for certificate validation event.
    /// 证书验证流事件
    /// </summary>
    public class CertificateValidationEventArgs : EventArgs
    {
        /// <summary>
        /// Built only inside this assembly, by Validate. The issuers argument receives the chain
        /// array as it is and may be null.
        /// </summary>
        internal CertificateValidationEventArgs(
            string endpointUrl,
            ICertificateStore trustedStore,
            ICertificateStore issuerStore,
            StatusCode error,
            ICertificate certificate,
            params ICertificate[] issuers)
        {
            m_endpointUrl = endpointUrl;
            m_trustedStore = trustedStore;
            m_issuerStore = issuerStore;
            m_error = error;
            m_certificate = certificate;
            // Keeps the caller's array reference rather than a copy.
            m_issuers = issuers;
        }

        /// <summary>
        /// Gets the error.
        /// 获取错误
        /// </summary>
        public StatusCode Error => m_error;

        /// <summary>
        /// Gets the certificate being validated.
        /// </summary>
        public ICertificate Certificate => m_certificate;

        /// <summary>
        /// Gets the issuers.
        /// </summary>
        public ICertificate[] Issuers => m_issuers;

        /// <summary>
        /// Gets the endpointUrl.
        /// </summary>
        public string EndpointUrl => m_endpointUrl;

        /// <summary>
        /// Gets the trusted store.
        /// </summary>
        public ICertificateStore TrustedStore => m_trustedStore;

        /// <summary>
        /// Gets the issuer store.
        /// </summary>
        public ICertificateStore IssuerStore => m_issuerStore;

        /// <summary>
        /// Gets or sets a value indicating whether the certificate is accepted.
        /// 是否信任这份证书
        /// </summary>
        public bool Accept
        {
            // Validate reads this after all subscribers have returned.
            get => m_accept;
            set => m_accept = value;
        }

        private StatusCode m_error;
        private ICertificate m_certificate;
        private ICertificate[] m_issuers;
        private string m_endpointUrl;
        private ICertificateStore m_trustedStore;
        private ICertificateStore m_issuerStore;
        /// <summary>
        /// Defaults to false, meaning rejection unless a handler sets it.
        /// </summary>
        private bool m_accept;
    }
}
