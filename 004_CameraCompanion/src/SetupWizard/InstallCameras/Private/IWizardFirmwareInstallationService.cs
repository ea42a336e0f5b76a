/*
 * Declares the setup wizard's firmware upgrades, one for the cameras being installed and one for
 * Nvr devices, which also receives the wizard cameras. Each reports per device through an
 * InstallationStatus callback and takes a cancellation token.
 */
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.SetupWizard.Finish;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private {
    internal interface IWizardFirmwareInstallationService {
        Task FirmwareUpgradeCamerasAsync(InstallationCameras installationCameras, Action<InstallationStatus, InstallCamera> cameraInstallationStatus, CancellationToken skipDownloadToken);
        Task FirmwareUpgradeNvrsAsync(IReadOnlyList<WizardFirmwareUpgradeNvr> nvrs, Action<InstallationStatus, Devices.Device> nvrInstallationStatus, IReadOnlyList<WizardCamera> wizardCameras, CancellationToken skipDownloadToken);
    }
}
