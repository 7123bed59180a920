/*
 * Turns bootstrapper engine events into one progress percentage and a status text for the progress
 * page. Cache acquisition is weighted as the first 30 percent and execution as the remaining 70.
 * The engine's own Progress event also writes the same value. Package count and the current
 * package name become the text. All handlers are attached in the constructor and removed when
 * apply completes, so the page follows a single apply run.
 */
using System;
using System.Windows.Threading;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// ReSharper disable once CheckNamespace
using Resources = Vellalia.eSankey.Installer.Bootstrap.Properties.Resources;

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class ProgressViewModel : ViewModelBase
    {
        private readonly Dispatcher m_EngineDispatcher;
        /// <summary>
        /// Share of the bar given to acquiring packages. Execution gets the remainder, written as
        /// 70 below, so the two must add up to 100.
        /// </summary>
        private const int WIXSTDBA_ACQUIRE_PERCENTAGE = 30;
        private readonly IBootstrapperApp m_App;
        private readonly IMetadataService m_MetadataService;
        private int m_Progress;
        private string m_ProgressText = Resources.ProgressTextInitializing;
        /// <summary>
        /// Last weighted part from each phase. Each handler overwrites its own part and adds the
        /// other's, so the total keeps the earlier phase's share.
        /// </summary>
        private int m_CalculatedCacheProgress;
        private int m_CalculatedExecuteProgress;

        public ProgressViewModel(
            IBootstrapperApp app,
            IPageCommands commands,
            IMetadataService metadataService,
            Dispatcher engineDispatcher) : base(commands)
        {
            m_EngineDispatcher = engineDispatcher ?? throw new ArgumentNullException(nameof(engineDispatcher));
            m_MetadataService = metadataService ?? throw new ArgumentNullException(nameof(metadataService));
            m_App = app ?? throw new ArgumentNullException(nameof(app));

            app.CacheAcquireProgress += AppOnCacheAcquireProgress;
            app.Progress += App_Progress;
            app.ExecuteProgress += App_ExecuteProgress;
            app.ApplyComplete += App_ApplyComplete;
            app.ExecuteBegin += App_ExecuteBegin;

            CancelCommand = new DelegateCommand(Cancel);
        }

        public DelegateCommand CancelCommand { get; }

        private void Cancel()
        {
            Commands.Exit();
        }

        private void App_ExecuteBegin(object sender, ExecuteBeginEventArgs e)
        {
            // Marshalled through the injected dispatcher; Invoke blocks the calling engine thread
            // until the text has been set.
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal, new MethodDelegate(() =>
            {
                ProgressText = string.Format(Resources.ProgressTextPackageCount, e.PackageCount);
            }));
        }

        private void App_Progress(object sender, ProgressEventArgs e)
        {
            // Uses the static Startup dispatcher rather than the injected one. The engine's
            // percentage replaces whatever the weighted handlers last computed, and the reverse
            // also holds.
            Startup.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodDelegate(() =>
            {
                Progress = e.ProgressPercentage;
            }));
        }

        public string ProgressText
        {
            get => m_ProgressText;
            set
            {
                // Equal values raise no notification, so repeated engine callbacks with the same
                // text do not touch the binding.
                if (m_ProgressText != value)
                {
                    m_ProgressText = value;
                    OnPropertyChanged(nameof(ProgressText));
                }
            }
        }

        public int Progress
        {
            get => m_Progress;
            set
            {
                // Same guard as ProgressText: repeated identical percentages raise no event.
                if (m_Progress != value)
                {
                    m_Progress = value;
                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        private void AppOnCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            // Example: 50 percent acquired gives 50*30/100 = 15. Integer division truncates, so 33
            // percent gives 9 rather than 9.9.
            m_CalculatedCacheProgress = (e.OverallPercentage * WIXSTDBA_ACQUIRE_PERCENTAGE) / 100;
            Progress = m_CalculatedCacheProgress + m_CalculatedExecuteProgress;
        }

        private void App_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            // Example: with acquisition finished at 30, 40 percent executed adds 40*70/100 = 28,
            // so the bar shows 58.
            m_CalculatedExecuteProgress = (e.OverallPercentage * 70) / 100;
            Progress = m_CalculatedCacheProgress + m_CalculatedExecuteProgress;

            m_EngineDispatcher.Invoke(DispatcherPriority.Normal, new MethodDelegate(() =>
            {
                // The package id is turned into a display name by the metadata service.
                ProgressText = m_MetadataService.GetPackageNameById(e.PackageId);
            }));
        }

        private void App_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Set to 100 regardless of the apply result. All five handlers are then removed, so
            // later events no longer reach this instance.
            Progress = 100;
            UnwireEventHandlers();
        }

        private void UnwireEventHandlers()
        {
            m_App.CacheAcquireProgress -= AppOnCacheAcquireProgress;
            m_App.ExecuteProgress -= App_ExecuteProgress;
            m_App.Progress -= App_Progress;
            m_App.ApplyComplete -= App_ApplyComplete;
            m_App.ExecuteBegin -= App_ExecuteBegin;
        }
    }
}
