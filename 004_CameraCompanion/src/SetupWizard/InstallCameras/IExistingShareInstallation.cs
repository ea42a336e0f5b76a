using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras;

/// <summary>
/// Cameras are passed grouped by serial number, meaning one physical device.
/// </summary>
internal interface IExistingShareInstallation
{
    /// <summary>
    /// Handle the conversion of a storage from SD to NAS if supported and if remote recording is configured
    /// on the data storage.
    /// </summary>
    Task TryConvertStorageAsync(IEnumerable<InstallCamera> camerasSameSerial, System.Threading.CancellationToken ct);
}
