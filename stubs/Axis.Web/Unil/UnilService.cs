// Stand-in for the maker's Axis.Web cloud-user library: a plain in-process registry of device
// users. A user is made only for a signed-in account (an access token the OAuth stand-in issued)
// and a signed password; the device then signs in with that password (DeviceSignInService).
namespace Axis.Web.Unil
{
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public class UnilService : IUnilService
    {
        internal static readonly ConcurrentDictionary<string, string> Users = new ConcurrentDictionary<string, string>();

        public Task<UnilUser> CreateUnilUserAsync(CreateUserParameters parameters, X509Certificate2 clientCertificate, TokenCredentials credentials, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            if (credentials == null || !OAuthService.IsIssued(credentials.Token))
            {
                throw new AxisWebException("The account token is not valid.");
            }

            if (clientCertificate == null || parameters?.Signature == null || !parameters.Signature.Any() || string.IsNullOrEmpty(parameters.Password))
            {
                throw new AxisWebException("The device user request is not signed.");
            }

            var userName = "device-" + parameters.SerialNumber.SerialNumber.ToLowerInvariant();
            Users[userName] = parameters.Password;
            return Task.FromResult(new UnilUser(userName));
        }
    }
}
