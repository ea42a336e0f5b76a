/*
 * Installs status on cameras sharing a serial number and updates a device's status for the given
 * disk ids; only the update takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IStatusInstallation
{
    Task InstallStatusAsync(IEnumerable<InstallCamera> camerasSameSerial);

    Task UpdateStatusAsync(Device device, IEnumerable<string> diskIds, CancellationToken ct);
}
