/*
 * Holds one state's setup for the state machine: its outgoing transitions in declaration order,
 * its entry actions with optional guards, and its exit actions. StateMachine.For creates one per
 * call. Callers then chain OnEnter, OnExit and When, followed by Or for further transitions. When
 * and Or record transitions identically and differ only in which interface declares them.
 */
using System;
using System.Collections.Generic;

namespace Vellalia.eSankey.Installer.Bootstrap.StateMachine
{
    /// <summary>
    /// Pairs an entry action with an optional guard; a null guard means the action always runs.
    /// </summary>
    internal struct EnterAction
    {
        public EnterAction(Action action, Func<bool> guard = null)
        {
            Action = action ?? throw new ArgumentNullException(nameof(action));
            Guard = guard;
        }

        public Action Action { get; }

        public Func<bool> Guard { get; }
    }

    internal class Configuration<TState, TTrigger> :
        IConfigurationAction<TState, TTrigger>,
        IWhenConfigurationAction<TState, TTrigger>
    {
        /// <summary>
        /// Order matters, because StateMachine.Fire takes the first transition for a trigger whose
        /// guard passes.
        /// </summary>
        private readonly List<StateAndTrigger<TState, TTrigger>> m_Transitions =
            new List<StateAndTrigger<TState, TTrigger>>();

        private readonly List<EnterAction> m_EnterActions =
            new List<EnterAction>();

        private readonly List<Action> m_ExitActions = new List<Action>();

        public Configuration(TState beginState)
        {
            BeginState = beginState;
        }

        #region IConfigurationAction<TState,TTrigger>

        public IConfigurationAction<TState, TTrigger> OnEnter(Action action, Func<bool> guard = null)
        {
            // Actions run in the order added; a null action throws here, at configuration time,
            // via the EnterAction constructor.
            m_EnterActions.Add(new EnterAction(action, guard));
            return this;
        }

        public IConfigurationAction<TState, TTrigger> OnExit(Action action)
        {
            m_ExitActions.Add(action);
            return this;
        }

        public IWhenConfigurationAction<TState, TTrigger> When(TTrigger trigger, TState state,
            Func<bool> guard = null)
        {
            // Repeated triggers are allowed; with guards they act as alternatives, tried in the
            // order added.
            m_Transitions.Add(new StateAndTrigger<TState, TTrigger>
            {
                Trigger = trigger,
                ToState = state,
                Guard = guard
            });
            return this;
        }

        #endregion

        #region IWhenConfigurationAction<TState,TTrigger>

        public IWhenConfigurationAction<TState, TTrigger> Or(TTrigger trigger, TState state,
            Func<bool> guard = null)
        {
            m_Transitions.Add(new StateAndTrigger<TState, TTrigger>
            {
                Trigger = trigger,
                ToState = state,
                Guard = guard
            });
            return this;
        }

        #endregion

        public TState BeginState { get; }
        public IEnumerable<StateAndTrigger<TState, TTrigger>> Transitions => m_Transitions;
        public IEnumerable<EnterAction> EnterActions => m_EnterActions;
        public IEnumerable<Action> ExitActions => m_ExitActions;
    }
}
