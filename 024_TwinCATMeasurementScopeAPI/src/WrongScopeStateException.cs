namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.Scope.API.Properties;

/// <summary>
/// The '<seealso cref="WrongScopeStateException"/>' is thrown, when the current scope state is not the requested scope state.
/// </summary>
public class WrongScopeStateException : ApplicationException
{
    /// <summary>
    /// Specifies the <see cref="ScopeViewState"/> that is currently active.
    /// </summary>
    public ScopeViewState ActualState;
    /// <summary>
    /// Specifies the <see cref="ScopeViewState"/> that is requestd by user.
    /// </summary>
    public ScopeViewState RequestedState;
    /// <summary>
    /// Instantiates a new instance of <see cref="WrongScopeStateException"/>
    /// </summary>
    /// <param name="actual">Specifies the <see cref="ScopeViewState"/> that is currently active.</param>
    /// <param name="requested">Specifies the <see cref="ScopeViewState"/> that is requestd by user.</param>
    public WrongScopeStateException(ScopeViewState actual, ScopeViewState requested)
        : base(string.Format(Resource.WrongScopeStateException_WrongScopeStateException_Invalid_ScopeState___0__requested__actual___1_, requested, actual))
    {
            // These are public fields rather than properties, so handlers can overwrite them after
            // the exception is thrown. The message passes the requested state first and the actual
            // state second.
            this.ActualState = actual;
            this.RequestedState = requested;
    }
}
