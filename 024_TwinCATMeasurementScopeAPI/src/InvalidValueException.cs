namespace TwinCAT.Measurement.Scope.API;

using System;

/// <summary>
/// This '<seealso cref="Exception"/>' is thrown, when the value is invalid.
/// </summary>
class InvalidValueException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="InvalidValueException"/>
    /// </summary>
    public InvalidValueException(string Message) 
        : base(Message)
    { }
}
