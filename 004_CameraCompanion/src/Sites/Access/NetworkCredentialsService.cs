using System.Net;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Sites.Access
{
    /// <summary>
    /// The device account of the logged-in access level with the site password.
    /// </summary>
    internal class NetworkCredentialsService : INetworkCredentialsService
    {
        private readonly ICurrentUserService currentUserService;
        private readonly IPasswordService passwordService;

        public NetworkCredentialsService(ICurrentUserService currentUserService, IPasswordService passwordService)
        {
            this.currentUserService = currentUserService;
            this.passwordService = passwordService;
        }

        public NetworkCredential GetCurrentUserCredentials()
        {
            return new NetworkCredential(currentUserService.CurrentUserName, passwordService.Password);
        }
    }
}
