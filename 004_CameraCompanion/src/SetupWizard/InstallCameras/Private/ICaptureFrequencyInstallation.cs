/*
 * Installs capture frequency settings on a single install camera.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface ICaptureFrequencyInstallation
{
    Task InstallCaptureFrequencyAsync(InstallCamera camera);
}
