using System;

namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    /// <summary>
    /// One transition: the trigger, the state it leads to and an optional guard.
    /// </summary>
    public class StateAndTrigger<TState, TTrigger>
    {
        public TTrigger Trigger { get; set; }

        public TState ToState { get; set; }

        public Func<bool> Guard { get; set; }
    }
}
