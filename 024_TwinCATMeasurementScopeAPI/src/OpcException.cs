namespace TwinCAT.Measurement.Scope.API;

using System;

/// <summary>
/// Thrown when a connection can not be established.
/// </summary>
public abstract class OpcException : Exception
{
    /// <summary>
    /// Intitates a new instance of an <see cref="OpcException"/>
    /// </summary>
    /// <param name="Message">Error messages</param>
    /// <param name="inner">inner exception</param>
    /// <param name="Help">some help...</param>
    public OpcException(string Message, Exception inner, string Help)
        :base(Message, inner) 
        => this.Help = Help;

        /// <summary>
        /// Specifies a help string, that can be used to 
        /// </summary>
    public string Help { get; }
}
