/*
 * Contract for setting an InstallCamera to HDMI capture mode when it supports it.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal interface ICaptureModeInstallation
    {
        Task SetHdmiCaptureModeIfSupportedAsync(InstallCamera camera);
    }
}
