/*
 * Restores or factory-defaults an NVR and coordinates the devices that depend on it. RestoreAsync
 * gathers the affected devices, then starts one maintenance chain per affected device on the
 * thread pool and one chain for the NVR itself. The chains share three Lazy tasks: stopping
 * recordings, removing tunnel links and the restore itself. Because of that sharing, each of those
 * runs once no matter how many chains await it. After the restore, the NVR is reconfigured through
 * a device object built with default credentials. Each affected device waits for connectivity and
 * then gets its missing stream profiles installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Nvr.Configuration;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Devices.Restore.Private
{
    internal class RestoreNvrService : IRestoreNvrService
    {
        private readonly IFactoryDefaultService factoryDefaultService;
        private readonly INvrService nvrService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IAddonInstallationService addonInstallationService;
        private readonly INvrConfigurationService nvrConfigurationService;
        private readonly IDeviceFactory deviceFactory;

        /// <summary>
        /// Builds a synchronize operation for a list of serial numbers. RestoreAsync passes the
        /// affected devices plus the NVR.
        /// </summary>
        private readonly Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider;

        private readonly INvrRelatedDevicesCacheService nvrRelatedDevicesCacheService;
        private readonly ISynchronizedConfigurationService synchronizedConfigurationService;
        /// <summary>
        /// Builds an operation from a task factory and a progress text. It is used to let a chain
        /// wait on one of the shared Lazy tasks.
        /// </summary>
        private readonly Func<Func<Task>, string, IWaitOperation> waitOperationProvider;

        private readonly IBlockingConfigurationOperationService maintenanceOperationService;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly ICertificateListSettingsService certificateListSettingsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly IStreamProfilesConfigurationService streamProfilesConfigurationService;
        private readonly IDeviceAttributesStore deviceAttributesStore;
        private readonly ICameraService cameraService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;
        private readonly IProductTypeService productTypeService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly INvrDiskEncryptionService nvrDiskEncryptionService;

        public RestoreNvrService(
            IFactoryDefaultService factoryDefaultService,
            INvrService nvrService,
            INvrUserInstallation nvrUserInstallation,
            IAddonInstallationService addonInstallationService,
            INvrConfigurationService nvrConfigurationService,
            IDeviceFactory deviceFactory,
            Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider,
            INvrRelatedDevicesCacheService nvrRelatedDevicesCacheService,
            ISynchronizedConfigurationService synchronizedConfigurationService,
            Func<Func<Task>, string, IWaitOperation> waitOperationProvider,
            IBlockingConfigurationOperationService maintenanceOperationService,
            IConnectionStatusService connectionStatusService,
            ICertificateListSettingsService certificateListSettingsService,
            IInternetSiteSyncService internetSiteSyncService,
            IStreamProfilesConfigurationService streamProfilesConfigurationService,
            IDeviceAttributesStore deviceAttributesStore,
            ICameraService cameraService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IDeviceConnectionInfoCache connectionInfoCache,
            IProductTypeService productTypeService,
            IRecordedVideoProviderService recordedVideoProviderService,
            INvrDiskEncryptionService nvrDiskEncryptionService)
        {
            this.factoryDefaultService = factoryDefaultService;
            this.nvrService = nvrService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.addonInstallationService = addonInstallationService;
            this.nvrConfigurationService = nvrConfigurationService;
            this.deviceFactory = deviceFactory;
            this.synchronizeOperationProvider = synchronizeOperationProvider;
            this.nvrRelatedDevicesCacheService = nvrRelatedDevicesCacheService;
            this.synchronizedConfigurationService = synchronizedConfigurationService;
            this.waitOperationProvider = waitOperationProvider;
            this.maintenanceOperationService = maintenanceOperationService;
            this.connectionStatusService = connectionStatusService;
            this.certificateListSettingsService = certificateListSettingsService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.streamProfilesConfigurationService = streamProfilesConfigurationService;
            this.deviceAttributesStore = deviceAttributesStore;
            this.cameraService = cameraService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.connectionInfoCache = connectionInfoCache;
            this.productTypeService = productTypeService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.nvrDiskEncryptionService = nvrDiskEncryptionService;
        }

        public async Task RestoreAsync(string serialNumber, MaintenanceOperation operation)
        {
            // An unknown serial number ends the call with a warning, and nothing else happens.
            if (!nvrService.TryGetDevice(serialNumber, out Device nvr))
            {
                Log.Warn("No device selected. Will not attempt to restore any device.");
                return;
            }

            var affectedDevices = await nvrRelatedDevicesCacheService.GetAffectedDevicesAsync(serialNumber);
            // Only the affected devices that have a share on this NVR have their recordings
            // stopped.
            var toggleRecordingDevices = await nvrRelatedDevicesCacheService.FilterDevicesWithShareOnNvrAsync(affectedDevices, serialNumber);
            // This object is created before the restore with the default user name and password,
            // and ConfigureNvrAsync uses it afterwards. The existing nvr object keeps its current
            // credentials, and its password becomes the disk password.
            var defaultedAcr = deviceFactory.Create(nvr.SerialNumber, new System.Net.NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword));

            var affectedDeviceSerialNumbers = affectedDevices.Select(d => d.SerialNumber).ToList();
            // The NVR's own serial is appended so one synchronize operation covers every chain.
            // For example, affected cameras A and B yield [A, B, NVR].
            affectedDeviceSerialNumbers.Add(serialNumber);
            var synchronizeOperation = synchronizeOperationProvider(affectedDeviceSerialNumbers);

            Log.Info($"Restore {serialNumber}. Affected devices: {string.Join(", ", affectedDevices)}. Restart recordings: {string.Join(", ", toggleRecordingDevices)}.");

            // Lazy<Task> defaults to thread-safe execution and publication. So although the
            // per-device chains run concurrently on the thread pool, the restore, the recording
            // stop and the tunnel-link removal each start once, on the first access to Value.
            // Every later access awaits that same task.
            var lazyRestoreTask = new Lazy<Task>(() => CreateRestoreOperationAsync(operation, nvr));
            var lazyStopRecordings = new Lazy<Task>(() => synchronizedConfigurationService.StopRecordingsAsync(toggleRecordingDevices));
            var lazyRemoveTunnelLinks = new Lazy<Task>(() => synchronizedConfigurationService.RemoveTunnelLinksAsync(affectedDevices));
            foreach (var affectedDevice in affectedDevices)
            {
                // Each call returns immediately, and the device's chain runs in the background via
                // Task.Run.
                ExecuteMaintenanceOperationOnAffectedDevice(affectedDevice, serialNumber, synchronizeOperation,
                    lazyStopRecordings, lazyRemoveTunnelLinks, lazyRestoreTask);
            }

            var operations = new List<IDeviceOperation>
            {
                new DeviceOperation(async device =>
                {
                    await synchronizeOperation.RunAsync(device);
                    // The NVR chain only waits for recordings to stop; tunnel links are removed by
                    // the affected-device chains.
                    await waitOperationProvider(() => lazyStopRecordings.Value, "").RunAsync(device);
                }, synchronizeOperation.Description),
                new DeviceOperation(a => lazyRestoreTask.Value, Properties.Resources.ConfigurationProgress_NvrRestore),
                new DeviceOperation(d => ConfigureNvrAsync(defaultedAcr, nvr.Credentials.Password), "")
            };

            // This call is not awaited, so RestoreAsync returns without waiting for the NVR chain.
            // FailOnFaulted is attached to the returned task instead.
            maintenanceOperationService.RunMaintenanceOperationsAsync(serialNumber, operations.ToArray()).FailOnFaulted();
        }

        /// <summary>
        /// Runs one affected device through synchronize, stop recordings and tunnel-link removal.
        /// It then waits for the shared restore, waits for the device to reconnect, and finally
        /// restores the device's stream profiles.
        /// </summary>
        private void ExecuteMaintenanceOperationOnAffectedDevice(
            Device affectedDevice,
            string serialNumber,
            ISynchronizeOperation synchronizeOperation,
            Lazy<Task> lazyStopRecordings,
            Lazy<Task> lazyRemoveTunnelLinks,
            Lazy<Task> lazyRestoreTask)
        {
            Task.Run(async () =>
            {
                // The status is read before any operation runs. It is passed to the later
                // connectivity wait as the status the device had before the restore.
                var connectionStatus = connectionStatusService.GetStatus(affectedDevice.SerialNumber);
                // This value is used only for the log line below.
                var hasDeviceShareOnNVR = await nvrRelatedDevicesCacheService.HasDeviceShareOnNvrAsync(affectedDevice, serialNumber);
                Log.Info($"{affectedDevice} has {(hasDeviceShareOnNVR ? "share" : "no share")} on {serialNumber}.");

                var operations = new List<IDeviceOperation>
                {
                    new DeviceOperation(async device =>
                    {
                        await synchronizeOperation.RunAsync(device);
                        // Stopping recordings and removing tunnel links are awaited only after
                        // this device's synchronize step, and concurrently running chains share
                        // the same tasks.
                        await lazyStopRecordings.Value;
                        await lazyRemoveTunnelLinks.Value;
                    }, synchronizeOperation.Description),
                    waitOperationProvider(() => lazyRestoreTask.Value, Properties.Resources.ConfigurationProgress_NvrRestore),
                    new DeviceOperation(a => synchronizedConfigurationService.WaitForDeviceConnectionAsync(affectedDevice, connectionStatus),
                        Properties.Resources.ConfigurationProgress_WaitingForDeviceConnectivity),
                    new DeviceOperation(d => RestoreStreamProfilesAsync(affectedDevice, CancellationToken.None), "")
                };

                // Unlike the NVR chain, this call is awaited inside the Task.Run body. Its
                // failures therefore surface on the task that Task.Run returns.
                await maintenanceOperationService.RunMaintenanceOperationsAsync(affectedDevice.SerialNumber, Actions.DoNothing, operations.ToArray());
            }).FailOnFaulted();
        }

        /// <summary>
        /// Installs missing stream profiles on every camera of a device that lacks local storage
        /// support. Devices that do have local storage return right away.
        /// </summary>
        private async Task RestoreStreamProfilesAsync(Device device, CancellationToken ct)
        {
            var productType = await productTypeService.GetAsync(device.SerialNumber);
            if ((await deviceAttributesStore.GetDeviceAttributesAsync(device, productType)).HasLocalStorageSupport)
            {
                return;
            }

            var cameras = cameraService.GetCamerasForDevice(device);

            try
            {
                var rvp = recordedVideoProviderService.GetDevice(device.SerialNumber);
                // Profiles for all cameras are installed concurrently against the device's
                // recorded-video provider. With no cameras, WhenAll completes at once.
                await Task.WhenAll(cameras.Select(camera =>
                    streamProfilesConfigurationService.InstallMissingProfilesAsync(rvp, camera, ct)).ToList());
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // Non-fatal failures, including those from GetDevice, are logged and swallowed, so
                // this step does not fault the device's chain.
                Log.Warn($"Could not install missing stream profiles on device {device}. Exception: {ex}.");
            }
        }

        /// <summary>
        /// MaintenanceOperation.FactoryDefault selects a factory default, and any other value
        /// selects a device restore; both use product type PritaRo.
        /// </summary>
        private Task CreateRestoreOperationAsync(MaintenanceOperation operation, Device nvr)
        {
            return operation == MaintenanceOperation.FactoryDefault
                ? factoryDefaultService.FactoryDefaultAsync(nvr, ProductType.PritaRo, CancellationToken.None)
                : factoryDefaultService.RestoreDeviceAsync(nvr, ProductType.PritaRo, CancellationToken.None);
        }

        /// <summary>
        /// The steps run strictly in sequence, each awaited, so an exception in one skips the rest.
        /// diskPassword is the NVR's password from before the restore, while nvr here carries the
        /// default credentials.
        /// </summary>
        private async Task ConfigureNvrAsync(Device nvr, string diskPassword)
        {
            await nvrDiskEncryptionService.EncryptDiskIfNeededAsync(nvr, diskPassword, CancellationToken.None);
            await nvrConfigurationService.InstallAsync(nvr, CancellationToken.None);
            await UpdateNvrInSiteSettingsAsync(nvr);
            certificateListSettingsService.AddTrustedCertificatesToSite(new[] { nvr.SerialNumber });
            await internetSiteSyncService.SynchronizeCurrentSiteAsync(true, CancellationToken.None);
            await addonInstallationService.InstallAndConfigureAsync(nvr, ProductType.PritaRo, CancellationToken.None);
            await nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(nvr, CancellationToken.None);
        }

        /// <summary>
        /// Replaces the NVR's site-setting entry with a new one. The new entry keeps the old name
        /// but takes the freshly read connection info and product type PritaRo.
        /// </summary>
        private async Task UpdateNvrInSiteSettingsAsync(Device nvrDevice)
        {
            var deviceConnectionInfo = await connectionInfoCache.GetAsync(nvrDevice);

            if (nonCameraDeviceSettingService.TryGetDevice(nvrDevice.SerialNumber, out var non))
            {
                var newNonCameraDevice = new NonCameraDevice(non.Name, deviceConnectionInfo, ProductType.PritaRo);
                nonCameraDeviceSettingService.AddOrUpdate(new[] { newNonCameraDevice });
            }
            else
            {
                // A missing entry is not added; only a warning is logged.
                Log.Warn($"Could not retrieve device {nvrDevice} from site setting list.");
            }
        }
    }
}
