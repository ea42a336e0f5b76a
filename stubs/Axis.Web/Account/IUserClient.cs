// Stand-in for the maker's Axis.Web account library: reads the signed-in user's account.
namespace Axis.Web.Account
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public interface IUserClient
    {
        Task<UserInfo> GetUserInfoAsync(TokenCredentials tokenCredentials, CancellationToken ct);
    }
}
