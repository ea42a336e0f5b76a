/*
 * Fetches the current user's email and names with the stored token credentials and maps them into
 * UserAccountInfo. Without credentials, or when the call throws UserAccountWebException, it logs
 * and returns an empty UserAccountInfo, so callers get an object rather than an exception.
 */
using Axis.Core.Logging;
using Axis.Web.Account;

using CameraCompanion.SignIn.SolmeBex.OAuth;

using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SignIn.SolmeBex.UserAccount.Private
{
    internal class UserService : IUserService
    {
        private readonly IUserClient userClient;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public UserService(IUserClient userClient, ITokenCredentialsService tokenCredentialsService)
        {
            this.userClient = userClient;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task<UserAccountInfo> GetUserAccountInfoAsync(CancellationToken ct)
        {
            Log.Info("Get user account info");

            // No token means no web call at all.
            if (!tokenCredentialsService.HasCredentials)
            {
                return new UserAccountInfo();
            }

            try
            {
                var userInfo = await userClient.GetUserInfoAsync(tokenCredentialsService.GetCredentials(), ct);
                return new UserAccountInfo(userInfo.Email, userInfo.FirstName, userInfo.LastName);
            }
            catch (UserAccountWebException e)
            {
                // Only this exception type is caught; any other propagates to the caller.
                Log.Info("Could not get user info. {0}", e);
            }

            return new UserAccountInfo();
        }
    }
}
