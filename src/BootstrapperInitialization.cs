/*
 * Sets up a Unity container for the bootstrapper, chooses which install or uninstall flow to run,
 * and gives the host the engine service. Shared services are registered as one instance per
 * container. The host app and engine are registered as instances the host owns, and the UI
 * dispatcher is registered too. The common service locator is then pointed at this container.
 * Based on the launch action and display level, one of five flows is picked: silent install,
 * passive install, silent uninstall, passive uninstall, or full UI. Its state machine and page
 * commands are registered, and the flow class is resolved. CreateInitializedEngine does this setup
 * once and returns the engine resolved through the locator.
 */
using Vellalia.eSankey.Installer.Bootstrap.FullInstallation;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.SilentInstallation;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;
using CommonServiceLocator;
using Unity;
using Unity.Lifetime;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows.Threading;
using IBootstrapperEngine = Vellalia.eSankey.Installer.Bootstrap.Services.IBootstrapperEngine;

namespace Vellalia.eSankey.Installer.Bootstrap
{
    class BootstrapperInitialization
    {
        /// <summary>
        /// Set on the first call to CreateInitializedEngine. Later calls reuse it and ignore their
        /// arguments.
        /// </summary>
        static BootstrapperInitialization m_Instance = null;

        private BootstrapperInitialization(IBootstrapperApp bootstrapperApp, Engine engine, Dispatcher dispatcher)
        {
            Container = new UnityContainer();

            // ContainerControlledLifetimeManager gives one instance per container, created on the
            // first resolve and reused after that.
            Container.RegisterType<IMetadataResolver, MetadataResolver>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILicenseService, LicenseService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IInstallDetectionService, InstallDetectionService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IBootstrapperEngine, BootstrapperEngine>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IPageManager, PageManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IStateMachineFactory, StateMachineFactory>(new ContainerControlledLifetimeManager());

           

            // This must come before CreateAndRunInstaller, because that method and
            // CreateInitializedEngine resolve through ServiceLocator.Current rather than through
            // Container directly.
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(Container));

            // ExternallyControlledLifetimeManager keeps the container from disposing these
            // objects, so the host stays their owner.
            Container.RegisterInstance(bootstrapperApp, new ExternallyControlledLifetimeManager());
            Container.RegisterInstance(engine, new ExternallyControlledLifetimeManager());
            Container.RegisterType<ILogging, Logging>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IMetadataService, MetadataService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILicenseProvider, SankeyAuthenticatedLicenseProvider>(new ContainerControlledLifetimeManager());
            Container.RegisterInstance(dispatcher);

            // Runs last so that every registration above, including the host app, engine and
            // dispatcher, is available to the chosen flow when it is resolved.
            CreateAndRunInstaller(bootstrapperApp.Action, bootstrapperApp.Display);
        }

        /// <summary>
        /// On a second call the arguments are unused, and the engine singleton from the first
        /// container is returned.
        /// </summary>
        public static IBootstrapperEngine CreateInitializedEngine(IBootstrapperApp bootstrapperApp, Engine engine, Dispatcher dispatcher)
        {
            if (m_Instance == null)
                m_Instance = new BootstrapperInitialization(bootstrapperApp, engine, dispatcher);

            return ServiceLocator.Current.GetInstance<IBootstrapperEngine>();
        }

        public UnityContainer Container { get; }

        private void CreateAndRunInstaller(LaunchAction action, Display display)
        {
            // Only the exact action and display pairs below get a special flow. For example,
            // Install with Display.None runs silently, while Install with Display.Embedded falls
            // through to the full UI flow.
            if (action == LaunchAction.Install && display == Display.None)
            {
                Container.RegisterType<SilentInstall>(new ContainerControlledLifetimeManager());
                ServiceLocator.Current.GetInstance<SilentInstall>();
            }
            else if (action == LaunchAction.Install && display == Display.Passive)
            {
                // The machine starts in Detecting and is registered as an instance, so
                // PassiveInstallPageCommands and PassiveInstall, resolved afterwards, can receive
                // this same object.
                IStateMachine<PassiveInstallState, PassiveInstallTrigger> installStateMachine = ServiceLocator.Current.GetInstance<IStateMachineFactory>()
                    .Create<PassiveInstallState, PassiveInstallTrigger>(PassiveInstallState.Detecting);

                Container.RegisterInstance(installStateMachine);
                // Only the chosen branch binds IPageCommands, so exactly one implementation is
                // registered per run.
                Container.RegisterType<IPageCommands, PassiveInstallPageCommands>(new ContainerControlledLifetimeManager());
                Container.RegisterType<PassiveInstall>(new ContainerControlledLifetimeManager());
                ServiceLocator.Current.GetInstance<PassiveInstall>();
            }
            else if (action == LaunchAction.Uninstall && (display == Display.None || display == Display.Embedded))
            {
                Container.RegisterType<SilentUninstall>(new ContainerControlledLifetimeManager());
                ServiceLocator.Current.GetInstance<SilentUninstall>();
            }
            else if (action == LaunchAction.Uninstall && display == Display.Passive)
            {
                IStateMachine<PassiveUninstallState, PassiveUninstallTrigger> uninstallStateMachine = ServiceLocator.Current.GetInstance<IStateMachineFactory>()
                    .Create<PassiveUninstallState, PassiveUninstallTrigger>(PassiveUninstallState.Detecting);

                Container.RegisterInstance(uninstallStateMachine);
                Container.RegisterType<IPageCommands, PassiveUninstallPageCommands>(new ContainerControlledLifetimeManager());
                Container.RegisterType<PassiveUninstall>(new ContainerControlledLifetimeManager());
                ServiceLocator.Current.GetInstance<PassiveUninstall>();
            }
            else
            {
                // Catch-all branch, for example Install or Uninstall with Display.Full, Install
                // with Display.Embedded, or any other launch action.
                IStateMachine<FullInstallState, FullInstallTrigger> fullInstallStateMachine = ServiceLocator.Current.GetInstance<IStateMachineFactory>()
                      .Create<FullInstallState, FullInstallTrigger>(FullInstallState.Detecting);

                Container.RegisterInstance(fullInstallStateMachine);
                Container.RegisterType<IPageCommands, FullInstallPageCommands>(new ContainerControlledLifetimeManager());
                Container.RegisterType<FullInstall>(new ContainerControlledLifetimeManager());
                ServiceLocator.Current.GetInstance<FullInstall>();
            }
        }
    }
}
