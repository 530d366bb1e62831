namespace NormeTra.UaBase
{
    #region Using Directives

    using System;
    using System.Reflection;

    #endregion Using Directives

    /// <summary>
    /// The URIs for OPC UA profiles.
    /// </summary>
    public static class TransportProfiles
    {
        /// <summary>
        /// The URIs for the transport profiles. Obsolete. Do not use.
        /// </summary>
        private const string DoesNotMatchSpec_UaTcpTransport = "http://opcfoundation.org/UA/profiles/transport/uatcp";

        /// <summary>
        /// The URIs for the transport profiles. Obsolete. Do not use.
        /// </summary>
        private const string DoesNotMatchSpec_WsHttpXmlTransport = "http://opcfoundation.org/UA/profiles/transport/wsxml";

        /// <summary>
        /// The URIs for the transport profiles. Obsolete. Do not use.
        /// </summary>
        private const string DoesNotMatchSpec_WsHttpXmlOrBinaryTransport = "http://opcfoundation.org/UA/profiles/transport/wsxmlorbinary";

        /// <summary>
        /// The URIs for the transport profiles. Obsolete. Do not use.
        /// </summary>
        private const string DoesNotMatchSpec_WsHttpBinaryTransport = "http://opcfoundation.org/UA/profiles/transport/wsbinary";

        /// <summary>
        /// The URIs for the transport profiles.
        /// </summary>
        public const string UaTcpTransport = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";

        /// <summary>
        /// The URIs for the transport profiles.
        /// </summary>
        public const string WsHttpXmlTransport = "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml";

        /// <summary>
        /// The URIs for the transport profiles.
        /// </summary>
        public const string WsHttpXmlOrBinaryTransport = "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary";

        /// <summary>
        /// This is internal, so the public-field reflection in GetDisplayName never returns its
        /// name.
        /// </summary>
        internal const string Internal_HttpsXmlOrBinaryTransport = "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml-uabinary";

        /// <summary>
        /// The URIs for the transport profiles.
        /// </summary>
        public const string HttpsXmlTransport = "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml";

        /// <summary>
        /// The URIs for the transport profiles.
        /// </summary>
        public const string HttpsBinaryTransport = "http://opcfoundation.org/UA-Profile/Transport/https-uabinary";

        /// <summary>
        /// Converts the profile URI from obsolete URIs into ones that comply with the UA spec.
        /// </summary>
        /// <param name="profileUri">The profile URI.</param>
        public static string NormalizeUri(string profileUri)
        {
            // Null and empty input come back unchanged instead of throwing.
            if (string.IsNullOrEmpty(profileUri))
            {
                return profileUri;
            }

            // The match is exact and case-sensitive. Legacy URIs in any other casing, and the
            // legacy binary-only HTTP URI, pass through unchanged.
            switch (profileUri)
            {
                #region Compatibility

                case DoesNotMatchSpec_UaTcpTransport:
                    // The check on IncludeData avoids building the argument array when data
                    // tracing is off.
                    if (TraceBase<TraceStackModuleInfo>.IncludeData)
                    {
                        TraceBase<TraceStackModuleInfo>.Data("TransportProfiles.NormalizeUri: Convert {0} to {1}", new object[] { profileUri, UaTcpTransport });
                    }

                    return UaTcpTransport;

                case DoesNotMatchSpec_WsHttpXmlOrBinaryTransport:
                    if (TraceBase<TraceStackModuleInfo>.IncludeData)
                    {
                        TraceBase<TraceStackModuleInfo>.Data("TransportProfiles.NormalizeUri: Convert {0} to {1}", new object[] { profileUri, WsHttpXmlOrBinaryTransport });
                    }

                    return WsHttpXmlOrBinaryTransport;

                case DoesNotMatchSpec_WsHttpXmlTransport:
                    if (TraceBase<TraceStackModuleInfo>.IncludeData)
                    {
                        TraceBase<TraceStackModuleInfo>.Data("TransportProfiles.NormalizeUri: Convert {0} to {1}", new object[] { profileUri, WsHttpXmlTransport });
                    }

                    return WsHttpXmlTransport;

                    #endregion Compatibility
            }

            return profileUri;
        }

        /// <summary>
        /// Chooses the profile to use for the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>
        /// The URI of the recommended profile to use for the service.
        /// </returns>
        public static string ChooseProfile(string url)
        {
            // This throws for null or malformed strings before the Uri overload runs.
            Uri uri = new Uri(url);
            return ChooseProfile(uri);
        }

        /// <summary>
        /// Chooses the profile to use for the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>
        /// The URI of the recommended profile to use for the service.
        /// </returns>
        public static string ChooseProfile(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url), "URL cannot be null.");
            }

            switch (url.Scheme)
            {
                case "https":
                    return HttpsBinaryTransport;

                case "nosecurityhttp":
                    return HttpsBinaryTransport;

                case "opc.tcp":
                    return UaTcpTransport;
            }

            // Any other scheme, for example plain http, falls back to the SOAP/HTTP XML-or-binary
            // profile.
            return WsHttpXmlOrBinaryTransport;
        }

        /// <summary>
        /// Returns the display name for the specified capability uri.
        /// </summary>
        public static string GetDisplayName(string policyUri)
        {
            // Only public static fields are searched, so private legacy constants and the internal
            // HTTPS XML-or-binary constant are never matched.
            FieldInfo[] fields = typeof(TransportProfiles).GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (FieldInfo field in fields)
            {
                // The match is an exact string comparison. The first field whose value equals the
                // URI supplies the name, and a URI that matches no field gives null.
                if (policyUri == (string)field.GetValue(typeof(TransportProfiles)))
                {
                    return field.Name;
                }
            }

            return null;
        }
    }
}
