/*
 * Tests for the generic state machine from StateMachineFactory, using small local State and
 * Trigger enums. The constructor records each StateChanged event and each entry action in m_Calls,
 * and configures Second to move to Unconfigured on Go. Each test then sets up transitions for
 * Start, fires triggers and checks the order of recorded calls or the exception thrown.
 */
using System;
using System.Collections.Generic;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;
using Xunit;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    public class StateMachineTests
    {
        private enum State { Start, First, Second, Unconfigured }

        private enum Trigger { Go, Other }

        /// <summary>
        /// A fresh machine starting in Start is created for each test, so configuration done in one
        /// test never reaches another.
        /// </summary>
        private readonly IStateMachine<State, Trigger> m_Machine =
            new StateMachineFactory().Create<State, Trigger>(State.Start);

        private readonly List<string> m_Calls = new List<string>();

        public StateMachineTests()
        {
            m_Machine.StateChanged += (sender, e) => m_Calls.Add("changed " + e.Trigger);
            m_Machine.For(State.First).OnEnter(() => m_Calls.Add("enter First"));
            m_Machine.For(State.Second)
                .OnEnter(() => m_Calls.Add("enter Second"))
                .OnEnter(() => m_Calls.Add("skipped"), () => false)
                .OnEnter(() => m_Calls.Add("guarded"), () => true)
                .When(Trigger.Go, State.Unconfigured);
        }

        [Fact]
        public void TheFirstTransitionWhoseGuardHoldsWinsAndActionsRunInOrder()
        {
            // Transitions for the same trigger are tried in the order declared: the first guard
            // fails, the second holds and wins, and the third is never reached.
            m_Machine.For(State.Start)
                .OnExit(() => m_Calls.Add("exit Start"))
                .When(Trigger.Go, State.First, () => false)
                .Or(Trigger.Go, State.Second, () => true)
                .Or(Trigger.Go, State.First);

            m_Machine.Fire(Trigger.Go);

            // The recorded order shows StateChanged is raised before Start's exit action, which
            // runs before Second's entry actions in the order they were added.
            Assert.Equal(new[] { "changed Go", "exit Start", "enter Second", "guarded" }, m_Calls);
        }

        [Fact]
        public void ATriggerWithoutTransitionLeavesTheState()
        {
            m_Machine.For(State.Start).When(Trigger.Go, State.First);

            // Start is configured but has no transition for Other, so this Fire does nothing and
            // does not throw.
            m_Machine.Fire(Trigger.Other);
            m_Machine.Fire(Trigger.Go);

            Assert.Equal(new[] { "changed Go", "enter First" }, m_Calls);
        }

        [Fact]
        public void CanFireIgnoresGuardsWhileFireHonoursThem()
        {
            m_Machine.For(State.Start).When(Trigger.Go, State.First, () => false);

            // CanFire only checks that a transition exists for the trigger. The guard returns
            // false, yet the result is still true.
            Assert.True(m_Machine.CanFire(Trigger.Go));
            Assert.False(m_Machine.CanFire(Trigger.Other));

            m_Machine.Fire(Trigger.Go);

            // Because the guard returns false, Fire makes no transition, and neither StateChanged
            // nor any action is recorded.
            Assert.Empty(m_Calls);
        }

        [Fact]
        public void AStateNeverConfiguredThrows()
        {
            // Start has not been configured yet, so firing from it throws.
            Assert.Throws<InvalidOperationException>(() => m_Machine.Fire(Trigger.Go));

            m_Machine.For(State.Start).When(Trigger.Go, State.Second);
            m_Machine.Fire(Trigger.Go);

            // After Go moves Start to Second and then Second to Unconfigured, firing again throws,
            // because Unconfigured never received a For call.
            Assert.Throws<InvalidOperationException>(() => m_Machine.Fire(Trigger.Go));
        }
    }
}
