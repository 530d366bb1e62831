using System;
using System.Collections.Generic;
using System.Reflection;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The status codes defined by the OPC UA specification (Part 4, 7.34 and Part 6, A.2).
    /// </summary>
    public static class StatusCodes
    {
        /// <summary>
        /// Severity-only values with no code bits. Good is zero, so a default StatusCode is Good.
        /// </summary>
        public const uint Good = 0x00000000;
        public const uint Uncertain = 0x40000000;
        public const uint Bad = 0x80000000;
        /// <summary>
        /// Every code here keeps its lower 16 flag bits zero, because GetBrowseName masks them off
        /// before the lookup. A constant with flag bits set would never be found by name.
        /// </summary>
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadInternalError = 0x80020000;
        public const uint BadOutOfMemory = 0x80030000;
        public const uint BadResourceUnavailable = 0x80040000;
        public const uint BadCommunicationError = 0x80050000;
        public const uint BadEncodingError = 0x80060000;
        public const uint BadDecodingError = 0x80070000;
        public const uint BadEncodingLimitsExceeded = 0x80080000;
        public const uint BadUnknownResponse = 0x80090000;
        public const uint BadTimeout = 0x800A0000;
        public const uint BadServiceUnsupported = 0x800B0000;
        public const uint BadShutdown = 0x800C0000;
        public const uint BadServerNotConnected = 0x800D0000;
        public const uint BadServerHalted = 0x800E0000;
        public const uint BadNothingToDo = 0x800F0000;
        public const uint BadTooManyOperations = 0x80100000;
        public const uint BadDataTypeIdUnknown = 0x80110000;
        public const uint BadCertificateInvalid = 0x80120000;
        public const uint BadSecurityChecksFailed = 0x80130000;
        public const uint BadCertificateTimeInvalid = 0x80140000;
        public const uint BadCertificateIssuerTimeInvalid = 0x80150000;
        public const uint BadCertificateHostNameInvalid = 0x80160000;
        public const uint BadCertificateUriInvalid = 0x80170000;
        public const uint BadCertificateUseNotAllowed = 0x80180000;
        public const uint BadCertificateIssuerUseNotAllowed = 0x80190000;
        public const uint BadCertificateUntrusted = 0x801A0000;
        public const uint BadCertificateRevocationUnknown = 0x801B0000;
        public const uint BadCertificateIssuerRevocationUnknown = 0x801C0000;
        public const uint BadCertificateRevoked = 0x801D0000;
        public const uint BadCertificateIssuerRevoked = 0x801E0000;
        public const uint BadUserAccessDenied = 0x801F0000;
        public const uint BadIdentityTokenInvalid = 0x80200000;
        public const uint BadIdentityTokenRejected = 0x80210000;
        public const uint BadSecureChannelIdInvalid = 0x80220000;
        public const uint BadInvalidTimestamp = 0x80230000;
        public const uint BadNonceInvalid = 0x80240000;
        public const uint BadSessionIdInvalid = 0x80250000;
        public const uint BadSessionClosed = 0x80260000;
        public const uint BadSessionNotActivated = 0x80270000;
        public const uint BadSubscriptionIdInvalid = 0x80280000;
        public const uint BadRequestHeaderInvalid = 0x802A0000;
        public const uint BadTimestampsToReturnInvalid = 0x802B0000;
        public const uint BadRequestCancelledByClient = 0x802C0000;
        public const uint BadNodeIdInvalid = 0x80330000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadIndexRangeInvalid = 0x80360000;
        public const uint BadIndexRangeNoData = 0x80370000;
        public const uint BadDataEncodingInvalid = 0x80380000;
        public const uint BadDataEncodingUnsupported = 0x80390000;
        public const uint BadNotReadable = 0x803A0000;
        public const uint BadNotWritable = 0x803B0000;
        public const uint BadOutOfRange = 0x803C0000;
        public const uint BadNotSupported = 0x803D0000;
        public const uint BadNotFound = 0x803E0000;
        public const uint BadObjectDeleted = 0x803F0000;
        public const uint BadNotImplemented = 0x80400000;
        public const uint BadSecurityModeRejected = 0x80540000;
        public const uint BadSecurityPolicyRejected = 0x80550000;
        public const uint BadTooManySessions = 0x80560000;
        public const uint BadTypeMismatch = 0x80740000;
        public const uint BadTcpServerTooBusy = 0x807D0000;
        public const uint BadTcpMessageTypeInvalid = 0x807E0000;
        public const uint BadTcpSecureChannelUnknown = 0x807F0000;
        public const uint BadTcpMessageTooLarge = 0x80800000;
        public const uint BadTcpNotEnoughResources = 0x80810000;
        public const uint BadTcpInternalError = 0x80820000;
        public const uint BadTcpEndpointUrlInvalid = 0x80830000;
        public const uint BadRequestInterrupted = 0x80840000;
        public const uint BadRequestTimeout = 0x80850000;
        public const uint BadSecureChannelClosed = 0x80860000;
        public const uint BadSecureChannelTokenUnknown = 0x80870000;
        public const uint BadSequenceNumberInvalid = 0x80880000;
        public const uint BadConfigurationError = 0x80890000;
        public const uint BadNotConnected = 0x808A0000;
        public const uint BadNoData = 0x809B0000;
        /// <summary>
        /// Where a constant sits in this list has no effect, since names are looked up by value.
        /// </summary>
        public const uint BadNoValidCertificates = 0x80590000;
        public const uint BadEntryExists = 0x80A00000;
        public const uint BadInvalidArgument = 0x80AB0000;
        public const uint BadConnectionRejected = 0x80AC0000;
        public const uint BadDisconnect = 0x80AD0000;
        public const uint BadConnectionClosed = 0x80AE0000;
        public const uint BadInvalidState = 0x80AF0000;
        public const uint BadEndOfStream = 0x80B00000;
        public const uint BadRequestTooLarge = 0x80B80000;
        public const uint BadResponseTooLarge = 0x80B90000;
        public const uint BadProtocolVersionUnsupported = 0x80BE0000;
        public const uint BadCertificateChainIncomplete = 0x810D0000;
        public const uint BadLicenseExpired = 0x810E0000;
        public const uint BadLicenseLimitsExceeded = 0x810F0000;
        public const uint BadLicenseNotAvailable = 0x81100000;

        /// <summary>
        /// Returns the symbolic name of a code (flag bits ignored), or null if it is not defined here.
        /// </summary>
        public static string GetBrowseName(uint code)
        {
            // The table is built lazily on first use, without a lock. Concurrent first calls may
            // each build one; each table is filled before it is assigned, and the last assignment
            // stays.
            if (s_names == null)
            {
                Dictionary<uint, string> names = new Dictionary<uint, string>();

                // Reflection picks up every public static field of this class, so each must be a
                // uint; any other type fails the unboxing cast below with InvalidCastException.
                // The private table is not public and so is skipped.
                foreach (FieldInfo field in typeof(StatusCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // A duplicate value overwrites the earlier entry instead of throwing. Which
                    // name survives then depends on field order, which reflection does not
                    // guarantee.
                    names[(uint)field.GetValue(null)] = field.Name;
                }

                s_names = names;
            }

            string name;
            // Flag bits are dropped, so 0x80340400 maps to BadNodeIdUnknown. A severity-only code
            // such as 0x80000000 maps to Bad.
            return s_names.TryGetValue(code & 0xFFFF0000, out name) ? name : null;
        }

        /// <summary>
        /// Stays null until the first GetBrowseName call and is never rebuilt afterwards.
        /// </summary>
        private static Dictionary<uint, string> s_names;
    }
}
