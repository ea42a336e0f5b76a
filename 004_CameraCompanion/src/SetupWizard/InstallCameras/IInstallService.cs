/*
 * Installs wizard cameras and NVRs with a site password and returns the camera install results.
 * Separate callbacks report camera status, NVR status, firmware download progress and the
 * installation steps to show. The single token is named for skipping downloads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.SetupWizard.Finish;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IInstallService
{
    Task<IEnumerable<CameraInstallResult>> InstallDevicesAsync(IReadOnlyList<WizardCamera> wizardCameras,
        string sitePassword,
        Action<InstallationStatus, InstallCamera> reportCameraStatus,
        Action<InstallationStatus, Device> reportNvrStatus,
        Action<FirmwareDownloadProgress> handleProgress,
        Action<InstallationCameras, InstallationNvrs> addInstallationSteps,
        CancellationToken skipDownloadToken);
}
