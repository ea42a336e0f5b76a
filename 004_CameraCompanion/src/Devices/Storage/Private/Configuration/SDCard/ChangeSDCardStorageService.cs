/*
 * For each storage configuration whose camera list is non-empty, runs device operations through
 * the configuration service against the first camera of that list. The optional encryption
 * operation runs first, then the storage change for the whole camera group, then a device refresh.
 * After each group, the selected storage of the camera passed in is looked up and reported through
 * the mediator. Groups are handled one after another, each fully awaited before the next.
 */
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard {
    internal class ChangeSDCardStorageService : IChangeSDCardStorageService {
        private readonly IConfigurationService configurationService;
        private readonly IChangeStorageConfigurationService changeStorageConfigurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly ISDCardEncryptionOperation sdCardEncryptionOperation;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IStorageChangedMediator storageChangedMediator;

        public ChangeSDCardStorageService(IConfigurationService configurationService,
            IChangeStorageConfigurationService changeStorageConfigurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            ISDCardEncryptionOperation sdCardEncryptionOperation,
            ISelectedStorageService selectedStorageService,
            IStorageChangedMediator storageChangedMediator) {
            this.configurationService = configurationService;
            this.changeStorageConfigurationService = changeStorageConfigurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.sdCardEncryptionOperation = sdCardEncryptionOperation;
            this.selectedStorageService = selectedStorageService;
            this.storageChangedMediator = storageChangedMediator;
        }

        /// <summary>
        /// The encryption step must come before the storage change, because its result picks which
        /// overload runs the change.
        /// </summary>
        public async Task ChangeConfigurationAsync(Camera camera, bool isSDCardEncryptionAllowed, IDictionary<StorageConfiguration, IList<Camera>> sdCardConfigurations, CancellationToken ct) {
            Parameter.RequiresNotNull(sdCardConfigurations);

            foreach (var configuration in sdCardConfigurations) {
                // Configurations with no cameras are skipped entirely, so they trigger no
                // operation and no notification.
                if (configuration.Value.Any()) {
                    // The first camera is the device the operations run against, while the change
                    // itself receives the full camera list and its configuration.
                    var cameraInList = configuration.Value.First();
                    // Starts true so that, when encryption is not allowed, the change goes through
                    // the plain overload.
                    var success = true;
                    if (isSDCardEncryptionAllowed) {
                        success = await configurationService.ConfigureDeviceAsync(cameraInList.SerialNumber, sdCardEncryptionOperation);
                    }

                    if (success) {
                        await configurationService.ConfigureDeviceAsync(cameraInList.SerialNumber,
                            new DeviceOperation(_ => changeStorageConfigurationService.ChangeConfigurationAsync(configuration.Value, configuration.Key, ct), ""));
                    } else {
                        // Reached only when the encryption operation returned false; the change
                        // still runs, here through the overload that also takes an empty callback.
                        await configurationService.ConfigureDeviceAsync(cameraInList.SerialNumber,
                            d => { },
                            new DeviceOperation(_ => changeStorageConfigurationService.ChangeConfigurationAsync(configuration.Value, configuration.Key, ct), ""));
                    }

                    // The refresh follows the change for every group, whichever branch ran.
                    await configurationService.ConfigureDeviceAsync(cameraInList.SerialNumber, d => { }, refreshDeviceOperation);
                    // Uses the camera argument rather than the group's first camera, and notifies
                    // once per non-empty group, so three groups give three notifications.
                    var storageId = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
                    storageChangedMediator.OnStorageChanged(camera.Device, storageId);
                }
            }
        }
    }
}
