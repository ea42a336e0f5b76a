/*
 * Prepares an NVR as network storage for a camera, and applies a new storage configuration to a
 * camera. InstallNvrAndUpdateNvrUsersAsync prepares the share on the NVR, installs its admin and
 * root users and registers the NVR with the site, then returns the share details.
 * ConfigureNewNetworkShareAsync pushes a configuration to the camera, refreshes the device and
 * then announces the selected storage that results. The two methods share no state beyond the
 * injected services.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class ChangeNetworkStorageService : IChangeNetworkStorageService
    {
        /// <summary>
        /// Prefix for the fallback share name. For serial "ABC123" the name becomes "share_ABC123".
        /// </summary>
        private const string ShareIdPrefix = "share_";
        
        private readonly INvrNetworkShareInstallationService nvrNetworkShareInstallationService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IChangeStorageConfigurationService changeStorageConfigurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly ICameraService cameraService;
        private readonly CameraCompanion.Configuration.Operations.IConfigurationService configurationService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IStorageChangedMediator storageChangedMediator;
        private readonly IAddDeviceToSiteService addDeviceToSiteService;

        public ChangeNetworkStorageService(
            INvrNetworkShareInstallationService nvrNetworkShareInstallationService,
            INvrUserInstallation nvrUserInstallation,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IChangeStorageConfigurationService changeStorageConfigurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            ICameraService cameraService,
            CameraCompanion.Configuration.Operations.IConfigurationService configurationService,
            ISelectedStorageService selectedStorageService,
            IStorageChangedMediator storageChangedMediator,
            IAddDeviceToSiteService addDeviceToSiteService)
        {
            
            this.nvrNetworkShareInstallationService = nvrNetworkShareInstallationService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.changeStorageConfigurationService = changeStorageConfigurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.cameraService = cameraService;
            this.configurationService = configurationService;
            this.selectedStorageService = selectedStorageService;
            this.storageChangedMediator = storageChangedMediator;
            this.addDeviceToSiteService = addDeviceToSiteService;
        }

        /// <summary>
        /// Share preparation, user installation and site registration run in that order, each
        /// awaited before the next, so an exception in one skips the later steps. The result is
        /// whatever PrepareStorageAsync returned, or a fallback built from the serial number and
        /// the NVR's cached connection address.
        /// </summary>
        public async Task<NetworkShareInfo> InstallNvrAndUpdateNvrUsersAsync(SelectableNvr selectedNvr, string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(selectedNvr, nameof(selectedNvr));
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));

            var nvrDeviceStorageInfo = new NvrDeviceStorageInfo(selectedNvr, serialNumber);

            var shareInfo = await nvrNetworkShareInstallationService.PrepareStorageAsync(nvrDeviceStorageInfo, serialNumber, ct);

            await CreateOrUpdateUsersOnNvrAsync(selectedNvr, ct);

            // The NVR is registered under its own serial number and name, not the camera's, with a
            // fixed product type.
            await addDeviceToSiteService.AddNonCameraDeviceAsync(selectedNvr.NvrDevice.SerialNumber, selectedNvr.Name, ProductType.PritaRo);

            var name = ShareIdPrefix + serialNumber;
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(selectedNvr.NvrDevice);

            // The fallback passes the prefixed name as both its first and third argument, the NVR
            // address second, and null for the last two.
            return shareInfo ?? new NetworkShareInfo(name, deviceConnectionInfo.Address, name, null, null);
        }

        /// <summary>
        /// Applies storageConfiguration to every known camera entry that has this camera's serial
        /// number, refreshes the device, then notifies listeners of its selected storage.
        /// </summary>
        public async Task ConfigureNewNetworkShareAsync(Camera camera, StorageConfiguration storageConfiguration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(storageConfiguration, nameof(storageConfiguration));

            // The matches are materialized into a list before the operations run, so the set of
            // cameras is fixed at call time. If no entry matches, the change call receives an
            // empty list.
            var cameras = cameraService.Cameras.Where(c => c.SerialNumber == camera.SerialNumber).ToList();
            
            // The configuration change is listed before the refresh operation, so the refresh
            // follows the writing of the new storage settings.
            await configurationService.ConfigureDeviceAsync(camera.SerialNumber, new IDeviceOperation[]
            {
                new DeviceOperation(_ => changeStorageConfigurationService.ChangeConfigurationAsync(cameras, storageConfiguration, ct)),
                refreshDeviceOperation
            });
            
            // The selection is read only after ConfigureDeviceAsync completes, so the mediator
            // receives it as it stands after the change and the refresh.
            var selectedStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            storageChangedMediator.OnStorageChanged(camera.Device, selectedStorage);
        }

        private Task CreateOrUpdateUsersOnNvrAsync(SelectableNvr selectedNvr, CancellationToken ct)
        {
            // Installs the admin user on the NVR and updates its root user, passing the
            // cancellation token through.
            return nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(selectedNvr.NvrDevice, ct);
        }
    }
}
