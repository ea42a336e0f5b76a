// Stand-in for the maker's Axis.Web account library: answers for access tokens the in-process
// sign-in stand-in (OAuthService) issued, with the one local account; any other token is refused.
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
            if (tokenCredentials == null || !OAuthService.IsIssued(tokenCredentials.Token))
            {
                throw new UserAccountWebException("The access token is not valid.");
            }

            return Task.FromResult(new UserInfo("owner@localhost", "Site", "Owner"));
        }
    }
}
