/*
 * Sets the initial web GUI parameters on one install camera.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface IInitialWebGuiParametersInstallation
{
    Task SetParametersAsync(InstallCamera installCamera);
}
