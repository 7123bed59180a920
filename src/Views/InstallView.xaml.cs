/*
 * Code-behind for the installer's main window, which slides between pages. The view model raises
 * PerformNext or PerformBack. The handler then disables both page hosts, positions the incoming
 * page's translate transform and starts the matching storyboard. When either storyboard completes,
 * the waiting page becomes the current page, the next-page slot is cleared and the current host is
 * enabled again.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    internal partial class InstallView
    {
        private readonly InstallViewModel m_InstallViewModel;

        public InstallView(InstallViewModel model)
        {
            m_InstallViewModel = model;

            InitializeComponent();

            DataContext = model;

            // Ends this window's dispatcher loop when the window closes.
            Closed += (sender, e) => Dispatcher.InvokeShutdown();

            m_InstallViewModel.PerformBack += InstallViewModelPerformBack;
            m_InstallViewModel.PerformNext += InstallViewModelOnPerformNext;
        }

        /// <summary>
        /// Forwards the routed close command to the view model's CloseCommand.
        /// </summary>
        private void ExecuteCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ((InstallViewModel)DataContext).CloseCommand.Execute(null);
        }

        /// <summary>
        /// A left-button press on the title area starts DragMove, so the user can drag the window
        /// by it.
        /// </summary>
        private void TitleLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BackAnimationCompleted(object sender, EventArgs e)
        {
            OnPageSwitchAnimationComplete();
        }

        private void NextAnimation_OnCompleted(object sender, EventArgs e)
        {
            OnPageSwitchAnimationComplete();
        }

        /// <summary>
        /// Stopping both storyboards removes their animated values, so the transforms return to
        /// their base values before the next switch.
        /// </summary>
        private void OnPageSwitchAnimationComplete()
        {
            ContentPage.IsEnabled = true;

            ((Storyboard) FindResource("NextAnimation")).Stop();
            ((Storyboard) FindResource("BackAnimation")).Stop();

            // The page is read first and NextContentPage is cleared before the assignment, so the
            // page object sits in only one of the two properties at a time.
            var next = m_InstallViewModel.NextContentPage;
            m_InstallViewModel.NextContentPage = null;
            m_InstallViewModel.ContentPage = next;
        }

        private void InstallViewModelOnPerformNext(object sender, EventArgs e)
        {
            ContentPage.IsEnabled = false;
            NextContentPage.IsEnabled = false;

            // Relies on the XAML transform group having a TranslateTransform as its fourth child;
            // any other arrangement makes these casts throw.
            var transform = (TransformGroup) NextContentPage.RenderTransform;
            var translate = (TranslateTransform) transform.Children[3];
            // Places the incoming page one full window width to the right before the slide starts.
            translate.X = ActualWidth;

            ((Storyboard)FindResource("NextAnimation")).Begin();
        }

        private void InstallViewModelPerformBack(object sender, EventArgs e)
        {
            ContentPage.IsEnabled = false;
            NextContentPage.IsEnabled = false;

            var transform = (TransformGroup)NextContentPage.RenderTransform;
            var translate = (TranslateTransform)transform.Children[3];
            // The back animation starts from zero offset.
            translate.X = 0;

            ((Storyboard)FindResource("BackAnimation")).Begin();
        }
    }
}
