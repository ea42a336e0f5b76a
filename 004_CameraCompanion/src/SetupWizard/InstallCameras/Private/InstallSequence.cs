/*
 * Installs and configures a group of camera entries that share one serial number by running a
 * fixed chain of device setup steps, then turns the outcome into one result per entry. The admin
 * user is installed first with the caller's password, and every entry is then rebuilt to carry the
 * admin user name and that password for all later steps. Single-device steps run on the first
 * entry only, while the audio, status, disk, ACAP, stream profile and storage steps receive the
 * whole group. A CameraInstallException or VapixException stops the chain and gives every entry
 * the same failure status, and the Done report is sent for each entry once the sequence has
 * started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Devices.TimeSettings.Private.Installation;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Telemetry;
using Common.Telemetry;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class InstallSequence : IInstallSequence
    {
        private readonly IUserInstallation userInstallation;
        private readonly IDiskInstallation diskInstallation;
        private readonly IHdmiCaptureModeInstallation hdmiCaptureModeInstallation;
        private readonly ICameraTimeInstallation cameraTimeInstallation;
        private readonly IStatusInstallation statusInstallation;
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
        private readonly ICaptureFrequencyInstallation frequencyInstallation;
        private readonly IDnsInstallation dnsInstallation;
        private readonly IAudioInstallation audioInstallation;
        private readonly IInitialWebGuiParametersInstallation initialWebGuiParametersInstallation;
        private readonly ISkipAcaWizardInstallation skipAcaWizardInstallation;
        private readonly IExistingShareInstallation existingShareInstallation;
        private readonly ITiltOrientationInstallation tiltOrientationInstallation;
        private readonly IAcapInstallationService acapInstallationService;
        /// <summary>
        /// Supplies the user name that UpdateCameraCredentials pairs with the install password.
        /// </summary>
        private readonly IAdminUserNameSetting adminUserNameSetting;
        /// <summary>
        /// Receives the mapping from a camera serial to the serial of the device that holds its
        /// recordings.
        /// </summary>
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public InstallSequence(
            IUserInstallation userInstallation,
            IDiskInstallation diskInstallation,
            IHdmiCaptureModeInstallation hdmiCaptureModeInstallation,
            IDnsInstallation dnsInstallation,
            ICameraTimeInstallation cameraTimeInstallation,
            IStatusInstallation statusInstallation,
            IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation,
            ICaptureFrequencyInstallation frequencyInstallation,
            IAudioInstallation audioInstallation,
            IInitialWebGuiParametersInstallation initialWebGuiParametersInstallation,
            ISkipAcaWizardInstallation skipAcaWizardInstallation,
            IAcapInstallationService acapInstallationService,
            IExistingShareInstallation existingShareInstallation,
            ITiltOrientationInstallation tiltOrientationInstallation,
            IAdminUserNameSetting adminUserNameSetting,
            IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.userInstallation = userInstallation;
            this.diskInstallation = diskInstallation;
            this.hdmiCaptureModeInstallation = hdmiCaptureModeInstallation;
            this.dnsInstallation = dnsInstallation;
            this.cameraTimeInstallation = cameraTimeInstallation;
            this.statusInstallation = statusInstallation;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.frequencyInstallation = frequencyInstallation;
            this.audioInstallation = audioInstallation;
            this.initialWebGuiParametersInstallation = initialWebGuiParametersInstallation;
            this.skipAcaWizardInstallation = skipAcaWizardInstallation;
            this.existingShareInstallation = existingShareInstallation;
            this.tiltOrientationInstallation = tiltOrientationInstallation;
            this.adminUserNameSetting = adminUserNameSetting;
            this.acapInstallationService = acapInstallationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        /// <summary>
        /// Requires a non-null, non-empty group and a non-blank password; these checks run before
        /// the try block, so a failing check sends no status reports. On success or on a handled
        /// failure, the task yields one result per entry in input order.
        /// </summary>
        public Task<IEnumerable<CameraInstallResult>> SetupSequenceAsync(
            IEnumerable<InstallCamera> camerasSameSerial, string password, Action<InstallationStatus, InstallCamera> reportStatus)
        {
            Parameter.RequiresNotNull(camerasSameSerial);
            Parameter.Requires(camerasSameSerial.Any());
            Parameter.RequiresNotNullOrWhiteSpace(password);

            return Log.Context(async () =>
            {
                Log.Info("Starting install sequence for: {0}", camerasSameSerial.First());

                try
                {
                    // Runs against the first entry with the credentials the caller supplied. If it
                    // throws, the catch and finally blocks still see the original entries, because
                    // the reassignment below has not happened yet.
                    await this.userInstallation.InstallAdminAndUpdateRootUserAsync(camerasSameSerial.First(), password);
                    // Reassigning the captured variable means the remaining steps, the results and
                    // the final reports all use the rebuilt entries.
                    camerasSameSerial = this.UpdateCameraCredentials(camerasSameSerial, password);

                    var camera = camerasSameSerial.First();
                    // Defaults to the camera's own serial. For example, camera A recording to NVR
                    // B is mapped A to B; otherwise it is mapped A to A.
                    var nvrSerial = camera.SerialNumber;
                    if (camera.StorageInformation is StreamStorageInfo streamStorageInfo)
                    {
                        nvrSerial = streamStorageInfo.NvrDevice.SerialNumber;
                    }

                    this.recordedVideoProviderService.AddOrUpdate(camera.SerialNumber, nvrSerial);

                    // These steps configure the physical device once, through the first entry
                    // only.
                    await this.tiltOrientationInstallation.SetTiltOrientationAsync(camera);
                    await this.hdmiCaptureModeInstallation.SetHdmiCaptureModeIfSupportedAsync(camera);
                    await this.dnsInstallation.InstallDnsAsync(camera);
                    // Receives the entry converted to a device together with its product type and
                    // storage information; like the other cancellable steps it cannot be
                    // cancelled.
                    await this.cameraTimeInstallation.InstallTimeAsync(camera.ToDevice(), camera.ProductType, camera.StorageInformation, CancellationToken.None);
                    await this.frequencyInstallation.InstallCaptureFrequencyAsync(camera);
                    await this.initialWebGuiParametersInstallation.SetParametersAsync(camera);
                    await this.skipAcaWizardInstallation.SetSkipWizardParameterAsync(camera);
                    // From here on, each step receives the whole group, so the steps can act on
                    // every entry of a multi-source device.
                    await this.audioInstallation.InstallAudioAsync(camerasSameSerial);
                    await this.statusInstallation.InstallStatusAsync(camerasSameSerial);
                    await this.diskInstallation.InstallDisksAsync(camerasSameSerial, password, CancellationToken.None);
                    // Sent to each entry after disk setup and before the ACAP, stream profile and
                    // storage steps.
                    ReportStatusForCameras(camerasSameSerial, reportStatus, InstallationStatus.CameraConfiguration);
                    await this.acapInstallationService.InstallAcapsAsync(camerasSameSerial, password, CancellationToken.None);
                    await this.streamProfileActionRuleInstallation.InstallAsync(camerasSameSerial, CancellationToken.None);
                    await this.existingShareInstallation.TryConvertStorageAsync(camerasSameSerial, CancellationToken.None);

                    // ToList builds the results at once, so each later enumeration yields the same
                    // result objects.
                    return camerasSameSerial.Select(installCamera => new CameraInstallResult(installCamera, CameraInstallStatus.Ok)).ToList().AsEnumerable();
                }
                catch (CameraInstallException e)
                {
                    // The exception carries its own InstallStatus, which every entry receives.
                    // Telemetry is recorded once, using the first entry's model and firmware.
                    var firstCamera = camerasSameSerial.First();
                    Log.Warn("Install error on device: {0}, {1}", firstCamera, e);
                    TrackCameraError(firstCamera, e);
                    return camerasSameSerial.Select(installCamera => new CameraInstallResult(installCamera, e.InstallStatus)).ToList();
                }
                catch (Axis.Vapix.VapixException e)
                {
                    Log.Warn("Install error on device: {0}, {1}", camerasSameSerial.First(), e);
                    return camerasSameSerial.Select(installCamera => new CameraInstallResult(installCamera, CameraInstallStatus.UnknownError)).ToList();
                }
                finally
                {
                    // Runs on success, on handled failures and before any other exception
                    // propagates, so each entry always gets its Done report once the try block has
                    // been entered.
                    ReportStatusForCameras(camerasSameSerial, reportStatus, InstallationStatus.Done);
                    Log.Info("Install sequence completed for: {0})", camerasSameSerial.First());
                }
            });
        }

        /// <summary>
        /// Sends a non-fatal telemetry event for the exception, tagged with the camera's model name
        /// and firmware version.
        /// </summary>
        private static void TrackCameraError(InstallCamera camera, Exception e)
        {
            var trackData = TrackData
                .Create()
                .AddCameraModelName(camera.ModelName)
                .AddFirmwareVersion(camera.FirmwareVersion);
            Track.NonfatalException(e, trackData);
        }

        /// <summary>
        /// Calls the callback once per entry, in enumeration order, with the same status each time.
        /// </summary>
        private static void ReportStatusForCameras(IEnumerable<InstallCamera> cameras, Action<InstallationStatus, InstallCamera> reportStatusAction, InstallationStatus installationStatusToReport)
        {
            foreach (var installCamera in cameras)
            {
                reportStatusAction.Invoke(installationStatusToReport, installCamera);
            }
        }

        /// <summary>
        /// Builds a new entry for each input, copying every property except the credential, which
        /// becomes a fresh NetworkCredential made from the configured admin user name and the given
        /// password. It returns a List, so enumerating the result several times does not create the
        /// entries again.
        /// </summary>
        private IEnumerable<InstallCamera> UpdateCameraCredentials(IEnumerable<InstallCamera> camerasSameSerial, string password)
        {
            var updatedCameras = new List<InstallCamera>();
            foreach (var camera in camerasSameSerial)
            {
                updatedCameras.Add(new InstallCamera(
                    camera.Name,
                    new NetworkCredential(this.adminUserNameSetting.Value, password),
                    camera.VideoSourceIndex,
                    camera.IsMultiplePortDevice,
                    camera.IsMultipleViewDevice,
                    camera.VideoSourceCount,
                    camera.SerialNumber,
                    camera.StorageInformation,
                    camera.TiltOrientation,
                    camera.ModelName,
                    camera.FirmwareVersion,
                    camera.DeviceCapabilities,
                    camera.ProductType));
            }

            return updatedCameras;
        }
    }
}
