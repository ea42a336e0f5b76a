/*
 * Shows the telemetry notice once when this main-window step loads, then moves to the next step.
 * The work is queued onto the UI thread through the dispatcher. The notification service's flag
 * decides whether the dialog appears, so on later runs only the navigation happens.
 */
using System;
using Common.Help;

using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;

namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    internal class TelemetryNotificationMainWindowContent : ViewModelBase, ITelemetryNotificationMainWindowContent
    {
        private readonly Action navigateToNext;
        private readonly IViewService viewService;
        private readonly ITelemetryNotificationViewModel telemetryNotificationViewModel;
        private readonly IDispatcherService dispatcherService;
        private readonly ITelemetryNotificationService telemetryNotificationService;

        public TelemetryNotificationMainWindowContent(Action navigateToNext, IViewService viewService,
            ITelemetryNotificationViewModel telemetryNotificationViewModel, IDispatcherService dispatcherService,
            ITelemetryNotificationService telemetryNotificationService)
        {
            this.navigateToNext = navigateToNext;
            this.viewService = viewService;
            this.telemetryNotificationViewModel = telemetryNotificationViewModel;
            this.dispatcherService = dispatcherService;
            this.telemetryNotificationService = telemetryNotificationService;
        }

        public HelpId HelpId => HelpId.DiscoverDevices;

        #region Overrides

        public override void OnLoaded()
        {
            base.OnLoaded();

            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Checked when the queued work runs on the UI thread, not when OnLoaded is called.
                if (!telemetryNotificationService.HasShown)
                {
                    viewService.ShowDialog<TelemetryNotification>(telemetryNotificationViewModel);
                    // Marked as shown after the dialog returns, whatever way it was closed.
                    telemetryNotificationService.HasShown = true;
                }

                // Always called, so the step moves on as soon as the queued work has run.
                navigateToNext();
            });
        }

        #endregion
    }
}
