// Stand-in for the maker's Axis.Web cryptography library: fetches a salt from the maker's web
// services.
namespace Axis.Web.Cryptography
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface ISaltService
    {
        Task<Salt> GetSaltAsync(CancellationToken ct);
    }
}
