// Stand-in for the maker's Axis.Vapix recorder API: the recorder's time server address.
namespace Axis.Vapix.Nvr.Ntp
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface INtpClient
    {
        Task SetNtpServerAsync(VapixDevice device, string ntpAddress, CancellationToken ct);

        Task<string> GetNtpServerAsync(VapixDevice device, CancellationToken ct);
    }
}
