/*
 * Sets HDMI capture mode on a camera when the camera supports it.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IHdmiCaptureModeInstallation
{
    Task SetHdmiCaptureModeIfSupportedAsync(InstallCamera camera);
}
