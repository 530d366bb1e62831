namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;


/// <summary>
/// Thrown when a connection can not be established due to unknown server certificate validation
/// </summary>
public class OpcServerNotTrustedException : OpcException
{
    /// <summary>
    /// Intitates a new instance of an <see cref="OpcServerNotTrustedException"/>
    /// </summary>
    /// <param name="OpcAddress">specifies the opc address</param>
    /// <param name="inner">inner exception</param>
    public OpcServerNotTrustedException(OpcUaAddress OpcAddress, bool LocalServer, AmsNetId AmsNetId, string CommonName, string ThumbPrint, string ValidFrom, string ValidTo, Exception inner)
        :base(Resource.OpcServerNotTrustedException_OpcServerNotTrustedException_Opc_Credentials_are_wrong__Please_try_to_log_in_again_, inner, Resource.OpcServerNotTrustedException_OpcServerNotTrustedException_Use_TwinCAT_Measurement_Scope_Control_ScopeServerOpcConfiguration_to_Handle_this_Exception)
    {

            // The certificate details are stored as plain strings so that a handler can show them
            // to the user and decide whether to trust the server. None of the values is validated
            // here.
            this.OpcAddress = OpcAddress;
            this.LocalServer = LocalServer;
            this.AmsNetId = AmsNetId;
            this.CommonName = CommonName;
            this.ThumbPrint = ThumbPrint;
            this.ValidFrom = ValidFrom;
            this.ValidTo = ValidTo;
    }

        /// <summary>
        /// Specifies the opc address
        /// </summary>
        public OpcUaAddress OpcAddress { get; }

        /// <summary>
        /// These are set only by the constructor, and each holds the value passed in for the
        /// rejected server.
        /// </summary>
        public bool LocalServer { get; }
        public AmsNetId AmsNetId { get; }

        public string CommonName { get; }
        public string ThumbPrint { get; }
        public string ValidFrom { get; }
        public string ValidTo { get; }
};
