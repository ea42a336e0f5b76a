// Stand-in for the maker's Axis.RemoteAccess library: hands out the program's own client certificate
// that the remote access add-ons are set up to trust.
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Axis.RemoteAccess
{
    public interface IApplicationCertificateService
    {
        Task<X509Certificate2> GetApplicationCertificateAsync(CancellationToken ct);
    }
}
