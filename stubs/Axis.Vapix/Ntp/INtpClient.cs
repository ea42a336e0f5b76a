// Stand-in for the maker's Axis.Vapix device API: the NTP client API of a device.
namespace Axis.Vapix.Ntp
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface INtpClient
    {
        Task<NtpClientInfo> GetNtpInfoAsync(VapixDevice device, CancellationToken ct);

        Task SetNtpClientConfigurationAsync(VapixDevice device, bool enabled, NtpServersSource serversSource, IReadOnlyList<string> staticServers, CancellationToken ct);
    }
}
