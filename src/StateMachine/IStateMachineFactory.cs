/*
 * Builds a state machine that starts in the given state.
 */
namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    public interface IStateMachineFactory
    {
        IStateMachine<TState, TTrigger> Create<TState, TTrigger>(TState initialState);
    }
}
