// Stand-in for the maker's Axis.Web library: signs a device's cloud user in.
namespace Axis.Web
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public interface IDeviceSignInService
    {
        Task<OAuthCredentials> SignInDeviceAsync(string userName, string password, CancellationToken ct);
    }
}
