/*
 * Runs every registered validator plugin against cameras and reports the outcome. Requests come
 * from the notifier's observable, subscribed in the constructor, or from direct calls to
 * ValidateConfigurationAsync. Each request validates one camera or every camera of a device, then
 * notifies a device status with no operation states. For each camera all plugins run concurrently;
 * the failing result with the lowest priority is reported to the error service and, for a
 * ConfigurationError, sent to telemetry, while a full pass notifies a camera status with no
 * operation states. Disposing ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.Validators.Private.Notification;
using CameraCompanion.Telemetry;

namespace CameraCompanion.Configuration.Validators.Private
{
    [SingleInstance]
    internal class ValidatorService : IValidatorService, IAutoStartedPlugin, IDisposable
    {
        private readonly IEnumerable<IConfigurationValidatorPlugin> validatorPlugins;
        private readonly ICameraService cameraService;
        private readonly ICameraErrorService cameraErrorService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IDisposable validationRequestedSubscription;
        private readonly ISiteInformationTracker siteInformationTracker;

        public ValidatorService(IEnumerable<IConfigurationValidatorPlugin> validatorPlugins, ICameraService cameraService,
            ICameraErrorService cameraErrorService, IConfigurationStatusService configurationStatusService,
            IValidationRequestedNotifier validationRequestedNotifier, ISiteInformationTracker siteInformationTracker)
        {
            this.validatorPlugins = validatorPlugins;
            this.cameraService = cameraService;
            this.cameraErrorService = cameraErrorService;
            this.configurationStatusService = configurationStatusService;
            this.siteInformationTracker = siteInformationTracker;

            // The Rx callback does not await the returned task, so notifications arriving close
            // together can start validations that run at the same time.
            validationRequestedSubscription = validationRequestedNotifier.ValidationRequested
                .Subscribe(n => HandleValidationRequestedAsync(n).FailOnFaulted());
        }

        public async Task ValidateConfigurationAsync(string serialNumber, CameraId cameraId, bool validateDevice)
        {
            if (validateDevice)
            {
                // The camera id is used to find every camera of the same device.
                var cameras = cameraService.GetCamerasForDevice(cameraId);

                // Cameras are validated in parallel, and the method waits until every one has
                // finished before notifying the device status.
                await Task.WhenAll(Log.Context(() =>
                {
                    return cameras.Select(ValidateSingleCameraAsync);
                }));
            }
            else
            {
                // An unknown camera id validates nothing, yet the device status below is still
                // notified.
                if (cameraService.TryGetCamera(cameraId, out var camera))
                {
                    await Log.Context(() =>
                    {
                        return ValidateSingleCameraAsync(camera);
                    });
                }
            }
            
            // Reached on both paths, including when no camera was found.
            configurationStatusService.NotifyStatus(new DeviceStatusNotification(serialNumber, Enumerable.Empty<OperationState>()));
        }

        public void Dispose()
        {
            validationRequestedSubscription.Dispose();
        }

        public void Start()
        {
            
        }

        private Task HandleValidationRequestedAsync(ValidationRequiredNotification notification)
        {
            return ValidateConfigurationAsync(notification.SerialNumber, notification.CameraId, notification.ValidateDevice);
        }

        private async Task ValidateSingleCameraAsync(Camera camera)
        {
            Log.Info($"Validating. {camera}.");

            // Every plugin runs at once; if any plugin throws, awaiting WhenAll rethrows and no
            // result is reported for this camera.
            ValidationResult failedValidation = (await Task.WhenAll(validatorPlugins.Select(p =>
                {
                    return p.ValidateAsync(camera);
                })))
                .OrderBy(v => v.Priority)
                .FirstOrDefault(v => !v.IsOk);

            // FirstOrDefault gives null when every result is ok, and also when no plugins are
            // registered, so zero plugins counts as a pass.
            if (failedValidation != null)
            {
                Log.Warn($"Failed validation. {camera}.");
                // Only one error per camera is reported: if two plugins fail, only the failing
                // result whose Priority sorts first is passed on.
                cameraErrorService.ReportValidationError(failedValidation.Error);

                // Other error types are reported to the error service but not sent to telemetry.
                if (failedValidation.Error is ConfigurationError)
                {
                    await TrackFailedValidationResultAsync(failedValidation);
                }
            }
            else
            {
                Log.Info($"Passed validation. {camera}.");
                NotifySuccessfulOperation(camera);
            }
        }

        private async Task TrackFailedValidationResultAsync(ValidationResult failedValidation)
        {
            // The camera comes from the error, which the plugin built from the camera it
            // validated.
            var camera = failedValidation.Error.Camera;
            var trackData = global::Common.Telemetry.TrackData.Create()
                .AddErrorMessage(failedValidation.Error.TrackName)
                .AddConfigurationStatus(failedValidation.Error.ConfigurationStatus);
            
            await siteInformationTracker.TrackCameraErrorInformationAsync(camera, trackData);
        }

        private void NotifySuccessfulOperation(Camera camera)
        {
            configurationStatusService.NotifyStatus(new CameraConfigurationStatusNotification(camera.Id, Enumerable.Empty<OperationState>(), false));
        }
    }
}
