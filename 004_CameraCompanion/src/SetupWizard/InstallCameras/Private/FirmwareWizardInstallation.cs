/*
 * Downloads firmware for cameras and NVRs and later installs it on each device, streaming the
 * stored file to the device and waiting for it to restart. In the download phase, all devices run
 * concurrently. Cameras are matched to the product list by model name and download only when a
 * newer supported version exists. NVRs are deduplicated by model, and bundled firmware is copied
 * in before their download. In the install phase, the upload reads the firmware through the
 * download manager for the same firmware info and model name used when downloading. Failed
 * downloads and every install attempt end with cleanup through RemoveInvalidAndOldFilesAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Web;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.Firmware.Private;
using WizardFirmwareUpgradeNvr = CameraCompanion.Devices.Firmware.Nvr.WizardFirmwareUpgradeNvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Wrappers.Vapix.FirmwareUpgrade;
using Common.Extensions;
using Common.FileSystem;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Holds only the injected collaborators and no mutable state, so the concurrent download tasks
    /// share nothing but these services.
    /// </summary>
    internal class FirmwareWizardInstallation : IFirmwareWizardInstallation
    {
        private readonly IFirmwareUpgradeClientWrapper firmwareUpgradeClientWrapper;
        private readonly IFirmwareDownloadManager firmwareDownloadManager;
        private readonly IDeviceRestarter deviceRestarter;
        private readonly IFirmwareFileOperations firmwareFileOperations;
        private readonly IFileSystemOperations fileSystemOperations;

        public FirmwareWizardInstallation(
            IFirmwareUpgradeClientWrapper firmwareUpgradeClientWrapper,
            IFirmwareDownloadManager firmwareDownloadManager,
            IDeviceRestarter deviceRestarter,
            IFirmwareFileOperations firmwareFileOperations,
            IFileSystemOperations fileSystemOperations)
        {
            this.firmwareUpgradeClientWrapper = firmwareUpgradeClientWrapper;
            this.firmwareDownloadManager = firmwareDownloadManager;
            this.deviceRestarter = deviceRestarter;
            this.firmwareFileOperations = firmwareFileOperations;
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task DownloadCameraFirmwaresAsync(
            IEnumerable<InstallCamera> cameras,
            IEnumerable<Product> productFirmwareList,
            Action<InstallationStatus, InstallCamera> reportStatus,
            CancellationToken cancelFirmwareInstallationToken)
        {
            Parameter.RequiresNotNull(cameras);
            Parameter.RequiresNotNull(productFirmwareList);
            Parameter.RequiresNotNull(reportStatus);

            // Starts one download per camera and awaits all of them. The product is matched by
            // exact ModelName == Name, and the first match wins if names repeat. A camera with no
            // match gets null, which GetLatestFirmware turns into null firmware.
            await Task.WhenAll(
                cameras.Select(c => DownloadCameraFirmwareAsync(
                    c,
                    productFirmwareList.FirstOrDefault(p => c.ModelName == p.Name),
                    reportStatus,
                    cancelFirmwareInstallationToken)));
        }

        public async Task DownloadNvrFirmwaresAsync(
            IReadOnlyList<WizardFirmwareUpgradeNvr> nvrsToUpgrade,
            Action<InstallationStatus, Device> reportStatus,
            CancellationToken cancelFirmwareInstallationToken)
        {
            Parameter.RequiresNotNull(nvrsToUpgrade);
            Parameter.RequiresNotNull(reportStatus);

            // DistinctBy keeps only the first NVR of each model, so each model's firmware is
            // fetched once. For example, three NVRs where two share a model start two downloads,
            // and the second NVR of that model gets no NvrDownload status.
            await Task.WhenAll(
                nvrsToUpgrade.DistinctBy(nvr => nvr.ModelName)
                    .Select(nvr =>
                        DownloadNvrFirmwareAsync(
                            nvr,
                            reportStatus,
                            cancelFirmwareInstallationToken)).ToList());
        }

        /// <summary>
        /// Returns true only when the upload succeeded and the restart wait finished; every skip or
        /// caught failure returns false.
        /// </summary>
        public async Task<bool> InstallCameraFirmwareAsync(
            InstallCamera camera,
            Product productFirmware,
            Action<InstallationStatus, InstallCamera> reportStatus,
            CancellationToken cancelFirmwareInstallationToken)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(reportStatus);

            // The token is checked only here. Once past this point, a cancellation does not
            // interrupt the upload or the restart wait.
            if (cancelFirmwareInstallationToken.IsCancellationRequested)
            {
                return false;
            }

            var currentVersion = new FirmwareVersion(camera.FirmwareVersion);
            // Picks the firmware the same way DownloadCameraFirmwareAsync does, so the upload uses
            // the version that download stored.
            var latestFirmware = GetLatestFirmware(productFirmware);
            var latestVersion = latestFirmware?.Version;
            if (!FirmwareComparer.HasNewerFirmware(currentVersion, latestVersion))
            {
                Log.Info(
                    "No need to upgrade firmware for {0}, camera version: {1}, released version: {2}",
                    camera,
                    currentVersion,
                    latestVersion?.ToString() ?? "no version found");
                return false;
            }

            Log.Info(
                "Upgrading firmware for {0}, from version: {1}, to version: {2}",
                camera,
                camera.FirmwareVersion,
                latestVersion);

            // Passes CancellationToken.None, so the caller's token no longer affects the upload or
            // the restart wait.
            return await UploadCameraFirmwareAsync(camera, reportStatus, latestFirmware, CancellationToken.None);
        }

        public async Task<bool> InstallNvrFirmwareAsync(
            WizardFirmwareUpgradeNvr nvr,
            Action<InstallationStatus, Device> reportStatus,
            CancellationToken cancelFirmwareInstallationToken)
        {
            Parameter.RequiresNotNull(nvr);
            Parameter.RequiresNotNull(reportStatus);

            // As for cameras, cancellation is honoured only before anything is sent to the NVR.
            if (cancelFirmwareInstallationToken.IsCancellationRequested)
            {
                return false;
            }

            Log.Info($"Upgrading firmware for: {nvr}, to version: {nvr.LatestFirmwareVersion.Version}");

            try
            {
                // The status is reported before the upload starts, so it appears even when the
                // upload fails.
                reportStatus(InstallationStatus.NvrUpload, nvr.Device);
                var success = await UploadNvrFirmwareAsync(nvr, CancellationToken.None);
                if (success)
                {
                    Log.Info($"Restarting device {nvr}");
                    // Waits for the restart only after a successful upload, with the product type
                    // fixed to PritaRo whatever the NVR's own type is.
                    await this.deviceRestarter.WaitForDeviceRestartAsync(
                            ProductType.PritaRo,
                            nvr.Device,
                            CancellationToken.None);
                }
                
                return success;
            }
            catch (NoContactException)
            {
                Log.Warn($"Could not contact {nvr} after firmware upgrade.");

                return false;
            }
            catch (InvalidCredentialsException)
            {
                Log.Warn($"Credentials invalid on {nvr} after firmware upgrade.");

                return false;
            }
            finally
            {
                await this.firmwareFileOperations.RemoveInvalidAndOldFilesAsync(
                    nvr.ModelName,
                    nvr.LatestFirmwareVersion.Version);
            }
        }

        /// <summary>
        /// Reports CameraUpload before trying, uploads, and waits for the restart only on success.
        /// It turns cancellation, VAPIX and IO failures into false and always runs the firmware
        /// file cleanup.
        /// </summary>
        private async Task<bool> UploadCameraFirmwareAsync(
            InstallCamera camera,
            Action<InstallationStatus, InstallCamera> reportStatus,
            FirmwareInfo latestFirmware,
            CancellationToken ct)
        {
            reportStatus(InstallationStatus.CameraUpload, camera);

            try
            {
                Log.Info("Uploading firmware {0}\\{1} for {2}.", latestFirmware.DownloadFirmwarePath, latestFirmware.Version, camera);
                var success = await UploadFirmwareAsync(
                        latestFirmware,
                        camera.ModelName,
                        camera.ToDevice(),
                        ct);
                if (success)
                {
                    // The restart wait gets the same token as the upload, and the camera's own
                    // product type.
                    await this.deviceRestarter.WaitForDeviceRestartAsync(camera.ProductType, camera.ToDevice(), ct);
                    Log.Info("Camera restarted: {0}.", camera);
                }
                return success;
            }
            catch (OperationCanceledException e)
            {
                Log.Warn("Firmware installation canceled for {0}. {1}", camera, e);

                return false;
            }
            catch (VapixException e)
            {
                Log.Warn("Couldn't upload firmware {0} for {1}. {2}", latestFirmware.Version, camera, e);

                return false;
            }
            catch (IOException e)
            {
                Log.Warn("Failed to open firmware: {0}\\{1} for {2}. {3}", latestFirmware.DownloadFirmwarePath, latestFirmware.Version, camera, e);

                return false;
            }
            finally
            {
                await this.firmwareFileOperations.RemoveInvalidAndOldFilesAsync(
                    camera.ModelName,
                    latestFirmware.Version);
            }
        }

        /// <summary>
        /// Unlike the camera path, this catches NoContactException itself, so a lost contact during
        /// upload returns false. It does not reach the handler in InstallNvrFirmwareAsync.
        /// </summary>
        private async Task<bool> UploadNvrFirmwareAsync(
            WizardFirmwareUpgradeNvr nvr,
            CancellationToken ct)
        {
            try
            {
                Log.Info("Uploading firmware" + nvr.LatestFirmwareVersion.DownloadFirmwarePath +
                         $"\\{nvr.LatestFirmwareVersion.Version} for {nvr}.");

                return await UploadFirmwareAsync(nvr.LatestFirmwareVersion, nvr.ModelName, nvr.Device, ct);
            }
            catch (IOException e)
            {
                Log.Warn($"Could not read firmware {nvr.LatestFirmwareVersion} for {nvr.ModelName}, {e}.");

                return false;
            }
            catch (OperationCanceledException e)
            {
                Log.Warn($"Firmware installation canceled for {nvr}. {e}");

                return false;
            }
            catch (NoContactException e)
            {
                Log.Warn($"Couldn't upload firmware {nvr.LatestFirmwareVersion.Version} for {nvr}. {e}");

                return false;
            }
        }

        /// <summary>
        /// The camera's own download; it does nothing when HasNewerFirmware reports no newer
        /// version.
        /// </summary>
        private async Task DownloadCameraFirmwareAsync(
            InstallCamera camera,
            Product productFirmware,
            Action<InstallationStatus, InstallCamera> reportStatus,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(reportStatus);

            var currentVersion = new FirmwareVersion(camera.FirmwareVersion);
            var latestFirmware = GetLatestFirmware(productFirmware);
            var latestVersion = latestFirmware?.Version;
            if (FirmwareComparer.HasNewerFirmware(currentVersion, latestVersion))
            {
                reportStatus(InstallationStatus.CameraDownload, camera);
                Log.Info($"Downloading firmware {latestVersion} for {camera}.");

                // The flag becomes false only after the download completes, so any caught failure
                // leaves it true and the files for that version are removed. Exceptions other than
                // the three caught here skip this cleanup and fault the WhenAll in
                // DownloadCameraFirmwaresAsync.
                var removeFirmwareFiles = true;
                try
                {
                    // Unlike installation, the caller's token is passed through, so a cancellation
                    // can stop the download partway.
                    await this.firmwareDownloadManager.DownloadFirmwareAsync(
                            latestFirmware,
                            camera.ModelName,
                            camera.HandleProgress,
                            ct);
                    removeFirmwareFiles = false;
                }
                catch (OperationCanceledException e)
                {
                    Log.Warn($"Firmware download canceled: {camera}. {e}");
                    // Only cameras get a DownloadCanceled status; the NVR download has no
                    // cancellation handler.
                    reportStatus(InstallationStatus.DownloadCanceled, camera);
                }
                catch (AxisWebException e)
                {
                    Log.Warn($"Couldn't download firmware {latestVersion} for {camera}. {e}");
                }
                catch (IOException e)
                {
                    Log.Warn($"Failed to open firmware: {latestFirmware?.DownloadFirmwarePath}\\{latestVersion} for {camera}. {e}");
                }

                if (removeFirmwareFiles)
                {
                    await firmwareFileOperations.RemoveInvalidAndOldFilesAsync(camera.ModelName, latestVersion);
                }
            }
        }

        /// <summary>
        /// Unlike cameras, there is no version check here: the NVR's LatestFirmwareVersion is
        /// always fetched.
        /// </summary>
        private async Task DownloadNvrFirmwareAsync(
            WizardFirmwareUpgradeNvr nvr,
            Action<InstallationStatus, Device> reportStatus,
            CancellationToken ct)
        {
            Log.Info($"Downloading firmware {nvr.LatestFirmwareVersion} for {nvr}.");
            
            reportStatus(InstallationStatus.NvrDownload, nvr.Device);

            var removeFirmwareFiles = true;
            try
            {
                // The bundled copy is attempted before the download. Its own IO and
                // InvalidOperation failures are logged inside it, so they do not stop the
                // download.
                await CopyBundledFirmwareToTempFolderAsync(nvr);

                await this.firmwareDownloadManager.DownloadFirmwareAsync(
                   nvr.LatestFirmwareVersion, 
                   nvr.ModelName, 
                   nvr.HandleProgress,
                   ct);
                // Only reached after both steps complete; a caught failure leaves the flag true.
                // OperationCanceledException is not caught, so it propagates and skips the
                // cleanup.
                removeFirmwareFiles = false;  
            }
            catch (AxisWebException e)
            {
                Log.Warn($"Couldn't download firmware {nvr.LatestFirmwareVersion.Version} for {nvr}. {e}");
            }
            catch (IOException e)
            {
                Log.Warn($"Failed to open firmware: {nvr.LatestFirmwareVersion.DownloadFirmwarePath}\\" +
                         $"{nvr.LatestFirmwareVersion.Version} for {nvr}. {e}");
            }

            if (removeFirmwareFiles)
            {
                await firmwareFileOperations.RemoveInvalidAndOldFilesAsync(nvr.ModelName, nvr.LatestFirmwareVersion.Version);
            }
        }

        /// <summary>
        /// Copies the bundled firmware into the path that GetFirmwarePath gives for the bundled
        /// info and this model, unless a file already exists there.
        /// </summary>
        private async Task CopyBundledFirmwareToTempFolderAsync(WizardFirmwareUpgradeNvr nvr)
        {
            var bundledFirmwareInfo = BundledAcrFirmwareHelper.CreateBundledFirmwareInfo();

            var firmwarePath = this.firmwareFileOperations.GetFirmwarePath(bundledFirmwareInfo, nvr.ModelName);
            
            if (this.firmwareFileOperations.FirmwareExists(firmwarePath))
            {
                Log.Info($"Firmware file already found: {firmwarePath}");
                return;
            }

            // The copy goes to a sibling ".part" file first, for example "fw.bin" becomes
            // "fw.bin.part". The final name then appears only after the rename, once the copy has
            // completed.
            var tempPath = firmwarePath + ".part";

            try
            {
                await this.fileSystemOperations.CopyFileAsync(
                        bundledFirmwareInfo.DownloadFirmwarePath,
                        tempPath,
                        overwrite: true); // a ".part" file left by an interrupted copy is replaced

                // The rename takes only the file name, and the destination is the final firmware
                // path's name.
                await this.firmwareFileOperations.RenameFirmwareFileAsync(tempPath, Path.GetFileName(firmwarePath));
            }
            catch (SystemException e) when (e is IOException || e is InvalidOperationException)
            {
                Log.Warn($"Failed to copy firmware: {bundledFirmwareInfo.DownloadFirmwarePath}\\" +
                         $"{bundledFirmwareInfo.Version} to temp. {e}");
            }
        }

        /// <summary>
        /// Streams the stored firmware for this version and model to the device. It returns the
        /// upgrade client's result, or false on a VAPIX failure other than NoContactException.
        /// </summary>
        private async Task<bool> UploadFirmwareAsync(
            FirmwareInfo latestFirmware,
            string modelName,
            Device device,
            CancellationToken ct)
        {
            Log.Info($"Upgrade device {device}");
            
            // Starts as null, so the finally block can skip disposal when GetFirmwareStream throws
            // before assigning.
            Stream firmware = null;
            try
            {
                firmware = this.firmwareDownloadManager.GetFirmwareStream(latestFirmware, modelName);
                var success = await this.firmwareUpgradeClientWrapper.StartFirmwareUpgradeAsync(device, firmware, ct);
                // The stream is closed before any file removal below. Disposing it again in
                // finally is harmless for a Stream.
                firmware.Close();
                if (!success)
                {
                    Log.Info($"Could not upgrade device {device}.");
                    // A rejected upgrade deletes that stored firmware file for this model and
                    // version.
                    await this.firmwareFileOperations.RemoveFileAsync(modelName, latestFirmware.Version);
                }

                return success;
            }
            catch (VapixException e) when (!(e is NoContactException))
            {
                Log.Warn($"Could not upgrade device {device}. {e}.");

                return false;
            }
            finally
            {
                firmware?.Dispose();
            }
        }

        /// <summary>
        /// Sorts the versions newest first with FirmwareComparer and takes the first whose status
        /// for ProductType.Unknown is Supported. For example, with 10.2, 11.0 and 10.5 where 11.0
        /// is unsupported, it returns 10.5. It yields null for a null product, an empty list, or no
        /// supported version.
        /// </summary>
        private static FirmwareInfo GetLatestFirmware(Product product)
        {
            return product != null && product.FirmwareList.Any()
                ? product.FirmwareList
                    .OrderByDescending(f => f.Version, FirmwareComparer.Instance)
                    .FirstOrDefault(fi =>
                        SupportedFirmwareVersionChecker.IsSupported(fi.Version.ToString(), ProductType.Unknown) ==
                        FirmwareVersionStatus.Supported)
                : null;
        }
    }
}
