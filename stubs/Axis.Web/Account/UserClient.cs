// Stand-in for the maker's Axis.Web account library: answers for access tokens the sign-in stand-in
// (OAuthService) issued, with the account each was issued for (the e-mail of the cloud stand-in's
// sign-in page); any other token is refused.
namespace Axis.Web.Account
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public class UserClient : IUserClient
    {
        public Task<UserInfo> GetUserInfoAsync(TokenCredentials tokenCredentials, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var email = OAuthService.AccountOf(tokenCredentials?.Token);
            if (email == null)
            {
                throw new UserAccountWebException("The access token is not valid.");
            }

            return Task.FromResult(new UserInfo(email, null, null));
        }
    }
}
