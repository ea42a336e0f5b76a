/*
 * Fetches the signed-in user's email and names from the account web client using the stored token
 * credentials and maps them to UserAccountInfo. Without credentials, or when the client raises
 * UserAccountWebException, it returns a UserAccountInfo built with no arguments; other exceptions
 * propagate to the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Axis.Web.Account;
using Axis.Core.Logging;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.SignIn.UserAccount.Private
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

        public async Task<UserAccountInfo> GetUserAccountInfoAsync(System.Threading.CancellationToken ct)
        {
            Log.Info("Get user account info");
            // Skips the web call entirely when no token is stored, so no request is made before
            // sign-in.
            if (!tokenCredentialsService.HasCredentials)
                return new UserAccountInfo();

            try
            {
                UserInfo userInfo = await userClient.GetUserInfoAsync(this.tokenCredentialsService.GetCredentials(), ct);
                return new UserAccountInfo(userInfo.Email, userInfo.FirstName, userInfo.LastName);
            }
            catch (UserAccountWebException ex)
            {
                Log.Info("Could not get user info. {0}", ex);
            }

            return new UserAccountInfo();
        }
    }
}
