// Stand-in for the maker's Axis.Vapix device API: the server report client (the device writes a
// plain-text report of itself).
namespace Axis.Vapix.Maintenance
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IServerReportClient
    {
        Task<string> GenerateServerReportAsync(VapixDevice device, CancellationToken ct);
    }
}
