/*
 * Base command that opens a recording profile dialog for the selected camera and applies the
 * result. A cached "has storage" flag is refreshed whenever the selected camera or storage
 * changes; CanExecute combines it with a selected camera and an Ok configuration status. Executing
 * loads record configurations, stream profiles, device info and capabilities behind a progress
 * dialog, then shows the profile dialog modally. On acceptance it either disables the matching
 * recording, or publishes a setting-changed notification and runs the subclass's store step
 * through the configuration service. That run adds a synchronize step when the recorded-video
 * device differs from the camera's own device. On cancel it may stop the VMD application.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Axis.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.Status;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Configuration.Operations;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Firmware;
    using CameraCompanion.Devices.Refresh;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Properties;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.Info;
    using CameraCompanion.Recordings.MotionDetection;
    using CameraCompanion.Recordings.Profiles;
    using CameraCompanion.Recordings.RecordedVideoProvider;
    using global::Common;
    using global::Common.Commands;
    using global::Common.Mediating;
    using Devices;

    internal abstract class OpenProfileDialogCommand : AsyncCommandBase
    {
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IProgressService progressService;
        private readonly Func<ProfileDialogParameters, IProfileDialogViewModel> profileDialogProvider;
        private readonly ICameraSelectionService cameraSelectionService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IEnableDisableRecordingService enableDisableRecordingService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IMediator mediator;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IConfigurationService configurationService;
        private readonly IRefreshCameraOperation refreshCameraOperation;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IRecordingInfoService recordingInfoService;
        private readonly IVmdApplicationService vmdApplicationService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Written only by UpdateIfSelectedCameraHasStorageAsync. It stays false until the first
        /// selection or storage notification has been handled, so CanExecute is false before then.
        /// </summary>
        private bool selectedCameraHasStorage;

        /// <summary>
        /// Decides which record configuration is edited and which is the additional one, and which
        /// RecordingInfoType the change notification carries.
        /// </summary>
        protected abstract bool IsMotionRecordingType { get; }

        protected abstract string DialogTitle { get; }

        /// <summary>
        /// Subclass hook that writes the accepted profile to the device. It runs inside the
        /// CameraOperation built by UpdateSettingsAsync, before any synchronize and refresh steps.
        /// </summary>
        protected abstract Task StoreUpdatedProfileAsync(IProfileDialogViewModel dialogViewModel, CameraId cameraId);

        /// <summary>
        /// storageChangedMediator is only used to subscribe here and is not stored. Both
        /// subscriptions ignore the payload and re-read the currently selected camera when they
        /// run.
        /// </summary>
        protected OpenProfileDialogCommand(
            IToVapixDeviceConverter toVapixDeviceConverter,
            IDeviceInfoCache deviceInfoCache,
            IProgressService progressService,
            Func<ProfileDialogParameters, IProfileDialogViewModel> profileDialogProvider,
            ICameraSelectionService cameraSelectionService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            ICameraService cameraService,
            IViewService viewService,
            IRecordConfigurationService recordConfigurationService,
            IStreamProfileService streamProfileService,
            IEnableDisableRecordingService enableDisableRecordingService,
            ISelectedStorageService selectedStorageService,
            IStorageChangedMediator storageChangedMediator,
            ICommandManagerService commandManagerService,
            IMediator mediator,
            IConfigurationStatusService configurationStatusService,
            IConfigurationService configurationService,
            IRefreshCameraOperation refreshCameraOperation,
            IRefreshDeviceOperation refreshDeviceOperation,
            IRecordingInfoService recordingInfoService,
            IVmdApplicationService vmdApplicationService,
            IRecordedVideoProviderService recordedVideoProviderService,
            Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.refreshCameraOperation = refreshCameraOperation;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.recordingInfoService = recordingInfoService;
            this.vmdApplicationService = vmdApplicationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.synchronizeOperationProvider = synchronizeOperationProvider;
            this.deviceInfoCache = deviceInfoCache;
            this.progressService = progressService;
            this.profileDialogProvider = profileDialogProvider;
            this.cameraSelectionService = cameraSelectionService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.cameraService = cameraService;
            this.viewService = viewService;
            this.recordConfigurationService = recordConfigurationService;
            this.streamProfileService = streamProfileService;
            this.enableDisableRecordingService = enableDisableRecordingService;
            this.selectedStorageService = selectedStorageService;
            this.commandManagerService = commandManagerService;
            this.mediator = mediator;
            this.configurationStatusService = configurationStatusService;
            this.configurationService = configurationService;

            // The returned task is not awaited; FailOnFaulted is attached so a fault in the
            // storage lookup is not left unobserved.
            cameraSelectionService.SelectedCameraChanged.Subscribe(
                c => UpdateIfSelectedCameraHasStorageAsync().FailOnFaulted());

            storageChangedMediator.StorageChangedObservable.Subscribe(
                n => UpdateIfSelectedCameraHasStorageAsync().FailOnFaulted());
        }

        public override bool CanExecute(object parameter = null)
        {
            // The && chain short-circuits, so the configuration status is queried only when a
            // camera is selected and has storage.
            return this.cameraSelectionService.SelectedCamera != CameraId.None &&
                 this.selectedCameraHasStorage &&
                 this.ConfigurationStatusIsValid();
        }

        public override Task ExecuteAsync(object parameter = null)
        {
            return this.ShowProfileDialogAsync();
        }

        private bool ConfigurationStatusIsValid()
        {
            CameraConfigurationStatusNotification notification = this.configurationStatusService.TryGetCurrentStatus(this.cameraSelectionService.SelectedCamera);
            // A camera with no status yet yields a null notification. The null-conditional then
            // compares null with Ok, which is false, so the command stays disabled.
            return notification?.Status == ConfigurationStatus.Ok;
        }

        private async Task UpdateIfSelectedCameraHasStorageAsync()
        {
            // Reads the selection at the time the handler runs rather than taking it from the
            // notification. Overlapping runs therefore all use the latest selection.
            CameraId cameraId = this.cameraSelectionService.SelectedCamera;
            IStorage selectedStorage = await this.selectedStorageService.GetSelectedStorageAsync(cameraId);
            this.selectedCameraHasStorage = selectedStorage != null;
            // Asks the command manager to re-query CanExecute so bound controls pick up the new
            // flag value.
            this.commandManagerService.InvalidateRequerySuggested();
        }

        private async Task ShowProfileDialogAsync()
        {
            // The load is started before the progress dialog is shown. The running task is handed
            // to the progress service, which awaits it while displaying the progress and error
            // texts.
            Task<IProfileDialogViewModel> loadTask = this.CreateProfileDialogViewModelAsync();
            try
            {
                // Captured once, so a selection change while the dialog is open does not redirect
                // the disable or save to another camera.
                var selectedCamera = this.cameraSelectionService.SelectedCamera;
                var dialogViewModel = await this.progressService.ShowProgressDialogAsync(
                    loadTask,
                    this.DialogTitle,
                    Resources.RecordingSettingDialog_Progress,
                    Resources.RecordingSettingDialog_Error,
                    null,
                    null);

                // The view model is null when the selected camera could not be resolved during
                // loading. ShowDialog returns a nullable bool, and only an explicit true counts as
                // acceptance.
                if (dialogViewModel != null &&
                    this.viewService.ShowDialog<ProfileDialog>(dialogViewModel) == true)
                {
                    // An accepted but disabled profile only turns off the existing recording of
                    // the currently chosen type. No change notification is sent and nothing is
                    // stored.
                    if (!dialogViewModel.IsEnabled)
                    {
                        await this.DisableRecordingsAsync(selectedCamera, dialogViewModel.MotionSelectionControlViewModel.CurrentRecordingType);
                    }
                    else
                    {
                        // Published before the settings are stored. Listeners are informed even if
                        // the later configuration run fails.
                        this.mediator.NotifyNewData(
                            new CameraRecordSettingChanged(
                                selectedCamera,
                                this.IsMotionRecordingType ? RecordingInfoType.Motion : RecordingInfoType.Continuous,
                                true,
                                true));

                        // The camera may have been removed while the dialog was open. If it has,
                        // the notification has already gone out but nothing is stored.
                        if (this.cameraService.TryGetCamera(selectedCamera, out Camera camera))
                        {
                            await this.UpdateSettingsAsync(dialogViewModel, camera);
                        }
                    }
                }
                else if (dialogViewModel != null)
                {
                    // Reached when the dialog was dismissed. The VMD4 application is stopped
                    // unless the dialog's current choice is Vmd4 or VmdUniversal. For example, a
                    // cancelled dialog showing Continuous still issues a VMD4 stop.
                    if (dialogViewModel.MotionSelectionControlViewModel.CurrentRecordingType != RecordingType.Vmd4
                        && dialogViewModel.MotionSelectionControlViewModel.CurrentRecordingType != RecordingType.VmdUniversal)
                    {
                        // Not awaited. StopVmdApplicationAsync re-reads the selected camera itself
                        // and logs its own non-fatal failures.
                        this.StopVmdApplicationAsync(RecordingType.Vmd4).FailOnFaulted();
                    }
                }
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Error when getting recording settings: {vapixException}");
            }
            catch (RepairableConfigurationException repairableException)
            {
                Log.Warn($"Error when getting recording settings: {repairableException}");
            }
            catch (UpgradeStreamProfilesAndActionRulesException upgradeException)
            {
                Log.Warn($"Error when getting recording settings: {upgradeException}");
            }
        }

        /// <summary>
        /// Wraps the subclass store step in a CameraOperation. It then chooses between a single
        /// camera configuration run and a paired device-plus-camera run, depending on which device
        /// the recorded-video provider reports for this camera's serial number.
        /// </summary>
        private async Task UpdateSettingsAsync(IProfileDialogViewModel dialogViewModel, Camera camera)
        {
            var operation = new CameraOperation(_ =>
            {
                return this.StoreUpdatedProfileAsync(dialogViewModel, camera.Id);
            });

            Device devcieForMe = this.recordedVideoProviderService.GetDevice(camera.SerialNumber);
            // Same device: the store step and a camera refresh run in one configuration pass.
            if (devcieForMe == camera.Device)
            {
                await this.configurationService.ConfigureCameraAsync(
                    camera,
                    operation,
                    this.refreshCameraOperation).ConfigureAwait(false);
            }
            else
            {
                // Different device: one synchronize operation is created for both serial numbers.
                // It is shared by the device pass and the camera pass.
                ISynchronizeOperation synchronize = this.synchronizeOperationProvider(new List<string> { devcieForMe.SerialNumber, camera.SerialNumber });

                // Started without awaiting, so the device pass and the camera pass run
                // concurrently.
                Task<bool> configureDeviceTask = this.configurationService.ConfigureDeviceAsync(
                           devcieForMe.SerialNumber,
                           synchronize,
                           this.refreshDeviceOperation);

                // Camera pass order: store the profile, synchronize on the camera's device, wait
                // until the device pass task finishes, then refresh the camera.
                Task<bool> configureCameraTask = this.configurationService.ConfigureCameraAsync(
                    camera,
                    operation,
                    new CameraOperation(c => synchronize.RunAsync(c.Device)),
                    new WaitOperation(() => configureDeviceTask, string.Empty),
                    this.refreshCameraOperation);

                // Waits for both passes. Their boolean results are not inspected, and a fault in
                // either task is rethrown here.
                await Task.WhenAll(configureDeviceTask, configureCameraTask);
            }
        }

        private async Task StopVmdApplicationAsync(RecordingType recordingType)
        {
            // Uses the selection at the time this runs. If no camera resolves, nothing is stopped.
            if (this.cameraService.TryGetCamera(this.cameraSelectionService.SelectedCamera, out var camera))
            {
                try
                {
                    await this.vmdApplicationService.StopAsync(camera.Device, recordingType, CancellationToken.None);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    Log.Warn($"Failed to stop VMD application. {ex}");
                }
            }
        }

        /// <summary>
        /// Fetches the camera's recording infos and switches off the one whose type matches the
        /// dialog's current choice. If none matches, it logs a warning and leaves recording state
        /// unchanged.
        /// </summary>
        private async Task DisableRecordingsAsync(CameraId cameraId, RecordingType recordingType)
        {
            IReadOnlyList<IRecordingInfo> recordingInfoList = await this.recordingInfoService.GetRecordingInfoListAsync(cameraId);
            var recordingInfo = TryGetValidRecordingInfo(recordingInfoList, recordingType);

            if (recordingInfo == null)
            {
                Log.Warn($"No valid recording info found for {cameraId}. Unable to change setting.");
                return;
            }

            await this.enableDisableRecordingService.SetRecordingStateAsync(recordingInfo, false);
        }

        /// <summary>
        /// Entries that are not ValidRecordingInfo are skipped. SingleOrDefault returns null for no
        /// match and throws if two valid entries share the type. For example, with [invalid,
        /// Continuous, Motion] and Motion requested, the Motion entry is returned.
        /// </summary>
        private static ValidRecordingInfo TryGetValidRecordingInfo(
            IReadOnlyList<IRecordingInfo> recordingInfoList,
            RecordingType recordingType)
        {
            return recordingInfoList.OfType<ValidRecordingInfo>().SingleOrDefault(ri => ri.RecordingType == recordingType);
        }

        private async Task<IProfileDialogViewModel> CreateProfileDialogViewModelAsync()
        {
            CameraId selectedCamera = this.cameraSelectionService.SelectedCamera;
            // This overload returns null for an unknown id. That makes the whole load return null,
            // and the dialog is then skipped.
            var camera = this.cameraService.TryGetCamera(selectedCamera);

            if (camera == null)
            {
                return null;
            }

            VapixCamera vapixCamera = await this.toVapixDeviceConverter.ToVapixCameraAsync(camera);
            IEnumerable<CameraRecordConfiguration> cameraRecordConfigurationList = await this.recordConfigurationService.GetCameraRecordConfigurationAsync(camera, CancellationToken.None);

            // With the motion flag, the edited configuration is the first motion-or-custom one.
            // Without it, the edited configuration is the Continuous one.
            CameraRecordConfiguration recordConfiguration =
                this.IsMotionRecordingType ?
                    cameraRecordConfigurationList.FirstOrDefault(rc => rc.RecordingType.IsMotionOrCustomType()) :
                    cameraRecordConfigurationList.FirstOrDefault(rc => rc.RecordingType == RecordingType.Continuous);

            if (recordConfiguration == null)
            {
                // Thrown inside the load task. ShowProfileDialogAsync catches it, logs it, and no
                // dialog opens.
                throw new RepairableConfigurationException("Action rule is missing");
            }

            // The opposite type from the edited one. It must also exist, although only its active
            // schedule ids are used.
            CameraRecordConfiguration additionalRecordConfiguration =
                this.IsMotionRecordingType ?
                    cameraRecordConfigurationList.FirstOrDefault(rc => rc.RecordingType == RecordingType.Continuous) :
                    cameraRecordConfigurationList.FirstOrDefault(rc => rc.RecordingType.IsMotionOrCustomType());

            if (additionalRecordConfiguration == null)
            {
                throw new RepairableConfigurationException("Action rule is missing");
            }

            // A null list from the additional configuration becomes empty. The edited
            // configuration's ActiveScheduleIds are passed on unchanged.
            IEnumerable<string> additionalActiveScheduleIds = additionalRecordConfiguration.ActiveScheduleIds ?? Enumerable.Empty<string>();
            IEnumerable<StreamProfile> streamProfiles = await this.streamProfileService.GetHighAndLowStreamProfilesAsync(vapixCamera, CancellationToken.None);
            DeviceInfo deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);
            DeviceCapabilities deviceCapabilities = await this.deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);

            // ProfileDialogParameters takes positional arguments, so their order must match its
            // constructor. Several are consecutive booleans, where a swap would still compile.
            IProfileDialogViewModel dialogViewModel = this.profileDialogProvider(new ProfileDialogParameters(
                recordConfiguration.OnDeviceSerialNumber,
                camera,
                deviceCapabilities.HasPirSupport,
                recordConfiguration.ActiveScheduleIds,
                recordConfiguration.Schedules,
                recordConfiguration.RecordingType,
                recordConfiguration.StreamProfile,
                streamProfiles,
                additionalActiveScheduleIds,
                recordConfiguration.IsEnabled,
                deviceCapabilities.HasApplicationSupport,
                deviceCapabilities.HasVmd3Support,
                deviceCapabilities.HasVmd4Support,
                deviceCapabilities.HasVmdLiteSupport,
                deviceInfo.IsMultipleViewDevice,
                deviceInfo.IsMultiplePortDevice));

            Log.Info($"ControlEvent - Opening {recordConfiguration.RecordingType} profile dialog for {camera}");

            return dialogViewModel;
        }
    }
}
