using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.NetworkSettings.Parameters;
using Axis.Vapix.NetworkSettings.Responses;
using Axis.Vapix.NetworkSettings.Types;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress.Private;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress;
using CameraCompanion.Wrappers.Vapix.NetworkSettings;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv4;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.NetworkSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.NetworkSettings.Private.NvrNetworkSettingsService"/> that its callers use.
    /// </summary>
    public interface INvrNetworkSettingsService
    {
        Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct);

        Task<bool> EnableIpv6Async(Device device, CancellationToken ct);

        Task<Ipv4Info> GetIpv4InfoAsync(Device device, CancellationToken ct);
    }
}
