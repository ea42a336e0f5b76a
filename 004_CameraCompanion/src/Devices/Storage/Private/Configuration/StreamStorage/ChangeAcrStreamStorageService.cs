/*
 * Changes and tunes the recorder storage used by a camera. ChangeStorageAsync runs one device
 * operation on the camera: it checks contact, saves the recording action rules, uninstalls the old
 * storage, creates a new one on the recorder, refreshes the tunnel link and installs the new
 * storage with the saved rules. It then reports the resulting storage to the storage-changed
 * mediator. UpdateMaxAgeAsync runs a single max-age update operation through the configuration
 * service for both the recorder and the camera at once.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    internal class ChangeAcrStreamStorageService : IChangeAcrStreamStorageService
    {
        private readonly IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IActionRuleService actionRuleService;
        private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;
        private readonly INvrStorageConfigurationService nvrStorageConfigurationService;
        private readonly IAddDeviceToSiteService addDeviceToSiteService;
        private readonly IDeviceFactory deviceFactory;
        private readonly IStoredCamerasTunnelUpdater storedCamerasTunnelUpdater;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly ICameraService cameraService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IStorageChangedMediator storageChangedMediator;
        private readonly IConnectivityService connectivityService;
        private readonly IStreamStorageInstallationService streamStorageInstallationService;

        public ChangeAcrStreamStorageService(
            IConfigurationService configurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            IActionRuleService actionRuleService,
            INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper,
            INvrStorageConfigurationService nvrStorageConfigurationService,
            IAddDeviceToSiteService addDeviceToSiteService,
            IDeviceFactory deviceFactory,
            IStoredCamerasTunnelUpdater storedCamerasTunnelUpdater,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            ICameraService cameraService,
            ISelectedStorageService selectedStorageService,
            IStorageChangedMediator storageChangedMediator,
            IConnectivityService connectivityService,
            IStreamStorageInstallationService streamStorageInstallationService)
        {
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.actionRuleService = actionRuleService;
            this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
            this.nvrStorageConfigurationService = nvrStorageConfigurationService;
            this.addDeviceToSiteService = addDeviceToSiteService;
            this.deviceFactory = deviceFactory;
            this.storedCamerasTunnelUpdater = storedCamerasTunnelUpdater;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.cameraService = cameraService;
            this.selectedStorageService = selectedStorageService;
            this.storageChangedMediator = storageChangedMediator;
            this.connectivityService = connectivityService;
            this.streamStorageInstallationService = streamStorageInstallationService;
        }

        public async Task ChangeStorageAsync(WizardCamera wizardCamera, SelectableNvr selectedNvr, int? maxDays, bool haveStorage, CancellationToken ct)
        {
            Parameter.RequiresNotNull(wizardCamera, nameof(wizardCamera));
            Parameter.RequiresNotNull(selectedNvr, nameof(selectedNvr));

            // First take camera from ID if possible
            var camera = cameraService.TryGetCamera(wizardCamera.SerialNumber, wizardCamera.VideoSourceIndex);

            await configurationService.ConfigureDeviceAsync(wizardCamera.SerialNumber,
                new DeviceOperation(async _ =>
                {
                    try
                    {
						// Checking connectivity to avoid wrongly adding uninstall & install as storage-pending actions when the device is offline
						await CheckCameraConnectivityAsync(camera, ct);
						// Listed before the uninstall so the same rules can be handed to
						// InstallAsync afterwards.
						var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(wizardCamera.ToDevice(), wizardCamera.SerialNumber, ct);

						await streamStorageInstallationService.UninstallAsync(camera, ct);

						// The returned storage name links the new recorder share to the install
						// step below.
						var storageName = await nvrStorageConfigurationService.InstallNewStorageAsync(wizardCamera, maxDays, ct);

						// The NVR has created a new share, Tunnel info needs updating for later calls.
						await UpdateCameraLinkAsync(wizardCamera);

						// Runs after the tunnel update, so the install uses the new link created
						// for the share.
						await streamStorageInstallationService.InstallAsync(camera, storageName, actionRules, haveStorage, ct);
					}
					finally
					{
						// When we have created a new storage we'll always add the NVR to the site too.
						await addDeviceToSiteService.AddNonCameraDeviceAsync(selectedNvr.NvrDevice.SerialNumber, selectedNvr.Name, ProductType.PritaRo);
					}
				}),
                refreshDeviceOperation);

            // Read after the configuration completes, so the mediator is told about the storage
            // the camera now has.
            var newStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            storageChangedMediator.OnStorageChanged(camera.Device, newStorage);
        }
                
        public async Task UpdateMaxAgeAsync(Device device, string nvrSerial, string storageId, int? maxAge, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(nvrSerial, nameof(nvrSerial));
            Parameter.RequiresNotNull(storageId, nameof(storageId));
            Log.Info(string.Format(CultureInfo.InvariantCulture, "Updating volume {0} with max age {1}", storageId, maxAge));

            var nvrDevice = deviceFactory.Create(nvrSerial);

            // The same operation instance is passed to both configure calls below.
            var updateMaxAgeOperation = new Lazy<DeviceOperation>(() => new DeviceOperation(async _ =>
            {
                // A null maxAge is sent as 30. A false result only logs a warning, so the caller
                // is not told that the update failed.
                if (!await nvrStorageVolumeClientWrapper.UpdateStorageVolumeAsync(nvrDevice, storageId, maxAge ?? 30, ct))
                {
                    Log.Warn($"Failed to update volume on {nvrDevice} for {storageId}.");
                }
            }));

            var configureNvrTask = configurationService.ConfigureDeviceAsync(nvrDevice.SerialNumber,
                updateMaxAgeOperation.Value, refreshDeviceOperation);

            var configureCameraTask = configurationService.ConfigureDeviceAsync(device.SerialNumber,
                updateMaxAgeOperation.Value, refreshDeviceOperation);

            // The recorder and camera configurations run concurrently, and this waits until both
            // have finished.
            await Task.WhenAll(configureNvrTask, configureCameraTask);
        }
        
        private async Task CheckCameraConnectivityAsync(Camera camera, CancellationToken ct)
        {
            var result = await connectivityService.CheckConnectivityAsync(ProductType.Camera, camera.Device, ct);
            // Only NoContact stops the change; any other result lets it continue. The exception
            // stops the storage change before anything is uninstalled.
            if (result == ConnectivityResult.NoContact)
            {
                throw new NoContactException($"Can not contact device when changing storage {camera.Device}");
            }
        }

        private async Task UpdateCameraLinkAsync(WizardCamera wizardCamera)
        {
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(wizardCamera.SerialNumber);
            storedCamerasTunnelUpdater.UpdateCameraLink(wizardCamera.SerialNumber, connectionInfo.Tunnel);
        }
    }
}
