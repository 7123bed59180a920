using System;

namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    /// <summary>
    /// A state machine configured per state with For; Fire moves it along the configured
    /// transitions.
    /// </summary>
    public interface IStateMachine<TState, TTrigger>
    {
        event EventHandler<StateChangedEventArgs<TTrigger>> StateChanged;

        IConfigurationAction<TState, TTrigger> For(TState state);

        void Fire(TTrigger trigger);

        bool CanFire(TTrigger trigger);
    }
}
