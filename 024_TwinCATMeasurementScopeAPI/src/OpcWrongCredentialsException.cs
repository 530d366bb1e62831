namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

/// <summary>
/// Thrown when a connection can not be established.
/// </summary>
public class OpcWrongCredentialsException : OpcException
{
    /// <summary>
    /// Intitates a new instance of an <see cref="OpcWrongCredentialsException"/>
    /// </summary>
    /// <param name="OpcAddress">specifies the opc address</param>
    /// <param name="inner">inner exception</param>
    public OpcWrongCredentialsException(OpcUaAddress OpcAddress, Exception inner)
        :base(Resource.OpcWrongCredentialsException_OpcWrongCredentialsException_Opc_Credentials_are_wrong__Please_try_to_log_in_again_, inner, Resource.OpcWrongCredentialsException_OpcWrongCredentialsException_Use_TwinCAT_Measurement_Scope_Control_ScopeServerOpcConfiguration_to_Handle_this_Exception)
        => this.OpcAddress = OpcAddress;

        /// <summary>
        /// Specifies the opc address
        /// </summary>
    public OpcUaAddress OpcAddress { get; }
}
