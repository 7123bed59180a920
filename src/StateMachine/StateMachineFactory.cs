/*
 * Creates a new StateMachine in the given initial state on every call, with no states registered
 * yet.
 */
namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    internal class StateMachineFactory : IStateMachineFactory
    {
        public IStateMachine<TState, TTrigger> Create<TState, TTrigger>(TState initialState)
        {
            return new StateMachine<TState, TTrigger>(initialState);
        }
    }
}
