/*
 * Runs the whole device installation of the setup wizard. It collects the NVRs referenced by the
 * cameras' storage information, works out which NVRs and cameras need firmware upgrades, then
 * upgrades and configures the NVRs before upgrading and installing the cameras. NVR work comes
 * first because it rewrites camera storage information with site credentials and prepared NVR
 * storage. Progress goes back through the caller's callbacks. The result combines per-camera
 * install outcomes with NvrInstallationError entries for cameras that did not come through NVR
 * setup.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Applications.Addons;
    using CameraCompanion.Devices.Credentials;
    using CameraCompanion.Devices.Firmware;
    using CameraCompanion.Devices.Firmware.Nvr;
    using WizardFirmwareUpgradeNvr = CameraCompanion.Devices.Firmware.Nvr.WizardFirmwareUpgradeNvr;
    using CameraCompanion.Devices.Nvr;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
    using CameraCompanion.SetupWizard.Finish;
    using CameraCompanion.Telemetry;
    using global::Common.Extensions;
    using global::Common.Settings;
    using global::Common.Telemetry;

    sealed class InstallService : IInstallService {
        readonly IInstallSequence installSequence;
        readonly INvrUserInstallation nvrUserInstallation;
        readonly IAddonInstallationService addonInstallationService;
        readonly INvrStorageInstallationService nvrStorageInstallationService;
        readonly IWizardFirmwareInstallationService wizardFirmwareInstallationService;
        readonly IAdminUserNameSetting adminUserNameSetting;
        /// <summary>
        /// Decides which wizard cameras count as the same when finding those that did not survive
        /// NVR setup.
        /// </summary>
        readonly IEqualityComparer<WizardCamera> wizardCameraComparer;
        readonly INvrConfigurationService nvrConfigurationService;
        readonly IWizardDevicesToInstallAndUpgradeService wizardDevicesToInstallAndUpgradeService;
        readonly INvrDiskEncryptionService nvrDiskEncryptionService;

        public InstallService(IInstallSequence installSequence,
                              INvrUserInstallation nvrUserInstallation,
                              IAddonInstallationService addonInstallationService,
                              IWizardDevicesToInstallAndUpgradeService wizardDevicesToInstallAndUpgradeService,
                              INvrStorageInstallationService nvrStorageInstallationService,
                              IWizardFirmwareInstallationService wizardFirmwareInstallationService,
                              INvrConfigurationService nvrConfigurationService,
                              IAdminUserNameSetting adminUserNameSetting,
                              IEqualityComparer<WizardCamera> wizardCameraComparer,
                              INvrDiskEncryptionService nvrDiskEncryptionService) {
            this.installSequence = installSequence;
            this.nvrUserInstallation = nvrUserInstallation;
            this.addonInstallationService = addonInstallationService;
            this.wizardDevicesToInstallAndUpgradeService = wizardDevicesToInstallAndUpgradeService;
            this.nvrStorageInstallationService = nvrStorageInstallationService;
            this.wizardFirmwareInstallationService = wizardFirmwareInstallationService;
            this.nvrConfigurationService = nvrConfigurationService;
            this.adminUserNameSetting = adminUserNameSetting;
            this.wizardCameraComparer = wizardCameraComparer;
            this.nvrDiskEncryptionService = nvrDiskEncryptionService;
        }

        public async Task<IEnumerable<CameraInstallResult>> InstallDevicesAsync(IReadOnlyList<WizardCamera> wizardCameras,
                                                                                string sitePassword,
                                                                                Action<InstallationStatus, InstallCamera> reportCameraStatus,
                                                                                Action<InstallationStatus, Device> reportNvrStatus,
                                                                                Action<FirmwareDownloadProgress> handleProgress,
                                                                                Action<InstallationCameras, InstallationNvrs> addInstallationSteps,
                                                                                CancellationToken skipDownloadToken) {
            // The password must contain non-whitespace text, because it is passed on to NVR user
            // setup, the credential update, storage preparation and the camera install sequence.
            Parameter.RequiresNotNull(wizardCameras);
            Parameter.RequiresNotNullOrWhiteSpace(sitePassword);

            // Only cameras whose storage information carries an NVR device contribute. Distinct,
            // using Device's own equality, collapses cameras that share an NVR, so each NVR is set
            // up once.
            var nvrs = wizardCameras.Select(c => c.StorageInformation).OfType<IStorageInformationWithNvrDevice>().Select(n => n.NvrDevice).Distinct().ToList();

            // The NVR upgrade list and the camera install and upgrade list are fetched one after
            // the other, and both report download progress through handleProgress.
            var nvrsToUpgrade = await wizardDevicesToInstallAndUpgradeService.GetNvrsToUpgradeAsync(nvrs, handleProgress);
            var installationCameras = await wizardDevicesToInstallAndUpgradeService.GetCamerasToInstallAndUpgradeAsync(wizardCameras, handleProgress);
            // The caller receives the full set of steps before any NVR or camera work begins.
            addInstallationSteps(installationCameras, new InstallationNvrs(nvrs, nvrsToUpgrade));
            var camerasWithNvrSetup = await SetupNvrsAsync(nvrs, nvrsToUpgrade, wizardCameras, sitePassword, reportNvrStatus, skipDownloadToken);

            // Cameras that are in the input but missing from the NVR setup result, as judged by
            // wizardCameraComparer, become NvrInstallationError results. Except is lazy and yields
            // each such camera once, so this runs only when the returned sequence is enumerated.
            var camerasWithFailedNvrSetup = wizardCameras.Except(camerasWithNvrSetup, wizardCameraComparer).Select(c => new CameraInstallResult(c.ToInstallCamera(), CameraInstallStatus.NvrInstallationError));

            // Rebuilds the install list from the cameras returned by NVR setup, so their updated
            // storage information is used, while keeping the product upgrade list computed
            // earlier.
            installationCameras = CreateInstallCameras(camerasWithNvrSetup, installationCameras, handleProgress);
            await wizardFirmwareInstallationService.FirmwareUpgradeCamerasAsync(installationCameras, reportCameraStatus, skipDownloadToken);

            // Camera firmware upgrades finish before installation starts. Installed-camera results
            // come first in the returned sequence and NVR failures after them.
            var result = await InstallCamerasAsync(installationCameras, sitePassword, reportCameraStatus);
            return result.Concat(camerasWithFailedNvrSetup);
        }

        async Task<IReadOnlyList<WizardCamera>> SetupNvrsAsync(IReadOnlyList<Device> nvrs,
                                                               IReadOnlyList<WizardFirmwareUpgradeNvr> nvrsToUpgrade,
                                                               IReadOnlyList<WizardCamera> wizardCameras,
                                                               string sitePassword,
                                                               Action<InstallationStatus, Device> reportNvrStatus,
                                                               CancellationToken skipDownloadToken) {
            // With no NVRs, every camera passes straight through, so none is reported as an NVR
            // failure.
            if (!nvrs.Any()) {
                return wizardCameras;
            }
            await UpgradeAndInstallNvrsAsync(nvrs, nvrsToUpgrade, wizardCameras, sitePassword, reportNvrStatus, skipDownloadToken);

            // Setting the password overrides the temporary nvr-passwords with the users actual password
            (wizardCameras, nvrs) = UpdateNvrCredentials(wizardCameras, nvrs, sitePassword);

            // Runs after UpdateNvrCredentials, so encryption uses the rebuilt NVR devices carrying
            // the site credentials.
            wizardCameras = await EncryptDisksAsync(nvrs, wizardCameras);

            // The returned list decides which cameras go on to camera installation. This step
            // takes CancellationToken.None, so it cannot be cancelled.
            var cloneInformation = await nvrStorageInstallationService.PrepareNvrStorageAndGetUpdatedCamerasAsync(wizardCameras, sitePassword, CancellationToken.None);

            // Done is reported for every NVR once storage is prepared, whatever each NVR's
            // encryption result was.
            ReportNvrStatus(reportNvrStatus, nvrs, InstallationStatus.Done);
            return cloneInformation.AsReadOnly();
        }

        /// <summary>
        /// Starts encryption on all NVRs at once and waits for all of them; awaiting each finished
        /// task again only reads its boolean result. For an NVR that returned false, every camera
        /// whose NVR has the same serial number gets FailedStorageInfo. The same camera objects are
        /// returned, now modified.
        /// </summary>
        async Task<IReadOnlyList<WizardCamera>> EncryptDisksAsync(IEnumerable<Device> nvrs, IReadOnlyList<WizardCamera> wizardCameras) {
            var encryptionTasksWithDevice = nvrs.Select(nvr => (nvr, task: nvrDiskEncryptionService.EncryptDiskIfNeededAsync(nvr, nvr.Credentials.Password, CancellationToken.None))).ToList();
            await Task.WhenAll(encryptionTasksWithDevice.Select(kv => kv.task));

            foreach (var (device, result) in encryptionTasksWithDevice) {
                if (!await result) {
                    foreach (var camera in wizardCameras) {
                        if ((camera.StorageInformation as IStorageInformationWithNvrDevice)?.NvrDevice.SerialNumber == device.SerialNumber) {
                            Log.Error($"Failed to enable disk encryption on {device}. Connected cameras will not be added to site.");
                            camera.StorageInformation = new FailedStorageInfo($"Failed to encrypt disk");
                        }
                    }
                }
            }

            return wizardCameras;
        }

        async Task UpgradeAndInstallNvrsAsync(IReadOnlyList<Device> nvrs,
                                              IReadOnlyList<WizardFirmwareUpgradeNvr> nvrsToUpgrade,
                                              IReadOnlyList<WizardCamera> wizardCameras,
                                              string sitePassword,
                                              Action<InstallationStatus, Device> reportNvrStatus,
                                              CancellationToken skipDownloadToken) {
            // Upgrade NVR firmware before configuring the NVR
            await wizardFirmwareInstallationService.FirmwareUpgradeNvrsAsync(nvrsToUpgrade, reportNvrStatus, wizardCameras,
                                                                             skipDownloadToken);

            ReportNvrStatus(reportNvrStatus, nvrs, InstallationStatus.NvrConfiguration);
            // Configuration, add-on installation and storage preparation all receive
            // CancellationToken.None, so skipDownloadToken affects only the firmware upgrades.
            await nvrConfigurationService.InstallAsync(nvrs, CancellationToken.None);

            await addonInstallationService.InstallAndConfigureAsync(nvrs, ProductType.PritaRo, CancellationToken.None);

            await NvrInstallAdminAndUpdateRootUserAsync(nvrs, sitePassword);
        }

        (IReadOnlyList<WizardCamera> wizardCameras, IReadOnlyList<Device> nvrs) UpdateNvrCredentials(IReadOnlyList<WizardCamera> wizardCameras,
                                                                                                     IEnumerable<Device> nvrs,
                                                                                                     string sitePassword) {
            // Every NVR-facing credential becomes the configured admin user name with the site
            // password. Camera storage information is replaced on the existing camera objects:
            // StreamStorageInfo through With, and NvrDeviceStorageInfo by copying its other
            // fields. Other storage types are left as they are. The NVR list is rebuilt from
            // serial numbers and the new credentials.
            var newCredentials = new NetworkCredential(adminUserNameSetting.Value, sitePassword);

            foreach (var camera in wizardCameras) {
                if (camera.StorageInformation is StreamStorageInfo streamStorageInfo) {
                    camera.StorageInformation = streamStorageInfo.With(new Device(streamStorageInfo.NvrDevice.SerialNumber, newCredentials));
                }

                if (camera.StorageInformation is NvrDeviceStorageInfo nvrDeviceStorageInfo) {
                    camera.StorageInformation = new NvrDeviceStorageInfo(new Device(nvrDeviceStorageInfo.NvrDevice.SerialNumber,
                                                                                    newCredentials),
                                                                         nvrDeviceStorageInfo.StoragePresentationText,
                                                                         nvrDeviceStorageInfo.NvrStorageDevice,
                                                                         nvrDeviceStorageInfo.TotalCapacityInMB,
                                                                         nvrDeviceStorageInfo.MaxDevices);
                }
            }

            // Update nvr credentials
            var allNvrs = nvrs.Select(nvr => new Device(nvr.SerialNumber, newCredentials)).ToReadOnlyList();

            return (wizardCameras, allNvrs);
        }

        Task NvrInstallAdminAndUpdateRootUserAsync(IReadOnlyList<Device> nvrs, string sitePassword)
            => nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(nvrs, sitePassword);


        async Task<IEnumerable<CameraInstallResult>> InstallCamerasAsync(InstallationCameras installationCameras,
                                                                         string sitePassword,
                                                                         Action<InstallationStatus, InstallCamera> reportCameraStatus) {
            Parameter.RequiresNotNull(installationCameras);
            Parameter.RequiresNotNullOrWhiteSpace(sitePassword);

            Log.Info($"Installing {installationCameras.InstallCameras.Count} camera(s)");

            // Queued states are reported before any install starts. Cameras that will format an SD
            // card are reported first, because OrderByDescending puts true before false.
            foreach (var camera in installationCameras.InstallCameras.OrderByDescending(c => c.ShouldFormatSdCard)) {
                var status = camera.ShouldFormatSdCard ?
                    InstallationStatus.QueuedForFormatting : InstallationStatus.Queued;
                reportCameraStatus(status, camera);
            }

            // Install serially for cameras that have the same serial number
            var results = await Task.WhenAll(installationCameras.CamerasSameSerial
                                                                .Select(sameSerial => installSequence.SetupSequenceAsync(sameSerial, sitePassword, reportCameraStatus)).ToList());
            Log.Info("All installs completed");

            // Results from all same-serial groups are flattened into one sequence, and each entry
            // keeps its own IsSuccessful.
            var allResults = results.SelectMany(c => c);
            var failedInstallations = allResults.Where(result => !result.IsSuccessful).Select(r => r.Camera).ToList();

            // Telemetry counts physical devices by distinct serial number. Example: three entries,
            // where two share a serial and one of those fails, give 2 devices and 1 failed.
            TrackAddDevicesOutcomeEvent(installationCameras.InstallCameras.DistinctBy(c => c.SerialNumber).Count(), failedInstallations.DistinctBy(c => c.SerialNumber).Count());

            return allResults;
        }

        static void ReportNvrStatus(Action<InstallationStatus, Device> reportNvrStatus, IEnumerable<Device> nvrs, InstallationStatus installationStatus) {
            foreach (var nvr in nvrs) {
                reportNvrStatus(installationStatus, nvr);
            }
        }

        static InstallationCameras CreateInstallCameras(IEnumerable<WizardCamera> camerasWithNvrSetup, 
                                                        InstallationCameras installationCameras,
                                                        Action<FirmwareDownloadProgress> handleProgress) {
            return new InstallationCameras(camerasWithNvrSetup.Select(camera => new InstallCamera(camera,
                                                                                                  handleProgress)).ToList(),
                                           installationCameras.CameraProductsToUpgrade);
        }

        /// <summary>
        /// Sends one WizardInstall event carrying the device and failure counts. Both counts come
        /// from Count and are never negative, so the uint conversion holds.
        /// </summary>
        static void TrackAddDevicesOutcomeEvent(int totalDevices, int devicesFailed) {
            var trackData = TrackData.Create()
                                     .AddNumberOfDevicesInCreatedSite(Convert.ToUInt32(totalDevices))
                                     .AddNumberOfDevicesFailedOnSiteCreation(Convert.ToUInt32(devicesFailed));
            Track.Event(TelemetryCategory.WizardInstall, TelemetryLabel.AddedCamerasToSite, trackData);
        }
    }
}
