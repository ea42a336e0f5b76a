/*
 * Command that opens the storage dialog for one camera, enabled only while no camera of that
 * device blocks it. The constructor subscribes to configuration status changes for every camera of
 * the device, and to collection changes for cameras that share the focused camera's serial number.
 * Cameras added later get a status subscription, and removed ones lose theirs. Each status
 * notification adds or removes a camera id in a blocking set, and CanExecute is true only while
 * that set is empty; every change asks the UI to query CanExecute again. Executing refreshes the
 * caches and reads storage configurations behind a progress dialog, then shows the dialog. On
 * known storage or VAPIX errors it starts reconfiguring the camera instead.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Common.UI.Scheduling;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class OpenStorageDialogCommand : AsyncCommandBase, IOpenStorageDialogCommand, IDisposable
    {
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly IStorageConfigurationRetriever storageConfigurationRetriever;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ICommandManagerService commandManagerService;
        private readonly ICameraCollectionChangeNotifier cameraCollectionChangeNotifier;
        private readonly ICacheRefreshService cacheRefreshService;
        private readonly ICameraService cameraService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly IRefreshCameraOperation refreshCameraOperation;
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// The factory receives the selected camera and a map from each storage configuration to
        /// the cameras that use it.
        /// </summary>
        private readonly Func<Camera, IDictionary<StorageConfiguration, IList<Camera>>, IStorageDialogViewModel> storageDialogViewModelProvider;
        /// <summary>
        /// The camera the dialog is opened for. It is fixed at construction and also decides which
        /// blocking rule applies in HandleStatusChanged.
        /// </summary>
        private readonly CameraId cameraId;

        /// <summary>
        /// Stays null when the focused camera was already gone at construction, which Dispose
        /// allows for.
        /// </summary>
        private IDisposable cameraChangedSubscription;
        /// <summary>
        /// Keyed by camera id, so each camera has at most one live status subscription; Dispose
        /// releases all of them.
        /// </summary>
        private readonly ConcurrentDictionary<CameraId, IDisposable> configurationStatusSubscriptions = new ConcurrentDictionary<CameraId, IDisposable>();
        /// <summary>
        /// Holds the ids of cameras whose last status blocks the dialog. It is changed only from
        /// scheduler callbacks and read by CanExecute.
        /// </summary>
        private readonly HashSet<CameraId> camerasThatShouldPreventOpeningStorageDialog = new HashSet<CameraId>();
        public override string TrackName { get; } = "Open storage dialog command";

        public OpenStorageDialogCommand(
            CameraId cameraId,
            IProgressService progressService,
            IViewService viewService,
            IStorageConfigurationRetriever storageConfigurationRetriever,
            IConfigurationStatusService configurationStatusService,
            ICommandManagerService commandManagerService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            ICacheRefreshService cacheRefreshService,
            ICameraService cameraService,
            ISchedulerProvider schedulerProvider,
            IRefreshCameraOperation refreshCameraOperation,
            IConfigurationService configurationService,
            Func<Camera, IDictionary<StorageConfiguration, IList<Camera>>, IStorageDialogViewModel> storageDialogProvider)
        {
            this.cameraId = cameraId;
            this.progressService = progressService;
            this.viewService = viewService;
            this.storageConfigurationRetriever = storageConfigurationRetriever;
            this.configurationStatusService = configurationStatusService;
            this.cameraCollectionChangeNotifier = cameraCollectionChangeNotifier;
            this.cacheRefreshService = cacheRefreshService;
            this.cameraService = cameraService;
            this.commandManagerService = commandManagerService;
            this.storageDialogViewModelProvider = storageDialogProvider;
            this.schedulerProvider = schedulerProvider;
            this.refreshCameraOperation = refreshCameraOperation;
            this.configurationService = configurationService;

            // When the camera cannot be found, no collection subscription is made, but the
            // device's status subscriptions are still created below.
            SubscribeToCameraCollectionChangedNotifications();

            SubscribeToDeviceCamerasStatusNotifications();
        }

        /// <summary>
        /// The parameter is ignored; the result depends only on the blocking set, which starts
        /// empty until a status notification arrives.
        /// </summary>
        public override bool CanExecute(object parameter = null)
        {
            var hasCameraThatShouldPreventOpeningStorageDialog = camerasThatShouldPreventOpeningStorageDialog.Any();
            return !hasCameraThatShouldPreventOpeningStorageDialog;
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            Log.Info("ControlEvent - Opening storage dialog.");

            // The camera may have been removed since the command was built; in that case nothing
            // is shown and nothing is logged beyond the control event.
            var selectedCamera = cameraService.TryGetCamera(cameraId);
            if (selectedCamera == null)
            {
                return;
            }

            try
            {
                var storageDialogViewModel = await CreateStorageDialogViewModelAsync(selectedCamera).ConfigureAwait(continueOnCapturedContext: false);
                viewService.ShowDialog<StorageDialog>(storageDialogViewModel);
            }
            catch (Exception error) when (error.IsNotFatal())
            {
                // These four error types are logged and trigger a reconfiguration of the camera.
                // That call is not awaited and reports faults through FailOnFaulted, so
                // ExecuteAsync returns before it finishes. Other non-fatal errors are rethrown,
                // and fatal ones never match the filter.
                if (error is StorageConfigurationException || error is VapixException ||
                    error is DeviceDiskException || error is RepairableConfigurationException)
                {
                    Log.Warn($"Failed to retrieve storage configurations for camera {selectedCamera}, Error {error}.");
                    configurationService.ConfigureCameraAsync(selectedCamera, Actions.DoNothing, refreshCameraOperation).FailOnFaulted();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Disposes every subscription but does not clear the dictionary or the blocking set.
        /// </summary>
        public void Dispose()
        {
            cameraChangedSubscription?.Dispose();
            foreach (var disposable in configurationStatusSubscriptions.Values)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// The retrieval task is started before the progress dialog is shown, and the dialog awaits
        /// it; the dialog is given the title, progress and failure texts.
        /// </summary>
        private async Task<IStorageDialogViewModel> CreateStorageDialogViewModelAsync(Camera selectedCamera)
        {
            var getConfigurationsTask = GetConfigurationsAsync(selectedCamera);
            var configurations = await progressService.ShowProgressDialogAsync(getConfigurationsTask,
                                      Resources.StorageSettings_ProgressTitle,
                                      Resources.StorageSettings_Progress,
                                      Resources.StorageSettings_CouldNotGetCameraConfiguration
                                      ).ConfigureAwait(continueOnCapturedContext: false);

            return storageDialogViewModelProvider(selectedCamera, configurations);
        }

        private async Task<IDictionary<StorageConfiguration, IList<Camera>>> GetConfigurationsAsync(Camera camera)
        {
            // The caches are refreshed first so that the retriever reads current data for this
            // serial number.
            await cacheRefreshService.RefreshCachesAsync(camera.SerialNumber).ConfigureAwait(continueOnCapturedContext: false);
            return await storageConfigurationRetriever.GetStorageConfigurationsAsync(camera).ConfigureAwait(continueOnCapturedContext: false);
        }

        private void SubscribeToCameraCollectionChangedNotifications()
        {
            // The serial number is captured once, so later collection notifications are matched
            // against this value even if the camera changes.
            var serialNumber = cameraService.TryGetCamera(cameraId)?.SerialNumber;
            if (serialNumber == null)
            {
                Log.Debug($"Camera with id {cameraId} has been removed.");
                return;
            }

            cameraChangedSubscription = cameraCollectionChangeNotifier.CameraCollectionChanges.ObserveOn(schedulerProvider.GetScheduler()).Subscribe(notification =>
            {
                // Only cameras with the same serial number as the focused camera are passed on;
                // notifications for other devices yield an empty sequence.
                AddOrRemoveCameras(notification.Cameras.Where(camera => camera.SerialNumber == serialNumber), notification.Action);
            });
        }

        /// <summary>
        /// Added cameras get status subscriptions and removing cameras lose theirs; any other
        /// action is ignored.
        /// </summary>
        private void AddOrRemoveCameras(IEnumerable<Camera> cameras, CameraCollectionChangeAction action)
        {
            if (action == CameraCollectionChangeAction.Added)
            {
                SubscribeToCameraStatusNotifications(cameras);
            }
            else if (action == CameraCollectionChangeAction.Removing)
            {
                RemoveCameras(cameras);
            }
        }

        /// <summary>
        /// Removing an id from the blocking set can re-enable the command, which is why the requery
        /// happens after the loop.
        /// </summary>
        private void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            foreach (var cameraToRemove in camerasToRemove)
            {
                camerasThatShouldPreventOpeningStorageDialog.Remove(cameraToRemove.Id);

                if (configurationStatusSubscriptions.TryRemove(cameraToRemove.Id, out var disposable))
                {
                    disposable.Dispose();
                }
            }

            commandManagerService.InvalidateRequerySuggested();
        }

        private void SubscribeToDeviceCamerasStatusNotifications()
        {
            var camerasForDevice = cameraService.GetCamerasForDevice(cameraId);
            SubscribeToCameraStatusNotifications(camerasForDevice);
        }

        /// <summary>
        /// Each subscription delivers on the scheduler from schedulerProvider, the same one used
        /// for collection changes.
        /// </summary>
        private void SubscribeToCameraStatusNotifications(IEnumerable<Camera> camerasToSubscribe)
        {
            foreach (var camera in camerasToSubscribe)
            {
                var subscription = configurationStatusService.ConfigurationStatusChanged(camera.Id)
                    .ObserveOn(schedulerProvider.GetScheduler())
                    .Subscribe(HandleStatusChanged);

                // If the camera already has a subscription, for example after a repeated Added
                // notification, the new one is disposed right away and the existing one is kept.
                if (!configurationStatusSubscriptions.TryAdd(camera.Id, subscription))
                {
                    subscription.Dispose();
                }
            }
        }

        /// <summary>
        /// The focused camera blocks the dialog while it is not configurable, and any other camera
        /// blocks it while its configuration is not complete. Example: focused camera configurable
        /// and a second camera reporting IsComplete false puts the second id in the set, so
        /// CanExecute stays false until that camera reports complete or is removed.
        /// </summary>
        private void HandleStatusChanged(CameraConfigurationStatusNotification statusNotification)
        {
            var cameraId = statusNotification.CameraId;
            var isFocusedCamera = cameraId == this.cameraId;
            var shouldPreventOpeningDialogByFocusedCamera = isFocusedCamera && !statusNotification.IsConfigurable;
            var shouldPreventOpeningDialogByOtherCamera = !isFocusedCamera && !statusNotification.IsComplete;

            if (shouldPreventOpeningDialogByFocusedCamera || shouldPreventOpeningDialogByOtherCamera)
            {
                camerasThatShouldPreventOpeningStorageDialog.Add(cameraId);
            }
            else
            {
                camerasThatShouldPreventOpeningStorageDialog.Remove(cameraId);
            }

            commandManagerService.InvalidateRequerySuggested();
        }
    }
}
