/*
 * Gives the passive install progress page a command set with no navigation: NextPage and Back
 * throw NotSupportedException. CanExit always reports false, while Exit still fires the Exit
 * trigger on the state machine.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;

namespace Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation
{
    internal class PassiveInstallPageCommands : IPageCommands
    {
        private readonly IStateMachine<PassiveInstallState, PassiveInstallTrigger> m_StateMachine;

        public PassiveInstallPageCommands(IStateMachine<PassiveInstallState, PassiveInstallTrigger> stateMachine)
        {
            m_StateMachine = stateMachine;
        }

        public void NextPage()
        {
            throw new NotSupportedException();
        }

        public void Exit()
        {
            m_StateMachine.Fire(PassiveInstallTrigger.Exit);

        }

        public void Back()
        {
            throw new NotSupportedException();
        }

        public bool CanExit()
        {
            return false;
        }
    }
}
