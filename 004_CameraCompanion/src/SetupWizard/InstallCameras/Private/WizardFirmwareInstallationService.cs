/*
 * Runs the setup wizard's firmware upgrades for NVRs and for cameras. The NVR path downloads
 * firmware, then finds the site devices connected to those NVRs and stops their recordings. It
 * then installs all NVR firmware at once, waits for the connected cameras to be rediscovered and
 * runs post-upgrade operations. Recordings are restarted in a finally block. The camera path
 * downloads and installs one firmware per serial group and runs post-upgrade operations only on
 * the cameras whose install succeeded. Devices that cameraService knows as cameras are handled
 * through configurationService.ConfigureDeviceAsync, and all others are called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.Firmware.PostOperations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.SetupWizard.Finish;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class WizardFirmwareInstallationService : IWizardFirmwareInstallationService
    {
        private readonly IFirmwareWizardInstallation firmwareWizardInstallation;
        private readonly IRediscoveryService rediscoveryService;
        private readonly IPostFirmwareUpgradeService postFirmwareUpgradeService;
        private readonly IRecordingController recordingController;
        private readonly INvrRelatedDevicesCacheService nvrRelatedDevicesService;
        private readonly ICameraService cameraService;
        private readonly IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;

        public WizardFirmwareInstallationService(IFirmwareWizardInstallation firmwareWizardInstallation,
            IRediscoveryService rediscoveryService,
            IPostFirmwareUpgradeService postFirmwareUpgradeService,
            IRecordingController recordingController,
            INvrRelatedDevicesCacheService nvrRelatedDevicesService,
            ICameraService cameraService,
            IConfigurationService configurationService,
            IRefreshDeviceOperation refreshDeviceOperation)
        {
            this.firmwareWizardInstallation = firmwareWizardInstallation;
            this.rediscoveryService = rediscoveryService;
            this.postFirmwareUpgradeService = postFirmwareUpgradeService;
            this.recordingController = recordingController;
            this.nvrRelatedDevicesService = nvrRelatedDevicesService;
            this.cameraService = cameraService;
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
        }

        public async Task FirmwareUpgradeNvrsAsync(IReadOnlyList<WizardFirmwareUpgradeNvr> nvrs,
            Action<InstallationStatus, Device> nvrInstallationStatus,
            IReadOnlyList<WizardCamera> wizardCameras, 
            CancellationToken skipDownloadToken)
        {
            // With no NVRs, nothing is downloaded and no recordings are stopped.
            if (!nvrs.Any())
            {
                Log.Info("All NVRs are up-to-date.");
                return;
            }

            // The skip token reaches only the download, because the installs below use
            // CancellationToken.None.
            await firmwareWizardInstallation.DownloadNvrFirmwaresAsync(nvrs, nvrInstallationStatus, skipDownloadToken);
            // This set is computed before the try block so that the finally block restarts
            // recordings on exactly the devices whose recordings were stopped.
            var affectedSiteDevices = await GetAffectedSiteDevicesAsync(nvrs);

            try
            {
                await StopRecordingsAsync(affectedSiteDevices);
                await HandleFirmwareInstallationForNvrsAsync(nvrs, wizardCameras, nvrInstallationStatus);
                await HandlePostFirmwareOperationOnCamerasAsync(affectedSiteDevices,
                    DeviceExecutionTriggers.NvrUpgraded);
            }
            finally
            {
                // This runs even when installation or post-upgrade throws. StartRecordingsAsync
                // logs its own non-fatal failures, so it does not hide the original exception.
                await StartRecordingsAsync(affectedSiteDevices);
            }
        }

        public async Task FirmwareUpgradeCamerasAsync(InstallationCameras installationCameras, 
            Action<InstallationStatus, InstallCamera> cameraInstallationStatus,
            CancellationToken skipDownloadToken)
        {
            // Only the first camera of each serial group is passed to the download. The task
            // starts here and is awaited inside the helper.
            var cameraDownloadTask = firmwareWizardInstallation.DownloadCameraFirmwaresAsync(
                installationCameras.CamerasSameSerial.Select(group => group.First()),
                installationCameras.CameraProductsToUpgrade, cameraInstallationStatus, skipDownloadToken);

            await WaitForDownloadsAndReportIfCancelledAsync(installationCameras, cameraInstallationStatus,
                cameraDownloadTask, skipDownloadToken);
            // When the token is cancelled, the helper has already reported DownloadCanceled for
            // every camera, so no firmware is installed.
            if (skipDownloadToken.IsCancellationRequested)
            {
                Log.Info("FirmwareInstallation has been cancelled.");
                return;
            }

            // The result holds only the cameras whose installation returned true.
            var devices = await HandleFirmwareInstallationOfCamerasAsync(installationCameras, cameraInstallationStatus);
            await HandlePostFirmwareOperationOnCamerasAsync(devices, DeviceExecutionTriggers.WizardDeviceUpgraded);
        }

        /// <summary>
        /// Failures of any device's post-upgrade operation are logged and not rethrown. Awaiting
        /// WhenAll surfaces only the first failure, even though every task has already started.
        /// </summary>
        private async Task HandlePostFirmwareOperationOnCamerasAsync(IEnumerable<Device> devices, DeviceExecutionTriggers trigger)
        {
            try
            {
                var tasks = new List<Task>();
                foreach (var device in devices)
                {
                    // A device that has camera entries runs the post-upgrade call as a
                    // DeviceOperation inside ConfigureDeviceAsync, keyed by serial number, and any
                    // other device runs it directly.
                    var task = cameraService.GetCamerasForDevice(device).Any()
                        ? configurationService.ConfigureDeviceAsync(device.SerialNumber,
                            Actions.DoNothing<Device>,
                            new DeviceOperation(_ => postFirmwareUpgradeService.ExecuteAsync(device, trigger)))
                        : postFirmwareUpgradeService.ExecuteAsync(device, trigger);

                    tasks.Add(task);
                }

                await Task.WhenAll(tasks);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Post firmware exceptions occurred. {ex}.");
            }
        }

        private Task<IEnumerable<Device>> GetAffectedSiteDevicesAsync(IReadOnlyList<WizardFirmwareUpgradeNvr> nvrs)
        {
            var nvrSerialNumbers = nvrs.Select(n => n.Device.SerialNumber);
            // The serial numbers are the only input used to look up the devices connected to the
            // NVRs.
            return nvrRelatedDevicesService.GetConnectedDevicesForNvrListAsync(nvrSerialNumbers);
        }

        /// <summary>
        /// Mirrors StopRecordingsAsync, except that devices with camera entries also get a refresh
        /// operation after the start operation.
        /// </summary>
        private async Task StartRecordingsAsync(IEnumerable<Device> devices)
        {
            try
            {
                var tasks = new List<Task>();
                foreach (var device in devices)
                {
                    Log.Info($"Starting recordings for {device}.");
                    if (cameraService.GetCamerasForDevice(device).Any())
                    {
                        // The start operation and the refresh operation are passed in that order,
                        // and both go through the device's configuration.
                        var task = configurationService.ConfigureDeviceAsync(device.SerialNumber,
                            Actions.DoNothing<Device>,
                            new DeviceOperation(recordingController.StartRecordingAsync),
                            new DeviceOperation(refreshDeviceOperation.RunAsync));
                        tasks.Add(task);
                    }
                    else
                    {
                        tasks.Add(recordingController.StartRecordingAsync(device));
                    }
                }

                await Task.WhenAll(tasks);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to start recordings for devices. {ex}.");
            }
        }

        /// <summary>
        /// For each device, recordings are stopped before NVR firmware is installed. Failures are
        /// logged and swallowed so that the upgrade still proceeds.
        /// </summary>
        private async Task StopRecordingsAsync(IEnumerable<Device> devices)
        {
            try
            {
                var tasks = new List<Task>();
                foreach (var device in devices)
                {
                    Log.Info($"Stopping recordings for {device}.");
                    if (cameraService.GetCamerasForDevice(device).Any()) 
                    {
                        var task = configurationService.ConfigureDeviceAsync(device.SerialNumber,
                            Actions.DoNothing<Device>,
                            new DeviceOperation(recordingController.StopRecordingAsync));
                        tasks.Add(task);
                    }
                    else
                    {
                        tasks.Add(recordingController.StopRecordingAsync(device));
                    }
                }
                
                await Task.WhenAll(tasks);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to stop recordings for devices. {ex}.");
            }
        }

        private async Task<IEnumerable<Device>> HandleFirmwareInstallationOfCamerasAsync(
            InstallationCameras installationCameras,
            Action<InstallationStatus, InstallCamera> reportCameraStatus)
        {
            // ToList starts every group's install before anything is awaited, so the groups
            // upgrade at the same time.
            var cameraUpgradeTasks = installationCameras.CamerasSameSerial
                .Select(g => g.First())
                .Select(installCamera => InstallCameraFirmwareAsync(installCamera, installationCameras,
                    reportCameraStatus))
                .ToList();

            var devices = await Task.WhenAll(cameraUpgradeTasks);
            // Failed installs come back as null and are dropped here. For example, with three
            // groups where the second fails, two devices are returned.
            return devices.Where(d => d != null);
        }

        private async Task HandleFirmwareInstallationForNvrsAsync(IReadOnlyList<WizardFirmwareUpgradeNvr> nvrs,
            IReadOnlyList<WizardCamera> wizardCameras,
            Action<InstallationStatus, Device> nvrInstallationStatus)
        {
            await Log.Context(async () =>
            {
                // Every NVR install, including its post-upgrade step, finishes before any
                // rediscovery wait begins.
                await Task.WhenAll(nvrs.Select(nvr => InstallNvrFirmwareAsync(nvr, nvrInstallationStatus)).ToList());
                var devicesInSite = cameraService.Devices;
                // Only directly connected devices that appear in cameraService.Devices are waited
                // for.
                var allNvrDevices = nvrs.SelectMany(n => n.DirectlyConnectedDevices).Where(d => devicesInSite.Contains(d));
                // Wizard cameras are turned into Device values built from their serial number and
                // credentials.
                var allCameraDevices = wizardCameras.Distinct().Select(c => new Device(c.SerialNumber, c.Credentials));
                // Each device is waited for as a camera product, and all the waits run at the same
                // time.
                await Task.WhenAll(allNvrDevices.Concat(allCameraDevices).Select(WaitForCameraAfterNvrFirmwareAsync));
            });
        }

        private async Task<Device> InstallCameraFirmwareAsync(InstallCamera camera,
            InstallationCameras installationCameras,
            Action<InstallationStatus, InstallCamera> reportCameraStatus)
        {
            // The product is matched by model name. It is null when no product matches, and null
            // is passed on as it is.
            var product = installationCameras.CameraProductsToUpgrade.FirstOrDefault(p => camera.ModelName == p.Name);
            // CancellationToken.None means the skip token cannot stop an install once it has
            // begun. A true result yields the camera's Device and a false result yields null.
            return await firmwareWizardInstallation.InstallCameraFirmwareAsync(camera, product, reportCameraStatus,
                CancellationToken.None)
                ? camera.ToDevice()
                : null;
        }

        private async Task InstallNvrFirmwareAsync(WizardFirmwareUpgradeNvr wizardFirmwareUpgradeNvr, Action<InstallationStatus, Device> nvrInstallationStatus)
        {
            // NVR post-upgrade operations run only after a successful install, using the
            // NVR-specific trigger.
            if (await firmwareWizardInstallation.InstallNvrFirmwareAsync(wizardFirmwareUpgradeNvr, nvrInstallationStatus, CancellationToken.None))
            {
                await postFirmwareUpgradeService.ExecuteAsync(wizardFirmwareUpgradeNvr.Device, NvrExecutionTrigger.NvrWizardUpgraded);
            }   
        }

        private Task WaitForCameraAfterNvrFirmwareAsync(Device device)
        {
            return Log.Context(async () => await rediscoveryService.WaitForDeviceAsync(ProductType.Camera, device,
                CancellationToken.None));
        }

        private static async Task WaitForDownloadsAndReportIfCancelledAsync(InstallationCameras installationCameras, Action<InstallationStatus, InstallCamera> reportStatus,
            Task cameraDownloadTask, CancellationToken skipDownloadToken)
        {
            // Exceptions from the download propagate to the caller before any cancellation check
            // is made.
            await cameraDownloadTask;
            if (skipDownloadToken.IsCancellationRequested)
            {
                // Every camera in InstallCameras is reported here, not just the first camera of
                // each group that was downloaded for.
                foreach (var ic in installationCameras.InstallCameras)
                {
                    reportStatus.Invoke(InstallationStatus.DownloadCanceled, ic);
                }
            }
        }
    }
}
