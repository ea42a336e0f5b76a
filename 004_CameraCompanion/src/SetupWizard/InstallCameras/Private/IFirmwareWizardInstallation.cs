/*
 * Splits firmware upgrades for NVRs and cameras into a download phase and an install phase.
 * Downloads take whole collections of NVRs or cameras, with a product list for cameras. Installs
 * take a single NVR or camera and return a bool result. Each method reports InstallationStatus
 * through a callback and takes one cancellation token, named for cancelling firmware installation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware.Nvr;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface IFirmwareWizardInstallation
{
    /// <summary>
    /// Download firmware files for nvrs
    /// </summary>
    Task DownloadNvrFirmwaresAsync(IReadOnlyList<WizardFirmwareUpgradeNvr> nvrsToUpgrade,
        System.Action<InstallationStatus, Device> reportStatus, System.Threading.CancellationToken cancelFirmwareInstallationToken);
    
    /// <summary>
    /// Downloads the firmwares for all products
    /// </summary>
    Task DownloadCameraFirmwaresAsync(IEnumerable<InstallCamera> cameras, IEnumerable<Product> productFirmwareList, System.Action<InstallationStatus, InstallCamera> reportStatus, System.Threading.CancellationToken cancelFirmwareInstallationToken);
    
    /// <summary>
    /// Installs the Nvr firmware
    /// </summary>
    Task<bool> InstallNvrFirmwareAsync(WizardFirmwareUpgradeNvr nvrsToUpgrade, System.Action<InstallationStatus, Device> reportStatus,
        System.Threading.CancellationToken cancelFirmwareInstallationToken);

    /// <summary>
    /// Installs the camera's firmware
    /// </summary>
    Task<bool> InstallCameraFirmwareAsync(InstallCamera camera, Product productFirmware,System.Action<InstallationStatus, InstallCamera> installationStatus, System.Threading.CancellationToken cancelFirmwareInstallationToken);
}
