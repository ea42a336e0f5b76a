using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

/// <summary>
/// Formatting erases whatever is on the SD cards.
/// </summary>
internal interface IDiskInstallation
{
    /// <summary>
    /// Mounts and formats every SD-card mounted on the devices provided.
    /// <para><b>Note!</b> Installing on multi sensor cameras installs for all sensors.</para></summary>
    Task InstallDisksAsync(IEnumerable<InstallCamera> camerasSameSerial, string password, System.Threading.CancellationToken ct);
}
