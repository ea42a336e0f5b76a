/*
 * Resets cameras to factory defaults and retries installation with the given password, reporting
 * progress through a callback that takes a string and a CameraInstallStatus.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.SetupWizard.Finish.Private;

internal interface IRetryInstallCameraService
{
    Task<IEnumerable<CameraInstallResult>> FactoryDefaultAndRetryInstallationAsync(
        IReadOnlyList<WizardCamera> cameras, string password, Action<string, CameraInstallStatus> reportDeviceProgress, CancellationToken ct);
}
