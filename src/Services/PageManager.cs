/*
 * Switches the installer's single content page. Each Show method runs synchronously on the
 * dispatcher given at construction and resolves its view from the service locator. It then hands
 * the view to SwitchContentPage, which updates ContentPage and raises SwitchedContentPage only
 * when the instance differs from the current one. Subscribers can use IsBackOperation to tell
 * backward navigation from forward navigation. Whether a Show call yields a fresh view or a reused
 * one depends on how each view is registered with the locator.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Views;
using CommonServiceLocator;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Carries the newly shown page and whether it was reached by going back. Only ShowWelcomePage
    /// and ShowLicenseKeyPage can pass true; the other Show methods always report false.
    /// </summary>
    public class SwitchedContentPageEventArgs : EventArgs
    {
        public SwitchedContentPageEventArgs(UserControl newPage, bool isBackOperation)
        {
            NewPage = newPage;
            IsBackOperation = isBackOperation;
        }

        public bool IsBackOperation { get; }

        public UserControl NewPage { get; }
    }

    internal class PageManager : IPageManager
    {
        /// <summary>
        /// All page changes run through this dispatcher, so ContentPage is written and the event
        /// raised on its thread.
        /// </summary>
        private readonly Dispatcher m_EngineDispatcher;

        public PageManager(Dispatcher engineDispatcher)
        {
            m_EngineDispatcher = engineDispatcher ?? throw new ArgumentNullException(nameof(engineDispatcher));
        }

        public void ShowInstallationFailed(string message = null)
        {
            // Invoke blocks the calling thread until the delegate has run on the dispatcher's
            // thread.
            m_EngineDispatcher.Invoke(
                DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    // Resolving inside the delegate means any newly created view belongs to the
                    // dispatcher's thread, since WPF controls are bound to the thread that creates
                    // them.
                    var view = ServiceLocator.Current.GetInstance<InstallationFailedView>();
                    // The message is set before the switch, so subscribers already see the page
                    // with its text; a null message is passed to the view as is.
                    view.SetErrorMessage(message);

                    SwitchContentPage(view);
                })
            );
        }

        public void ShowWelcomePage(bool isBackOperation = false)
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<WelcomeView>();

                    SwitchContentPage(view, isBackOperation);
                }));
        }

        public void ShowLicenseKeyPage(bool isBackOperation = false)
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<InstallLicenseKeyView>();

                    SwitchContentPage(view, isBackOperation);
                }));
        }

        public void ShowInstallLocationPage()
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<InstallLocationView>();

                    SwitchContentPage(view);
                }));
        }

        public void ShowProgressPage()
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<ProgressView>();

                    SwitchContentPage(view);
                }));
        }

        public void ShowInstallationFinished()
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<InstallationFinishedView>();

                    SwitchContentPage(view);
                }));
        }

        public void ShowWelcomeToUninstallPage()
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<WelcomeToUninstallView>();

                    SwitchContentPage(view);
                }));
        }

        public void ShowUninstallFinishedPage()
        {
            m_EngineDispatcher.Invoke(DispatcherPriority.Normal,
                new MethodDelegate(() =>
                {
                    var view = ServiceLocator.Current.GetInstance<UninstallFinishedView>();

                    SwitchContentPage(view);
                }));
        }

        private void SwitchContentPage(UserControl newPage, bool isBackOperation = false)
        {
            // The comparison is by reference. If the locator returns the instance already shown,
            // no event is raised and isBackOperation is dropped; for example, calling
            // ShowProgressPage twice with a shared ProgressView raises the event once.
            if (ContentPage != newPage)
            {
                // ContentPage is updated before the event, so handlers that read it see the new
                // page.
                ContentPage = newPage;

                RaiseSwitchPageEvent(newPage,isBackOperation);
            }
        }

        public event EventHandler<SwitchedContentPageEventArgs> SwitchedContentPage;

        private void RaiseSwitchPageEvent(UserControl newPage, bool isBackOperation = false)
        {
            SwitchedContentPage?.Invoke(this, new SwitchedContentPageEventArgs(newPage, isBackOperation));
        }

        /// <summary>
        ///     Gets the content page.
        /// </summary>
        /// <value>The content page.</value>
        public UserControl ContentPage { get; private set; }
    }
}
