namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;

/// <summary>
/// Thrown when the configuration in the project is wrong.
/// </summary>
public class WrongConfigurationException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="WrongConfigurationException"/>
    /// </summary>
    /// <param name="Mode">specifies the mode</param>
    /// <param name="channel">specifies the channel</param>
    public WrongConfigurationException(ScopeDisplayModes Mode, Channel channel) 
        : base(string.Format(Resource.WrongConfigurationException_WrongConfigurationException_Invalid_configuration_at__0__channel__1_, Mode, channel.Name))
    { }
    /// <summary>
    /// Creates a new instance of <see cref="WrongConfigurationException"/>
    /// </summary>
    /// <param name="Mode">specifies the mode</param>
    /// <param name="channel">specifies the channel</param>
    /// <param name="acquisition">specifies the acquisition</param>
    public WrongConfigurationException(ScopeDisplayModes Mode, Channel channel, Acquisition acquisition) 
        : this(string.Format(Resource.WrongConfigurationException_WrongConfigurationException_Invalid_Acquisition___0___at__1__Channel__2_, acquisition.Name, Mode, channel.Name))
    { }

    /// <summary>
    /// Creates a new instance of <see cref="WrongConfigurationException"/>
    /// </summary>
    /// <param name="Message">specifies the message</param>
    public WrongConfigurationException(string Message) : base(Message) { }
}
