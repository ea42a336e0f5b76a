/*
 * Shows a notification dialog once when this main-window step loads, records that it was shown,
 * then moves to the next step. The check, the dialog and the navigation are queued onto the UI
 * thread. The notification service's flag decides whether the dialog appears, so later loads go
 * straight to navigation.
 */
using System;

using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;

using Common.Help;

namespace CameraCompanion.ApplicationWindow.Sra.Private
{
    internal class SraNotificationMainWindowContent : ViewModelBase, ISraNotificationMainWindowContent
    {
        private readonly Action navigateToNext;
        private readonly IViewService viewService;
        private readonly ISraNotificationWindowViewModel sraNotificationWindowViewModel;
        private readonly IDispatcherService dispatcherService;
        private readonly ISraNotificationService sraNotificationService;

        public SraNotificationMainWindowContent(Action navigateToNext, IViewService viewService,
            ISraNotificationWindowViewModel sraNotificationWindowViewModel, IDispatcherService dispatcherService,
            ISraNotificationService sraNotificationService)
        {
            this.navigateToNext = navigateToNext;
            this.viewService = viewService;
            this.sraNotificationWindowViewModel = sraNotificationWindowViewModel;
            this.dispatcherService = dispatcherService;
            this.sraNotificationService = sraNotificationService;
        }

        public HelpId HelpId => HelpId.DiscoverDevices;

        #region Overrides

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Queued rather than run inline, so OnLoaded returns before any dialog opens.
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                if (!sraNotificationService.HasShown)
                {
                    viewService.ShowDialog<SraNotificationWindow>(sraNotificationWindowViewModel);
                    // Set only after ShowDialog returns, so the flag records that the dialog was
                    // displayed.
                    sraNotificationService.HasShown = true;
                }

                // Reached whether or not the dialog was shown.
                navigateToNext();
            });
        }

        #endregion
    }
}
