/*
 * Warns the user, at most once per login session, when a camera that has been added reports an
 * outdated configuration. Start hooks the log-out event and subscribes to camera collection
 * changes. For each Added notification, every camera in it gets its own subscription to its
 * configuration status stream, filtered to ConfigurationOutdatedError. Each such error calls
 * ShowCameraNeedsUpdateNotification, which checks the shared hasShownReLogInAsAdminMessage flag so
 * that only the first error opens a message box. Logging out clears the flag, so the warning can
 * appear again after the next login.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.Status;
using CameraCompanion.LogIn;
using CameraCompanion.Properties;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    [SingleInstance]
    internal class ConfigurationNeedsUpdateNotifier : IAutoStartedPlugin, IDisposable
    {
        private readonly object lockObject = new object();
        private readonly ICameraCollectionChangeNotifier cameraCollectionChangeNotifier;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IViewService viewService;
        private readonly ILogOutService logOutService;
        /// <summary>
        /// Set by the first outdated-configuration error and cleared in OnLoggingOut. It is tested
        /// and set under lockObject.
        /// </summary>
        private bool hasShownReLogInAsAdminMessage;
        /// <summary>
        /// Created in Start and released in Dispose. If Dispose runs before Start, the field is
        /// still null, so Dispose uses the null-conditional call.
        /// </summary>
        private IDisposable subscription;

        public ConfigurationNeedsUpdateNotifier(IViewService viewService,
            ILogOutService logOutService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            IConfigurationStatusService configurationStatusService)
        {
            this.viewService = viewService;
            this.logOutService = logOutService;
            this.configurationStatusService = configurationStatusService;
            this.cameraCollectionChangeNotifier = cameraCollectionChangeNotifier;
        }

        public void Start()
        {
            Log.Info("Starting configuration update notifier");
            logOutService.LoggingOut += this.OnLoggingOut;
            // Only Added notifications pass the filter, so removals never create status observers.
            subscription = cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Added)
                .Subscribe(notification => RegisterConfigurationOutdatedObserver(notification.Cameras));
        }

        public void Dispose()
        {
            this.subscription?.Dispose();
        }

        private void RegisterConfigurationOutdatedObserver(IEnumerable<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                // Each camera gets a separate status stream. An outdated error from any of them
                // leads to the same shared notification method.
                configurationStatusService.ConfigurationStatusChanged(camera.Id)
                    .Where(notification => notification.Error is ConfigurationOutdatedError)
                    .Subscribe(_ => ShowCameraNeedsUpdateNotification());
            }
        }

        private void ShowCameraNeedsUpdateNotification()
        {
            // Testing and setting the flag inside the lock lets only one of several concurrent
            // errors claim the message. The message box is shown after the lock is released, so
            // the lock is not held during the UI call.
            lock (lockObject)
            {
                if (hasShownReLogInAsAdminMessage)
                {
                    return;
                }

                hasShownReLogInAsAdminMessage = true;
            }

            viewService.ShowMessageBox(Resources.GlobalStatusNotifier_OutdatedCameraConfiguration,
                Resources.GlobalStatusNotifier_OutdatedCameraConfigurationTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }

        private void OnLoggingOut(object sender, EventArgs eventArgs)
        {
            hasShownReLogInAsAdminMessage = false;
        }
    }
}
