/*
 * Runs ordered operations on a camera or device and publishes per-operation progress. Once every
 * operation has finished, it validates the resulting configuration. The constructor subscribes to
 * removal notifications for cameras and for non-camera devices. Each one is republished as
 * "removed" only while holding the configuration lock for the affected keys, so the announcement
 * waits for any holder of those keys to release them. The lock keys are camera ids for cameras and
 * serial numbers for non-camera devices, as built by GetKey and GetKeys. Helpers turn operation
 * exceptions into telemetry and into error reports for cameras still in the site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using JetBrains.Annotations;
using Axis.Core.Contracts.Private;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using Common.Telemetry;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Telemetry;
using CameraCompanion.Configuration.Validators;

namespace CameraCompanion.Configuration.Operations.Private
{
    [SingleInstance]
    internal partial class ConfigurationService : IConfigurationService
    {
        [NotNull]
        private readonly ICameraService cameraService;

        [NotNull]
        private readonly ICameraErrorService cameraErrorService;

        /// <summary>
        /// Keyed by strings: the text of a camera id, or the serial number of a non-camera device.
        /// </summary>
        [NotNull]
        private readonly IConfigurationLocker<string> configurationLocker;

        [NotNull]
        private readonly IConfigurationStatusService configurationStatusService;

        [NotNull]
        private readonly IConfigurationErrorHandler configurationErrorHandler;

        [NotNull]
        private readonly IConnectionStatusService connectionStatusService;

        [NotNull]
        private readonly IValidatorService validatorService;

        [NotNull]
        private readonly ICameraCollectionChangePublisher cameraCollectionChangePublisher;

        [NotNull]
        private readonly IDeviceCollectionChangePublisher deviceCollectionChangePublisher;

        [NotNull]
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

        [NotNull]
        private readonly IDeviceFactory deviceFactory;

        [NotNull]
        private readonly ISiteInformationTracker siteInformationTracker;

        public ConfigurationService([NotNull] IConfigurationStatusService configurationStatusService,
                                    [NotNull] ICameraErrorService cameraErrorService,
                                    [NotNull] IConfigurationLocker<string> configurationLocker,
                                    [NotNull] ICameraService cameraService,
                                    [NotNull] ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
                                    [NotNull] IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
                                    [NotNull] IConfigurationErrorHandler configurationErrorHandler,
                                    [NotNull] IConnectionStatusService connectionStatusService,
                                    [NotNull] IValidatorService validatorService,
                                    [NotNull] ICameraCollectionChangePublisher cameraCollectionChangePublisher,
                                    [NotNull] IDeviceCollectionChangePublisher deviceCollectionChangePublisher,
                                    [NotNull] INonCameraDeviceSettingService nonCameraDeviceSettingService,
                                    [NotNull] IDeviceFactory deviceFactory, [NotNull] ISiteInformationTracker siteInformationTracker)
        {
            this.cameraService = cameraService;
            this.cameraErrorService = cameraErrorService;
            this.configurationStatusService = configurationStatusService;
            this.configurationLocker = configurationLocker;
            this.configurationErrorHandler = configurationErrorHandler;
            this.connectionStatusService = connectionStatusService;
            this.validatorService = validatorService;
            this.cameraCollectionChangePublisher = cameraCollectionChangePublisher;
            this.deviceCollectionChangePublisher = deviceCollectionChangePublisher;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.deviceFactory = deviceFactory;
            this.siteInformationTracker = siteInformationTracker;

            // Only Removing notifications are handled. The handler's task is not awaited because
            // Subscribe takes a synchronous callback, so it is handed to FailOnFaulted instead.
            cameraCollectionChangeNotifier
                .CameraCollectionChanges.Where(notification => notification.Action.Equals(CameraCollectionChangeAction.Removing))
                .Subscribe(n => HandleCameraRemovingNotificationAsync(n).FailOnFaulted());

            // The TryGetDevice condition limits this subscription to non-camera devices; camera
            // removals arrive through the camera subscription above. The out variable is not used.
            deviceCollectionChangeNotifier
                .DeviceCollectionChanges.Where(notification => notification.Action.Equals(DeviceCollectionChangeAction.Removing)
                                                               && nonCameraDeviceSettingService.TryGetDevice(notification.SerialNumber,
                                                                                                             out var nonCameraDevice))
                .Subscribe(n => HandleDeviceRemovingNotificationAsync(n).FailOnFaulted());
        }

        /// <summary>
        /// Defaults the error action to the error handler's dialog.
        /// </summary>
        public Task<bool> ConfigureCameraAsync(Camera camera, params ICameraOperation[] operations)
        {
            Parameter.RequiresNotNull(camera);

            return ConfigureCameraAsync(camera, configurationErrorHandler.ShowErrorDialog, operations);
        }

        public Task<bool> ConfigureCameraAsync(Camera camera, Action<IEnumerable<Camera>> onConfigurationErrorAction,
                                               params ICameraOperation[] cameraOperationsToExecute)
        {
            Parameter.RequiresNotNull(camera);

            return ConfigureAsync(camera, camera, onConfigurationErrorAction, cameraOperationsToExecute);
        }

        public Task<bool> ConfigureDeviceAsync(string serialNumber, params IDeviceOperation[] deviceOperationsToExecute)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // Same dialog default as the camera overload, but for a serial number.
            return ConfigureDeviceAsync(serialNumber, configurationErrorHandler.ShowErrorDialog, deviceOperationsToExecute);
        }

        public Task<bool> ConfigureDeviceAsync(string serialNumber, Action<Device> onConfigurationErrorAction,
                                               params IDeviceOperation[] deviceOperationsToExecute)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // The params array is copied into a list before being handed to the shared
            // ConfigureAsync.
            return ConfigureAsync(serialNumber, onConfigurationErrorAction, deviceOperationsToExecute.ToList());
        }

        /// <summary>
        /// Builds telemetry for a failed camera operation. An untrusted certificate is tagged with
        /// UntrustedCertificate. No-contact and invalid-credential errors, including the NVR
        /// variants, return early and are not tracked. Any other exception is tagged with the
        /// camera's current connection status.
        /// </summary>
        private async Task TrackErrorAsync(Camera camera, Exception e)
        {
            TrackData trackData;
            if (e is NoTrustException)
            {
                trackData = TrackData.Create()
                                     .AddErrorMessage(ConnectionStatus.UntrustedCertificate.ToInvariantString())
                                     .AddExceptionMessage(e.Message);
            }
            else if (e is NoContactException || e is InvalidCredentialsException
                     || e is Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrNoContactException
                     || e is Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrInvalidCredentialsException)
            {
                return;
            }
            else
            {
                ConnectionStatus status = connectionStatusService.GetStatus(camera.SerialNumber);
                trackData = TrackData.Create()
                                     .AddErrorMessage(status.ToInvariantString())
                                     .AddExceptionMessage(e.Message);
            }

            await siteInformationTracker.TrackCameraErrorInformationAsync(camera, trackData);
        }

        /// <summary>
        /// Skips cameras no longer known to the camera service, for example ones removed while the
        /// operation ran, so errors are only reported for cameras still present.
        /// </summary>
        private async Task ReportCameraErrorAsync(IEnumerable<Camera> cameras, Exception e)
        {
            foreach (Camera camera in cameras)
            {
                if (cameraService.TryGetCamera(camera.Id) != null)
                {
                    await cameraErrorService.ReportErrorAsync(camera, e);
                }
            }
        }

        /// <summary>
        /// Forwards to RunOperationsAsync with the arguments reordered.
        /// </summary>
        private Task RunConfigureOperationsAsync<T>(CameraId cameraId, string serialNumber, T operationSubject, bool isConfiguringDevice,
                                                    IEnumerable<IOperation<T>> operations)
        {
            return RunOperationsAsync(operationSubject, cameraId, serialNumber, isConfiguringDevice, operations);
        }

        /// <summary>
        /// Takes every key belonging to the device before announcing Removed, so the notice waits
        /// for any holder of those keys to release them.
        /// </summary>
        private async Task HandleDeviceRemovingNotificationAsync(DeviceCollectionChangeNotification notification)
        {
            using (await configurationLocker.LockAsync(GetKeys(notification.SerialNumber)))
            {
                deviceCollectionChangePublisher.Notify(notification.SerialNumber, DeviceCollectionChangeAction.Removed);
            }
        }

        /// <summary>
        /// Each camera is locked and announced on its own, and the cameras run concurrently;
        /// Task.WhenAll completes when all of them have.
        /// </summary>
        private Task HandleCameraRemovingNotificationAsync(CameraCollectionChangeNotification notification)
        {
            return Task.WhenAll(notification.Cameras.Select(NotifyCameraRemovedAsync));
        }

        private async Task NotifyCameraRemovedAsync(Camera camera)
        {
            using (await configurationLocker.LockAsync(GetKey(camera.Id)))
            {
                cameraCollectionChangePublisher.NotifyRemoved(new[] { camera });
            }
        }

        /// <summary>
        /// Runs the operations in order and updates each operation's state to Ongoing before it
        /// runs and Completed after it. Both notifications wrap the same OperationState objects, so
        /// each notification sent reflects the states as they are at that moment.
        /// </summary>
        private async Task RunOperationsAsync<T>(T subject, CameraId cameraId, string serialNumber, bool isConfiguringDevice,
                                                 IEnumerable<IOperation<T>> operations)
        {
            // Keyed by operation instance, so the same instance listed twice makes ToDictionary
            // throw. Because operations is enumerated again below, each pass must yield the same
            // instances or the dictionary lookup fails.
            Dictionary<IOperation<T>, OperationState> operationStates = operations.ToDictionary(operation => operation,
                                                                                                operation =>
                                                                                                    new OperationState(operation.Description,
                                                                                                                       OperationStatus
                                                                                                                           .NotStarted));

            CameraConfigurationStatusNotification notification =
                new CameraConfigurationStatusNotification(cameraId, operationStates.Values, isConfiguringDevice);
            DeviceStatusNotification deviceNotification = new DeviceStatusNotification(serialNumber, operationStates.Values);

            try
            {
                Log.Debug("Preparing to run operations on {0}, IsDeviceOperation: {1} Operation: {2}", notification.CameraId,
                          notification.IsConfiguringDevice, string.Join(",", operations));

                foreach (IOperation<T> operation in operations)
                {
                    OperationState operationState = operationStates[operation];
                    operationState.UpdateStatus(OperationStatus.Ongoing);
                    Log.Info($"Running operation {operation} on {cameraId}");

                    // Notifications are sent only when an operation starts. The last operation's
                    // Completed state is therefore not pushed from this loop.
                    NotifyStatusChanged(notification);
                    NotifyStatusChanged(deviceNotification);
                    // If an operation throws, the loop stops. That operation stays Ongoing, the
                    // later ones stay NotStarted, and the exception skips the validation below.
                    await operation.RunAsync(subject);
                    operationState.UpdateStatus(OperationStatus.Completed);
                    Log.Info($"Completed operation {operation} on {cameraId}");
                }
            }
            finally
            {
                Log.Debug("Completed operations on {0}, IsDeviceOperation: {1} Operation: {2}", notification.CameraId,
                          notification.IsConfiguringDevice, string.Join(",", operations));
            }

            // Reached only when every operation finished without throwing.
            await validatorService.ValidateConfigurationAsync(serialNumber, cameraId, isConfiguringDevice);
        }

        /// <summary>
        /// Runs with no camera (CameraId.None) publish only the device notification.
        /// </summary>
        private void NotifyStatusChanged(CameraConfigurationStatusNotification notification)
        {
            if (notification.CameraId != CameraId.None)
            {
                configurationStatusService.NotifyStatus(notification);
            }
        }

        private void NotifyStatusChanged(DeviceStatusNotification notification)
        {
            configurationStatusService.NotifyStatus(notification);
        }

        /// <summary>
        /// A non-camera device is locked by its own serial number. Otherwise the keys are the ids
        /// of the cameras on that device; for example, a device with two cameras gives two
        /// camera-id keys.
        /// </summary>
        private IEnumerable<string> GetKeys(string serialNumber)
        {
            return nonCameraDeviceSettingService.TryGetDevice(serialNumber, out NonCameraDevice nonCameraDevice)
                       ? new[] { nonCameraDevice.SerialNumber }
                       : cameraService.GetCamerasForDevice(serialNumber)
                                      .Select(c => GetKey(c.Id));
        }

        /// <summary>
        /// Camera-id keys must be built the same way everywhere, so that camera removal and device
        /// removal contend on the same lock entries.
        /// </summary>
        private static string GetKey(CameraId cameraId)
        {
            return cameraId.ToString();
        }

        private bool IsStillInSite(CameraId cameraId)
        {
            return cameraService.TryGetCamera(cameraId, out Camera _);
        }

        /// <summary>
        /// A serial number counts as still in the site if it belongs to either a non-camera device
        /// or a camera device.
        /// </summary>
        private bool IsStillInSite(string serialNumber)
        {
            return nonCameraDeviceSettingService.TryGetDevice(serialNumber, out _) || cameraService.TryGetDevice(serialNumber, out _);
        }
    }
}
