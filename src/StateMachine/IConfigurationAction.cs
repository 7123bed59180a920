using System;

namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    /// <summary>
    /// Configures the enter and exit actions of one state and starts its list of transitions.
    /// </summary>
    public interface IConfigurationAction<TState, TTrigger>
    {
        IConfigurationAction<TState, TTrigger> OnEnter(Action action, Func<bool> guard = null);

        IConfigurationAction<TState, TTrigger> OnExit(Action action);

        IWhenConfigurationAction<TState, TTrigger> When(TTrigger trigger, TState state, Func<bool> guard = null);
    }
}
