/*
 * Connects the wizard's page buttons to the install state machine: each command fires the matching
 * trigger, and CanExit asks the machine whether Exit is allowed in its current state. After every
 * state change, WPF is told to re-query command availability, so buttons bound to these commands
 * are enabled or disabled again.
 */
using System;
using System.Windows.Input;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;

namespace Vellalia.eSankey.Installer.Bootstrap.FullInstallation
{
    internal class FullInstallPageCommands : IPageCommands
    {
        private readonly IStateMachine<FullInstallState, FullInstallTrigger> m_StateMachine;

        public FullInstallPageCommands(IStateMachine<FullInstallState, FullInstallTrigger> stateMachine)
        {
            m_StateMachine = stateMachine;
            // Without this handler, WPF would re-check CanExecute only on its own input events,
            // and an Exit button could keep a stale enabled state after a transition.
            m_StateMachine.StateChanged += StateMachineOnStateChanged;
        }
        public void NextPage()
        {
            m_StateMachine.Fire(FullInstallTrigger.NextPage);
        }

        public void Exit()
        {
            m_StateMachine.Fire(FullInstallTrigger.Exit);
        }

        public void Back()
        {
            m_StateMachine.Fire(FullInstallTrigger.Back);
        }

        /// <summary>
        /// With the transitions FullInstall configures, Exit cannot fire while Detecting,
        /// Installing or Uninstalling.
        /// </summary>
        public bool CanExit()
        {
            return m_StateMachine.CanFire(FullInstallTrigger.Exit);
        }

        private void StateMachineOnStateChanged(object sender, EventArgs eventArgs)
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
