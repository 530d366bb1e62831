using System;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// The state event contains two different states (the old state that 
    /// was released and the new current state that has been reached) and
    /// an object that has released this event.
    /// </summary>
    public class StateEventArgs : EventArgs
    {
        /// <summary>
        /// The state that was left, kept only so handlers can compare it with newState.
        /// </summary>
        ScopeClientStates oldState;
        ScopeClientStates newState;
        object releaser;

        /// <summary>
        /// Builds the event without a source object, so Releaser stays null.
        /// </summary>
        internal StateEventArgs(ScopeClientStates oldState, ScopeClientStates newState)
        {
            this.oldState = oldState;
            this.newState = newState;
            this.releaser = null;
        }

        /// <summary>
        /// Same as the two-state constructor, then records the object that caused the change.
        /// </summary>
        internal StateEventArgs(ScopeClientStates oldState, ScopeClientStates newState, object releaser) 
            : this( oldState, newState)
        {
            this.releaser = releaser;
        }

        /// <summary>
        /// the old state 
        /// </summary>
        public ScopeClientStates OldState
        {
            get { return this.oldState; }
        }

        /// <summary>
        /// the current state
        /// </summary>
        public ScopeClientStates NewState
        {
            get { return this.newState; }
        }

        /// <summary>
        /// the story why is there the state event
        /// </summary>
        public object Releaser
        {
            get { return this.releaser; }
        }
    }
}
