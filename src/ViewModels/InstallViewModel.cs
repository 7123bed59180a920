using System;
using System.Windows.Controls;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    /// <summary>
    /// The view model for the <see cref="Views.InstallView" />.
    /// </summary>
    internal class InstallViewModel : ViewModelBase
    {
        /// <summary>
        /// Its SwitchedContentPage event is subscribed to in the constructor. The subscription is
        /// never removed, so the page manager keeps this instance alive.
        /// </summary>
        private readonly IPageManager m_PageManager;
        private UserControl m_ContentPage;
        private UserControl m_NextContentPage;

        /// <summary>
        /// The base class receives commands before the null check runs, so the base constructor
        /// sees a null value first.
        /// </summary>
        public InstallViewModel(IPageManager pageManager, IPageCommands commands)
            : base(commands)
        {
            if (commands == null)
            {
                throw new ArgumentNullException(nameof(commands));
            }

            m_PageManager = pageManager ?? throw new ArgumentNullException(nameof(pageManager));
            // Subscribe only after the field is assigned, because the handler depends on the page
            // manager being in place.
            m_PageManager.SwitchedContentPage += PageManager_SwitchedContentPage;

            CloseCommand = new DelegateCommand(Close, CanClose);
        }

        /// <summary>
        /// Raised only for page switches after the first one. Listeners are expected to animate
        /// from ContentPage to NextContentPage.
        /// </summary>
        public event EventHandler PerformBack;

        public event EventHandler PerformNext;

        /// <summary>
        ///     Gets the command to close the window.
        /// </summary>
        public DelegateCommand CloseCommand { get; }

        /// <summary>
        ///     Gets the current content page.
        /// </summary>
        public UserControl ContentPage
        {
            get { return m_ContentPage; }
            set
            {
                m_ContentPage = value;
                OnPropertyChanged(nameof(ContentPage));
            }
        }

        /// <summary>
        ///     Gets the next content page.
        /// </summary>
        public UserControl NextContentPage
        {
            get { return m_NextContentPage; }
            set
            {
                m_NextContentPage = value;
                OnPropertyChanged(nameof(NextContentPage));
            }
        }

        /// <summary>
        ///     Gets the flag that indicates whether this instance hasn't been initialized yet.
        /// </summary>
        public bool IsInitializing
        {
            // IsInitializing and IsInitialized are always opposites, since both depend only on
            // whether ContentPage is null.
            get { return ContentPage == null; }
        }

        /// <summary>
        ///     Gets the flag that indicates whether this instance is initialized already.
        /// </summary>
        public bool IsInitialized
        {
            get { return ContentPage != null; }
        }

        /// <summary>
        /// The first switch only sets ContentPage. Every later switch sets NextContentPage and
        /// raises PerformBack or PerformNext, leaving ContentPage unchanged here.
        /// </summary>
        private void PageManager_SwitchedContentPage(object sender, SwitchedContentPageEventArgs e)
        {
            // The first action should switch the page only without raising a perform event.
            if (ContentPage == null)
            {
                ContentPage = e.NewPage;
            }
            else
            {
                // NextContentPage is set before the event is raised so that listeners can already
                // read the target page.
                NextContentPage = e.NewPage;

                if (e.IsBackOperation) RaisePerformBack();
                else RaisePerformNext();
            }

            // Both flags are raised on every switch, because neither has a setter that would raise
            // them when ContentPage changes.
            OnPropertyChanged(nameof(IsInitialized));
            OnPropertyChanged(nameof(IsInitializing));
        }

        private void RaisePerformBack()
        {
            // The null-conditional call makes raising the event a no-op when nothing is
            // subscribed.
            PerformBack?.Invoke(this, new EventArgs());
        }

        private void RaisePerformNext()
        {
            PerformNext?.Invoke(this, new EventArgs());
        }

        /// <summary>
        ///     Attempts to close the window.
        /// </summary>
        private void Close()
        {
            Commands.Exit();
        }

        /// <summary>
        ///     Determines whether the window can close.
        /// </summary>
        private bool CanClose()
        {
            return Commands.CanExit();
        }
    }
}
