/*
 * Changes which recorder stores a camera's video, and updates how many days a recorder keeps that
 * video. ChangeStorageAsync wraps its work in a device operation that the configuration service
 * runs for the camera's serial number, together with the shared refresh operation. Inside that
 * operation the camera's connectivity is checked first. A recorder that supports the disk CGI then
 * gets an admin user, recorder configuration and a stream storage chosen by
 * InstallStreamStorageAsync. Any other recorder has the camera's recording action rules captured,
 * its old stream storage removed and a new storage installed with those rules. After the operation
 * the selected storage is read back and published through the storage-changed mediator.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using NvrException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Devices.Storage.Private.StorageResolver;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using ICameraService = CameraCompanion.Cameras.ICameraService;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// Holds only injected services in readonly fields and keeps no state between calls, so each
    /// public method works from its arguments alone.
    /// </summary>
    internal class ChangeStreamStorageService : IChangeStreamStorageService
    {
        private readonly CameraCompanion.Configuration.Operations.IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IActionRuleService actionRuleService;
        private readonly INvrStorageConfigurationService nvrStorageConfigurationService;
        private readonly IAddDeviceToSiteService addDeviceToSiteService;
        private readonly IDeviceFactory deviceFactory;
        private readonly IExternalDeviceLinkUpdater externalDeviceLinkUpdater;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly ICameraService cameraService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IStorageChangedMediator storageChangedMediator;
        private readonly IConnectivityService connectivityService;
        private readonly IStreamStorageInstallationService streamStorageInstallationService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly INvrConfigurationService nvrConfigurationService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IStreamStorageService streamStorageService;
        private readonly IStreamStorageResolver streamStorageResolver;
        private readonly ICleanUpStorageConfigurationService cleanUpStorageConfigurationService;
        private readonly ISelectableNvrProvider selectableNvrProvider;

        public ChangeStreamStorageService(CameraCompanion.Configuration.Operations.IConfigurationService configurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            IActionRuleService actionRuleService,
            INvrStorageConfigurationService nvrStorageConfigurationService,
            IAddDeviceToSiteService addDeviceToSiteService,
            IDeviceFactory deviceFactory,
            IExternalDeviceLinkUpdater externalDeviceLinkUpdater,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            ICameraService cameraService,
            ISelectedStorageService selectedStorageService,
            IStorageChangedMediator storageChangedMediator,
            IConnectivityService connectivityService,
            IStreamStorageInstallationService streamStorageInstallationService,
            IRecordedVideoProviderService recordedVideoProviderService,
            INvrConfigurationService nvrConfigurationService,
            INvrUserInstallation nvrUserInstallation,
            IStreamStorageService streamStorageService,
            IStreamStorageResolver streamStorageResolver,
            ICleanUpStorageConfigurationService cleanUpStorageConfigurationService,
            ISelectableNvrProvider selectableNvrProvider)
        {
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.actionRuleService = actionRuleService;
            this.nvrStorageConfigurationService = nvrStorageConfigurationService;
            this.addDeviceToSiteService = addDeviceToSiteService;
            this.deviceFactory = deviceFactory;
            this.externalDeviceLinkUpdater = externalDeviceLinkUpdater;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.cameraService = cameraService;
            this.selectedStorageService = selectedStorageService;
            this.storageChangedMediator = storageChangedMediator;
            this.connectivityService = connectivityService;
            this.streamStorageInstallationService = streamStorageInstallationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.nvrConfigurationService = nvrConfigurationService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.streamStorageService = streamStorageService;
            this.streamStorageResolver = streamStorageResolver;
            this.cleanUpStorageConfigurationService = cleanUpStorageConfigurationService;
            this.selectableNvrProvider = selectableNvrProvider;
        }

        /// <summary>
        /// maxDays is passed through unchanged to the storage installs, so null reaches them as
        /// null. haveStorage is used only by the branch for recorders without disk CGI.
        /// </summary>
        public async Task ChangeStorageAsync(SetupWizard.WizardCamera wizardCamera, SelectableNvr selectedNvr, int? maxDays, bool haveStorage, CancellationToken ct)
        {
            Parameter.RequiresNotNull(wizardCamera);
            Parameter.RequiresNotNull(selectedNvr);

            // The camera is looked up once, before the operation runs, so the operation body and
            // the code after it work on the same instance.
            var camera = cameraService.TryGetCamera(wizardCamera.SerialNumber, wizardCamera.VideoSourceIndex);

            // The lambda ignores its own argument and captures everything it needs from this
            // method. Any cancellation uses the caller's ct, except in the admin user step.
            await configurationService.ConfigureDeviceAsync(wizardCamera.SerialNumber, new DeviceOperation(async _ =>
            {
                try
                {
                    // This runs before anything on the recorder is touched, so an unreachable
                    // camera leaves the recorder unchanged apart from the finally step.
                    await CheckCameraConnectivityAsync(camera, ct).ConfigureAwait(false);

                    if (selectedNvr.SupportsDiskCgi)
                    {
                        var installCamera = wizardCamera.ToInstallCamera();

                        // CancellationToken.None is passed here, so cancelling ct does not stop
                        // the admin and root user update once it has started.
                        await nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(selectedNvr.NvrDevice, CancellationToken.None).ConfigureAwait(false);

                        // A device object is built from the recorder's serial number. That object
                        // is installed and then handed to InstallStreamStorageAsync, rather than
                        // the NvrDevice held by the selection.
                        var newNvr = deviceFactory.Create(selectedNvr.NvrDevice.SerialNumber);

                        await nvrConfigurationService.InstallAsync(new[] { newNvr }, ct).ConfigureAwait(false);

                        await InstallStreamStorageAsync(newNvr, selectedNvr.Name, installCamera, maxDays, ct).ConfigureAwait(false);
                    }
                    else
                    {
                        var device = recordedVideoProviderService.GetDevice(wizardCamera.SerialNumber);
                        // The recording action rules are read before the uninstall on the next
                        // step. The same list is then given to InstallAsync, so the new storage
                        // can be set up with the rules the camera had.
                        var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(device, wizardCamera.SerialNumber, ct).ConfigureAwait(false);

                        await streamStorageInstallationService.UninstallAsync(camera, ct).ConfigureAwait(false);

                        var newStorage = await nvrStorageConfigurationService.InstallNewStorageAsync(wizardCamera, maxDays, ct).ConfigureAwait(false);

                        // The camera is mapped to the new recorder's serial number before the
                        // stream storage install. Later lookups through the recorded video
                        // provider then resolve to the new recorder.
                        recordedVideoProviderService.AddOrUpdate(camera.SerialNumber, newStorage.NvrDevice.SerialNumber);

                        await streamStorageInstallationService.InstallAsync(camera, newStorage, actionRules, haveStorage, ct).ConfigureAwait(false);
                    }

                    // This is reached only if the chosen branch finished without an exception, so
                    // a failed change leaves the camera link as it was.
                    await UpdateCameraLinkAsync(wizardCamera.SerialNumber).ConfigureAwait(false);
                }
                catch (VapixException vapixException)
                {
                    // VapixException and NvrException are logged as warnings and not rethrown, so
                    // ChangeStorageAsync still reads the selected storage and raises the change
                    // notification afterwards.
                    Log.Warn($"Failed to configure stream storage for {camera} on {selectedNvr}. {vapixException}");
                }
                catch (NvrException nvrException)
                {
                    Log.Warn($"Failed to configure stream storage for {camera} on {selectedNvr}. {nvrException}");
                }
                finally
                {
                    // This runs whether the steps above succeed or fail, so the recorder is added
                    // to the site even when its storage setup failed.
                    await addDeviceToSiteService.AddNonCameraDeviceAsync(selectedNvr.NvrDevice.SerialNumber, selectedNvr.Name, ProductType.PritaRo);
                }
            }), refreshDeviceOperation).ConfigureAwait(false);

            // This runs only after the configuration service's task completes, so the storage sent
            // to the mediator reflects whatever the operation managed to apply.
            var storage = await selectedStorageService.GetSelectedStorageAsync(camera.Id).ConfigureAwait(false);

            storageChangedMediator.OnStorageChanged(camera.Device, storage);
        }

        /// <summary>
        /// Sets the retention time of an existing stream storage. The same update is submitted
        /// under both the recorder's and the camera's serial number.
        /// </summary>
        public async Task UpdateMaxAgeAsync(Device device, string nvrSerial, string storageId, int? maxAge, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(nvrSerial);
            Parameter.RequiresNotNull(storageId);

            // A device is created here only so that its SerialNumber can serve as the recorder's
            // configuration key.
            var nvrDevice = deviceFactory.Create(nvrSerial);
            // Lazy caches its value, so both operation.Value reads on the following lines return
            // one and the same DeviceOperation instance.
            var operation = new Lazy<DeviceOperation>(() => new DeviceOperation(async _ =>
            {
                await streamStorageService.UpdateRetentionTimeAsync(device, nvrSerial, storageId, maxAge, ct).ConfigureAwait(false);
            }));

            var nvrConfigTask = configurationService.ConfigureDeviceAsync(nvrDevice.SerialNumber, operation.Value, refreshDeviceOperation);
            var cameraConfigTask = configurationService.ConfigureDeviceAsync(device.SerialNumber, operation.Value, refreshDeviceOperation);

            // The two configuration calls were started without awaiting, so they can run at the
            // same time. WhenAll waits for both and surfaces a failure from either one.
            await Task.WhenAll(nvrConfigTask, cameraConfigTask).ConfigureAwait(false);
        }

        /// <summary>
        /// Decides between installing, reinstalling and only updating retention. An existing
        /// storage on this recorder that is OK only gets its retention updated. One that is not OK
        /// is reinstalled when the recorder can be selected. A storage on a different recorder is
        /// cleaned up from that recorder and then installed here. With no stream storage, the SD
        /// card or network share setup is cleaned up before the install.
        /// </summary>
        private async Task InstallStreamStorageAsync(Device nvrDevice, string selectedNvrName, SetupWizard.InstallCameras.InstallCamera installCamera, int? maxNumberOfDays, CancellationToken ct)
        {
            // This may be null. In that case no install happens on any path, and a matching
            // storage gets a retention update even when it is not OK.
            var selectedNvr = await selectableNvrProvider.TryGetSelectableNvrAsync(nvrDevice, selectedNvrName, ct).ConfigureAwait(false);

            // The explicit cast requires the resolver's result to be a StreamStorage or null. Null
            // takes the clean-up branch below.
            var streamStorage = (CameraCompanion.Devices.Storage.StreamStorage)await streamStorageResolver.TryGetAsync(installCamera.ToCamera()).ConfigureAwait(false);

            if (streamStorage != null && streamStorage.NvrSerial == nvrDevice.SerialNumber)
            {
                if (!streamStorage.IsOk && selectedNvr != null)
                {
                    await streamStorageService.InstallStorageAsync(installCamera, selectedNvr, maxNumberOfDays, ct).ConfigureAwait(false);
                }
                else
                {
                    // This branch is taken when the storage is OK, or when it is not OK but no
                    // selectable recorder was found.
                    await streamStorageService.UpdateRetentionTimeAsync(installCamera.ToDevice(), streamStorage.NvrSerial, streamStorage.StorageId, maxNumberOfDays, ct).ConfigureAwait(false);
                }
            }
            else
            {
                if (streamStorage != null)
                {
                    // The clean-up targets the serial number of the recorder that held the old
                    // storage, not the newly chosen one.
                    await cleanUpStorageConfigurationService.CleanUpStreamStorageAsync(installCamera.ToCamera(), streamStorage.NvrSerial, ct);
                }
                else
                {
                    var disk = await selectedStorageService.TryGetSelectedDiskAsync(installCamera.ToCamera()).ConfigureAwait(false);
                    // IsSDCard is compared with true, so a null or false value, and a missing
                    // disk, all lead to the network share clean-up.
                    if (disk != null && disk.IsSDCard == true)
                    {
                        await cleanUpStorageConfigurationService.CleanUpSDCardAsync(installCamera.ToCamera(), nvrDevice.SerialNumber, ct).ConfigureAwait(false);
                    }
                    else
                    {
                        await cleanUpStorageConfigurationService.CleanUpNetworkShareAsync(installCamera.ToCamera(), nvrDevice.SerialNumber, ct).ConfigureAwait(false);
                    }
                }

                // Without a selectable recorder the old setup has already been cleaned up but
                // nothing new is installed.
                if (selectedNvr != null)
                {
                    await streamStorageService.InstallStorageAsync(installCamera, selectedNvr, maxNumberOfDays, ct).ConfigureAwait(false);
                }
            }
        }

        private async Task CheckCameraConnectivityAsync(Cameras.Camera camera, CancellationToken ct)
        {
            var connectivityResult = await connectivityService.CheckConnectivityAsync(ProductType.Camera, camera.Device, ct).ConfigureAwait(false);

            // Only NoContact stops the change. Every other connectivity result lets the
            // configuration continue.
            if (connectivityResult == ConnectivityResult.NoContact)
            {
                throw new NoContactException($"Can not contact device when changing storage {camera.Device}", null);
            }
        }

        /// <summary>
        /// Reads the camera's cached connection info and passes its external device info to the
        /// link updater. It runs after the storage change because the connection info may have
        /// changed.
        /// </summary>
        private async Task UpdateCameraLinkAsync(string serialNumber)
        {
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(serialNumber).ConfigureAwait(false);

            externalDeviceLinkUpdater.UpdateCameraLink(serialNumber, connectionInfo.ExternalDeviceInfo);
        }
    }
}
