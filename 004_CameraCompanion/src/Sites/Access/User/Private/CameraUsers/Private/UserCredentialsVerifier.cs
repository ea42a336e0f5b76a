using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    /// <summary>
    /// Tries the site password with the user name of one access level on the device (through its
    /// tunnel when it has one). Only wrong credentials give false; no contact throws on.
    /// </summary>
    internal class UserCredentialsVerifier : IUserCredentialsVerifier
    {
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IAdminUserNameSetting adminUserName;
        private readonly IOperatorUserNameSetting operatorUserName;
        private readonly IViewerUserNameSetting viewerUserName;

        public UserCredentialsVerifier(
            ICredentialsVerifier credentialsVerifier,
            IAdminUserNameSetting adminUserName,
            IOperatorUserNameSetting operatorUserName,
            IViewerUserNameSetting viewerUserName)
        {
            this.credentialsVerifier = credentialsVerifier;
            this.adminUserName = adminUserName;
            this.operatorUserName = operatorUserName;
            this.viewerUserName = viewerUserName;
        }

        public Task<bool> IsAdminPasswordAsync(LogInConnectionInfo loginConnectionInfo, string password, CancellationToken ct)
        {
            return IsPasswordAsync(loginConnectionInfo, adminUserName.Value, password, ct);
        }

        public Task<bool> IsOperatorPasswordAsync(LogInConnectionInfo loginConnectionInfo, string password, CancellationToken ct)
        {
            return IsPasswordAsync(loginConnectionInfo, operatorUserName.Value, password, ct);
        }

        public Task<bool> IsViewerPasswordAsync(LogInConnectionInfo loginConnectionInfo, string password, CancellationToken ct)
        {
            return IsPasswordAsync(loginConnectionInfo, viewerUserName.Value, password, ct);
        }

        private async Task<bool> IsPasswordAsync(LogInConnectionInfo loginConnectionInfo, string userName, string password, CancellationToken ct)
        {
            var connection = loginConnectionInfo.TunnelConnectionInfo ?? loginConnectionInfo.DeviceConnectionInfo;
            try
            {
                await credentialsVerifier.GetCorrectAdminCredentialsAsync(connection.Address, connection.SecurityModeInfo, new[] { new NetworkCredential(userName, password) }, ct);
                return true;
            }
            catch (InvalidCredentialsException)
            {
                return false;
            }
        }
    }
}
