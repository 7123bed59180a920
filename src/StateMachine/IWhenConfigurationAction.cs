using System;

namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    /// <summary>
    /// Adds further transitions after When.
    /// </summary>
    public interface IWhenConfigurationAction<TState, TTrigger>
    {
        IWhenConfigurationAction<TState, TTrigger> Or(TTrigger trigger, TState state, Func<bool> guard = null);
    }
}
