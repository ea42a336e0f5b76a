/*
 * Installs DNS settings on a single install camera, asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface IDnsInstallation
{
    Task InstallDnsAsync(InstallCamera camera);
}
