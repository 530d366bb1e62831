/*
 * Extension methods check a client or server state against a list of allowed states and throw a
 * ScopeClientException, with ClientStateInvalid or ServerStateInvalid, when it matches none. A
 * flag can switch the client check off, and ValidateStoppedOr uses that flag so that any of the
 * stop states passes.
 */
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Helper class for validating state changes
    /// </summary>
    internal static class StateExtension
    {
        /// <summary>
        /// An empty validStates array matches nothing, so the call then always throws.
        /// </summary>
        internal static void Validate(this ScopeClientStates state, params ScopeClientStates[] validStates)
        {
            if (!TryValidate(state, validStates))
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, state);
        }
        /// <summary>
        /// When ByPass is true no check runs and nothing is thrown, whatever the state.
        /// </summary>
        internal static void Validate(this ScopeClientStates state, bool ByPass, params ScopeClientStates[] validStates)
        {
            if (!ByPass)
                Validate(state, validStates);
        }
        /// <summary>
        /// Linear search by equality that returns on the first match; an empty list yields false.
        /// </summary>
        internal static bool TryValidate(this ScopeClientStates state, params ScopeClientStates[] validStates)
        {
            for (int i = 0; i < validStates.Length; i++)
            {
                if (state == validStates[i])
                    return true;
            }
            return false;
        }

        internal static void Validate(this ScopeServerState state, params ScopeServerState[] validStates)
        {
            if (!state.TryValidate(validStates))
                throw new ScopeClientException(ScopeClientErrorCode.ServerStateInvalid, state);

        }

        /// <summary>
        /// Same search as the client-state overload; an empty list yields false.
        /// </summary>
        internal static bool TryValidate(this ScopeServerState state, params ScopeServerState[] validStates)
        {
            for (int i = 0; i < validStates.Length; i++)
            {
                if (state == validStates[i])
                    return true;
            }
            return false;
        }
        /// <summary>
        /// These four states count as stopped; every other state returns false.
        /// </summary>
        internal static bool IsStopped(this ScopeClientStates state)
        {
            return state.TryValidate(ScopeClientStates.AUTOSTOP,
                ScopeClientStates.SERVERTRIGGERSTOP,
                ScopeClientStates.OVERLOADSTOP,
                ScopeClientStates.UNEXPECTEDSTOP);
        }
        /// <summary>
        /// The state passes if it is a stop state or is in validStates. For example, OVERLOADSTOP
        /// passes even with an empty list, while a non-stop state that is not listed throws
        /// ClientStateInvalid.
        /// </summary>
        internal static void ValidateStoppedOr(this ScopeClientStates state, params ScopeClientStates[] validStates)
        {
            state.Validate(state.IsStopped(), validStates);
        }
    }
}
