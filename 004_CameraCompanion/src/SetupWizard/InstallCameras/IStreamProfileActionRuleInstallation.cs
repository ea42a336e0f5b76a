/*
 * Installs stream-profile action rules for a group of cameras sharing a serial number, or for one
 * VapixCamera with its capabilities and disk id. It also sets up stream storage on a recorder; all
 * three methods can be cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IStreamProfileActionRuleInstallation
{
    Task InstallAsync(IEnumerable<InstallCamera> camerasSameSerial, CancellationToken ct);
    Task InstallAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, string diskId, CancellationToken ct);
    Task SetupStreamStorageOnRecorderAsync(InstallCamera installCamera, StreamStorageInfo streamStorageInfo, CancellationToken ct);
}
