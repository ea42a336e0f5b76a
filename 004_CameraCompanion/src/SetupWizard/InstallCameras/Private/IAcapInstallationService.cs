/*
 * Installs the Acaps onto cameras sharing a serial number with a password; the call can be
 * cancelled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface IAcapInstallationService
{
    Task InstallAcapsAsync(IEnumerable<InstallCamera> camerasSameSerial, string password,
                                  System.Threading.CancellationToken ct);
}
