/*
 * Command that opens the image settings dialog for the selected camera. It follows camera
 * selection and that camera's configuration status, and is executable only while a camera is
 * selected and reported configurable. On execution it fetches device info, the image parameter
 * tree and group info, then shows the dialog. Once the dialog returns, it waits for pending
 * settings to be applied and announces the dialog state as closed. If a video reload was requested
 * meanwhile, it restarts recordings, and it always asks for a new snapshot.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Commands;
using Common.Mediating;
using Parameter = Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    [SingleInstance]
    internal class OpenImageSettingsDialogCommand : AsyncCommandBase, IOpenImageSettingsDialogCommand
    {
        private readonly IImageSettingsParamterTreeRetriever imageSettingsParamterTreeRetriever;
        private readonly IViewService viewService;
        private readonly Func<Camera, ImageSettingsGroupParameters, IImageSettingsDialogViewModel>
            imageSettingsDialogViewModelProvider;

        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ICameraService cameraService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IMediator mediator;
        private readonly IConfigurationService configurationService;
        private readonly IRestartRecordingsOperation restartRecordingsOperation;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IGroupInfoService groupInfoService;
        private readonly IImageSettingsApplier<IParamClientWrapper> imageSettingsApplier;

        /// <summary>
        /// Written only by the selection and status handlers and read by CanExecute.
        /// </summary>
        private CameraId selectedCameraId;
        private bool isConfigurable;

        /// <summary>
        /// Belongs to the currently selected camera and is disposed on every selection change.
        /// </summary>
        private IDisposable configurationStatusSubscription;

        public OpenImageSettingsDialogCommand(
            IImageSettingsParamterTreeRetriever imageSettingsParamterTreeRetriever,
            IViewService viewService,
            Func<Camera, ImageSettingsGroupParameters, IImageSettingsDialogViewModel> provider,
            IDeviceInfoCache deviceInfoCache,
            IConfigurationStatusService configurationStatusService,
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            ICommandManagerService commandManagerService,
            IMediator mediator,
            IConfigurationService configurationService,
            IRestartRecordingsOperation restartRecordingsOperation,
            IImageSettingsApplier<IParamClientWrapper> imageSettingsApplier,
            IGroupInfoService groupInfoService)
        {
            TrackName = "Open image settings dialog command";

            this.imageSettingsParamterTreeRetriever = imageSettingsParamterTreeRetriever;
            this.viewService = viewService;
            imageSettingsDialogViewModelProvider = provider;
            this.deviceInfoCache = deviceInfoCache;
            this.configurationStatusService = configurationStatusService;
            this.cameraService = cameraService;
            this.commandManagerService = commandManagerService;
            this.mediator = mediator;
            this.configurationService = configurationService;
            this.restartRecordingsOperation = restartRecordingsOperation;
            this.imageSettingsApplier = imageSettingsApplier;
            this.groupInfoService = groupInfoService;

            // Each selection change rebuilds the status subscription through
            // HandleCameraSelectionChanged.
            cameraSelectionService.SelectedCameraChanged.Subscribe(HandleCameraSelectionChanged);
        }

        public override string TrackName { get; }

        public override bool CanExecute(object parameter = null)
        {
            return selectedCameraId != CameraId.None && isConfigurable;
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            // Each failed lookup ends execution silently, except a missing parameter tree, where
            // the helper has already shown an error box.
            if (cameraService.TryGetCamera(selectedCameraId, out var camera))
            {
                var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);
                if (deviceInfo != null)
                {
                    // Multiple-view devices always read image source 0. The camera's own
                    // VideoSourceIndex is still passed separately into the group parameters.
                    var imageSourceIndex = (ImageSourceIndex) (deviceInfo.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex);
                    var parameterTree = await TryRetrieveParameterTreeAsync(camera, imageSourceIndex);
                    if (parameterTree != null)
                    {
                        var groupInfoCache = await groupInfoService.GetGroupInfoCacheAsync(camera);

                        var recordingsNeedToBeRestarted = false;

                        // The closure sets the captured flag. The listener stays alive until the
                        // settings have been applied, so reload requests raised while applying are
                        // still seen.
                        using (var recordingsRestartingListener = mediator.DataObservable<VideoNeedsReloadNotification>().Subscribe(_ =>
                        {
                            recordingsNeedToBeRestarted = true;
                        }))
                        {
                            Log.Info($"Control Event - Opening image settings dialog for {camera}");

                            mediator.NotifyNewData(new ImageSettingsDialogState(isOpen: true));

                            var imageSettingsGroupParameters =
                                new ImageSettingsGroupParameters(deviceInfo, camera.VideoSourceIndex, imageSourceIndex, parameterTree,
                                    groupInfoCache);

                            viewService.ShowDialog<ImageSettingsDialog>(
                                imageSettingsDialogViewModelProvider(camera, imageSettingsGroupParameters));

                            // This runs before the closed state is published and the listener is
                            // disposed, so the restart decision covers changes that are still
                            // being applied.
                            await imageSettingsApplier.WaitForSettingsToBeAppliedAsync();

                            mediator.NotifyNewData(new ImageSettingsDialogState(isOpen: false));
                        }

                        // The restart runs outside the using block, after the listener has been
                        // disposed.
                        if (recordingsNeedToBeRestarted)
                        {
                            // Restart recording(s) if created video image settings are changed. (ACAP6-8942)
                            await configurationService.ConfigureCameraAsync(camera, restartRecordingsOperation)
                                .ConfigureAwait(false);
                        }

                        // ACAP6-11941 - Force snapshot reload. 
                        mediator.NotifyNewData(new Cameras.CameraSnapshot.ReloadSnapshot(camera.Device));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the tree retrieval as a camera operation through the configuration service, with a
        /// no-op configure action, and captures the result in a local. If nothing was retrieved, it
        /// shows an error box and returns null.
        /// </summary>
        private async Task<ParameterTree> TryRetrieveParameterTreeAsync(Camera selectedCamera, ImageSourceIndex imageSourceIndex)
        {
            ParameterTree parameterTree = null;
            ICameraOperation cameraOperation = new CameraOperation(async camera =>
            {
                parameterTree = await imageSettingsParamterTreeRetriever.RetrieveAsync(camera, (uint)imageSourceIndex);
            });
            await configurationService.ConfigureCameraAsync(selectedCamera, _ => { }, cameraOperation).ConfigureAwait(false);

            if (parameterTree == null)
            {
                viewService.ShowMessageBox(Resources.CouldNotGetCameraConfiguration, Resources.ImageSettingsTitle,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return parameterTree;
        }

        private void HandleCameraSelectionChanged(CameraId cameraId)
        {
            // Drops the old camera's subscription and resets isConfigurable before switching, so
            // the command never stays enabled on stale status.
            UnregisterSubscriptions();

            selectedCameraId = cameraId;
            if (selectedCameraId == CameraId.None)
            {
                UnregisterSubscriptions();
                return;
            }

            // From here on, only this camera's status changes decide isConfigurable.
            configurationStatusSubscription = configurationStatusService.ConfigurationStatusChanged(selectedCameraId)
                .Subscribe(HandleStatusChanged);
        }

        private void UnregisterSubscriptions()
        {
            configurationStatusSubscription?.Dispose();
            isConfigurable = false;
            // Asks the UI to query CanExecute again now that isConfigurable was reset.
            commandManagerService.InvalidateRequerySuggested();
        }

        private void HandleStatusChanged(CameraConfigurationStatusNotification status)
        {
            // Each status update re-enables or disables the command directly.
            isConfigurable = status.IsConfigurable;
            commandManagerService.InvalidateRequerySuggested();
        }
    }
}
