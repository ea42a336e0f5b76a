// Stand-in for the maker's Axis.Web cloud-user library: makes a device's cloud user.
namespace Axis.Web.Unil
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public interface IUnilService
    {
        Task<UnilUser> CreateUnilUserAsync(CreateUserParameters parameters, X509Certificate2 clientCertificate, TokenCredentials credentials, CancellationToken ct);
    }
}
