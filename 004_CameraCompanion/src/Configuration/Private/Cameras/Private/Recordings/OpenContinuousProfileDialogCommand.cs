namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Axis.Core.DependencyInjection;
    using Axis.UI.Mvvm;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.Status;
    using CameraCompanion.Common.UI.Progress;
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
    using global::Common.Mediating;
    using System;

    /// <summary>
    /// Opens the continuous recording settings of the selected camera (the continuous details
    /// pane's command). Registered as a single instance, as the motion one.
    /// </summary>
    [SingleInstance]
    internal class OpenContinuousProfileDialogCommand : OpenProfileDialogCommand
    {
        private readonly ICameraService cameraService;
        private readonly IContinuousSettingsService continuousSettingsService;

        public OpenContinuousProfileDialogCommand(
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
            IContinuousSettingsService continuousSettingsService,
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
            : base(
                  toVapixDeviceConverter,
                  deviceInfoCache,
                  progressService,
                  profileDialogProvider,
                  cameraSelectionService,
                  deviceCapabilitiesCache,
                  cameraService,
                  viewService,
                  recordConfigurationService,
                  streamProfileService,
                  enableDisableRecordingService,
                  selectedStorageService,
                  storageChangedMediator,
                  commandManagerService,
                  mediator,
                  configurationStatusService,
                  configurationService,
                  refreshCameraOperation,
                  refreshDeviceOperation,
                  recordingInfoService,
                  vmdApplicationService,
                  recordedVideoProviderService,
                  synchronizeOperationProvider)
        {
            this.cameraService = cameraService;
            this.continuousSettingsService = continuousSettingsService;
        }

        public override string TrackName { get; } = "Open continuous profile dialog command";

        /// <summary>
        /// Makes the base class edit the continuous record configuration.
        /// </summary>
        protected override bool IsMotionRecordingType => false;

        protected override string DialogTitle => Resources.RecordingSettingsContinuousDialog_Title;

        /// <summary>
        /// Called from inside a camera operation once the dialog was confirmed with recording
        /// enabled. If the camera is no longer known to the camera service, nothing is stored and
        /// no error is raised.
        /// </summary>
        protected override async Task StoreUpdatedProfileAsync(IProfileDialogViewModel dialogViewModel, CameraId cameraId)
        {
            if (this.cameraService.TryGetCamera(cameraId, out Camera camera))
            {
                await this.continuousSettingsService.UpdateContinuousRecordConfigurationAsync(camera, dialogViewModel);
            }
        }
    }
}
