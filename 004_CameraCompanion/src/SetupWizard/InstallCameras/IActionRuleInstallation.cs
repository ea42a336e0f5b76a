/*
 * Installs stream storage for one camera from the given storage information; the call can be
 * cancelled.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IActionRuleInstallation
{
    Task InstallStreamStorageAsync(InstallCamera camera, IStorageInformation storageInformation, System.Threading.CancellationToken ct);
}
