/*
 * A plugin that installs an application on cameras sharing a serial number, given their installed
 * applications and a password; the call can be cancelled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Applications;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IAcapInstallationPlugin
{
    Task InstallApplicationAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications,
        string password, System.Threading.CancellationToken ct);
}
