/*
 * A small table-driven state machine. Callers register each state with For and then call Fire.
 * Fire looks up the current state's configuration, walks its transitions for the trigger in order,
 * and takes the first one that has no guard or whose guard returns true. A switch raises
 * StateChanged first, then runs the old state's exit actions, updates the current state and runs
 * the new state's entry actions. A trigger with no open transition is ignored without error, and
 * the initial state's entry actions never run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    /// <summary>
    /// Carries only the trigger, and handlers receive it before exit actions run and before the
    /// state changes.
    /// </summary>
    public class StateChangedEventArgs<TTrigger> : EventArgs
    {
        public StateChangedEventArgs(TTrigger trigger)
        {
            Trigger = trigger;
        }

        public TTrigger Trigger { get; }
    }

    /// <summary>
    /// The debugger shows the current state and its transitions, for example: State: Detecting,
    /// Commands: [ReportDetected -&gt; Detected], [ReportError -&gt; Aborted].
    /// </summary>
    [DebuggerDisplay("State: {m_CurrentState}, Commands: {GetPossibleTriggers()}")]
    internal class StateMachine<TState, TTrigger> : IStateMachine<TState, TTrigger>
    {
        private TState m_CurrentState;

        /// <summary>
        /// One Configuration per state is expected. If a state is registered twice, looking it up
        /// throws, because SingleOrDefault finds two matches.
        /// </summary>
        private readonly List<Configuration<TState, TTrigger>> m_TransitionTable =
            new List<Configuration<TState, TTrigger>>();

        public StateMachine(TState initialState)
        {
            m_CurrentState = initialState;
        }

        public event EventHandler<StateChangedEventArgs<TTrigger>> StateChanged;

        public void Fire(TTrigger trigger)
        {
            // Throws InvalidOperationException if the current state was never registered with For.
            var currentConfiguration = GetConfiguration(m_CurrentState);
            foreach (var transition in currentConfiguration.Transitions.Where(x => x.Trigger.Equals(trigger)))
            {
                if (transition.Guard == null)
                {
                    SwitchToState(trigger, transition.ToState, currentConfiguration);

                    return;
                }

                // Guards are evaluated only when reached, in order; a false guard falls through to
                // the next transition with the same trigger.
                if (transition.Guard())
                {
                    SwitchToState(trigger, transition.ToState, currentConfiguration);

                    return;
                }
            }
        }

        public IConfigurationAction<TState, TTrigger> For(TState state)
        {
            var configuration = new Configuration<TState, TTrigger>(state);
            m_TransitionTable.Add(configuration);

            return configuration;
        }

        public bool CanFire(TTrigger trigger)
        {
            // Guards are ignored here, so CanFire may return true when Fire would not switch
            // state.
            return GetConfiguration(m_CurrentState).Transitions.Any(x => x.Trigger.Equals(trigger));
        }

        private void RaiseStateChanged(TTrigger trigger)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs<TTrigger>(trigger));
        }

        private void SwitchToState(TTrigger trigger, TState newState,
            Configuration<TState, TTrigger> currentConfiguration)
        {
            // Handlers run while the machine still holds the old state, so a Fire call from inside
            // a handler is evaluated against that state.
            RaiseStateChanged(trigger);

            CallOnExit(currentConfiguration);

            m_CurrentState = newState;

            // If the target state was never registered, this lookup throws after m_CurrentState
            // has already changed, and no entry actions run.
            CallOnEnter(GetConfiguration(newState));
        }

        private Configuration<TState, TTrigger> GetConfiguration(TState state)
        {
            var configuration = m_TransitionTable.SingleOrDefault(x => x.BeginState.Equals(state));
            if (configuration == null)
            {
                // Enum.GetName requires TState to be an enum type.
                throw new InvalidOperationException($"State '{Enum.GetName(typeof(TState), state)}' is unknown.");
            }

            return configuration;
        }

        private static void CallOnEnter(Configuration<TState, TTrigger> newConfiguration)
        {
            foreach (var action in newConfiguration.EnterActions)
            {
                // Each entry action is checked on its own, so a false guard skips only its own
                // action and the remaining actions still run.
                if (action.Guard == null)
                {
                    action.Action();

                    continue;
                }

                if (action.Guard())
                {
                    action.Action();
                }
            }
        }

        private static void CallOnExit(Configuration<TState, TTrigger> currentConfiguration)
        {
            foreach (var action in currentConfiguration.ExitActions)
            {
                action();
            }
        }

        private string GetPossibleTriggers()
        {
            var configuration = m_TransitionTable.SingleOrDefault(x => x.BeginState.Equals(m_CurrentState));

            return configuration == null
                ? "<none>"
                : string.Join(", ",
                    configuration.Transitions
                        .Select(x =>
                            $"[{Enum.GetName(typeof(TTrigger), x.Trigger)} -> {Enum.GetName(typeof(TState), x.ToState)}]")
                        .ToArray());
        }
    }
}
