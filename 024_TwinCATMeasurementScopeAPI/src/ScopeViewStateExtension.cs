/*
 * Groups ScopeViewState values into config, reply and disconnectable categories.
 */
namespace TwinCAT.Measurement.Scope.API
{
    internal static class ScopeViewStateExtension
    {
        internal static bool IsDisconnectable(this ScopeViewState state)
        {
            // True for Config and for any state whose numeric value is at least 60, except
            // Reply_SVDX.
            return state == ScopeViewState.Config || (int)state >= 60 && state != ScopeViewState.Reply_SVDX;
        }

        internal static bool IsReply(this ScopeViewState state)
        {
            return state == ScopeViewState.Reply || state == ScopeViewState.Reply_SVDX;
        }

        internal static bool IsConfig(this ScopeViewState state)
        {
            return state == ScopeViewState.Config || state == ScopeViewState.Config_SVDX;
        }
    }
}
