namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.Scope.API.Properties;
/// <summary>
/// This exception is thrown when the <see cref="Chart"/> has a wrong <see cref="ScopeDisplayModes"/>
/// </summary>
public class WrongDisplayModeException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="WrongDisplayModeException"/>
    /// </summary>
    /// <param name="Mode">specifies the mode that is used as information</param>
    public WrongDisplayModeException(ScopeDisplayModes Mode) => this.Mode = Mode;
    /// <inheritdoc />
    public override string Message
    {
        get
        {
            // Modes listed here exist but do not fit the element, so they get the "not valid"
            // text. Any other value, including one cast from an undefined number, falls to the
            // "not implemented" text.
            switch (this.Mode)
            {
                case ScopeDisplayModes.YT: 
                case ScopeDisplayModes.XY: 
                case ScopeDisplayModes.ARRAY: 
                case ScopeDisplayModes.YTOverwrite: 
                case ScopeDisplayModes.Digital:
                case ScopeDisplayModes.SingleBar:
                case ScopeDisplayModes.Network:
                {
                        return string.Format(Resource.WrongDisplayModeException_Message_DisplayMode__0__not_valid_for_this_Element_, this.Mode);
                }
                default: 
                        return string.Format(Resource.WrongDisplayModeException_Message_DisplayMode__0__not_implemented_in_current_Scope_Version_, this.Mode);
            }
        }
    }
    /// <summary>
    /// Specifies the <see cref="ScopeDisplayModes"/>
    /// </summary>
    public ScopeDisplayModes Mode { get; private set; }
}
