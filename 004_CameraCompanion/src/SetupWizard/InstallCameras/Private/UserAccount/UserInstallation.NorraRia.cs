using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.UserAccount
{
    partial class UserInstallation
    {
        /// <summary>
        /// Creates (or updates) the account the NorraRia deployment agent signs in with; the agent
        /// configures the camera, so the account is an administrator. The agent configuration later
        /// receives the same user name and password.
        /// </summary>
        public async Task InstallNorraRiaUserAsync(InstallCamera camera, SecureString password)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(password);

            var device = camera.ToDevice();
            try
            {
                var credentials = new NetworkCredential(DefaultCredentials.NorraRiaUserName, password);
                await deviceUserAccountService.AddOrUpdateUserAsync(device, credentials, UserGroup.Admin, CancellationToken.None);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to create the NorraRia agent user on: {device}, error: {e}");
                throw new CameraInstallException("Failed to create the NorraRia agent user on", CameraInstallStatus.UserInstallationError, e);
            }
        }
    }
}
