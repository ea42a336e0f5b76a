/*
 * Installs camera users; InstallNorraRiaUserAsync takes a SecureString, while the admin method
 * takes a plain string.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IUserInstallation
{
    Task InstallAdminAndUpdateRootUserAsync(InstallCamera camera, string password);
    Task InstallNorraRiaUserAsync(InstallCamera camera, System.Security.SecureString password);
}
