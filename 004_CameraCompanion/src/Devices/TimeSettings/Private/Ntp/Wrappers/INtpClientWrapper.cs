using Axis.Core.Contracts;
using Axis.Vapix.Ntp;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp.Wrappers
{
    /// <summary>
    /// The members of <see cref="NtpClientWrapper"/> that its callers use.
    /// </summary>
    public interface INtpClientWrapper
    {
        Task<NtpClientInfo> GetNtpInfoAsync(Device device, CancellationToken ct);

        Task SetNtpClientConfigurationAsync(Device device, bool enabled, NtpServersSource serversSource, IReadOnlyList<string> staticServers, CancellationToken ct);
    }
}
