/*
 * Sets the tilt orientation on one install camera, asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface ITiltOrientationInstallation
{
    Task SetTiltOrientationAsync(InstallCamera camera);
}
