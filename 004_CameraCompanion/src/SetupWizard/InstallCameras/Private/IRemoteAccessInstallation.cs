/*
 * Declares one asynchronous call that installs remote access on a setup-wizard camera, given a
 * password.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal interface IRemoteAccessInstallation
    {
        Task InstallRemoteAccessAsync(InstallCamera device, string password);
    }
}
