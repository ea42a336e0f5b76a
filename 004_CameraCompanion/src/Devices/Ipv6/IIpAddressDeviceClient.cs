using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Ipv6
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Ipv6.Private.IpAddressDeviceClient"/> that its callers use.
    /// </summary>
    public interface IIpAddressDeviceClient
    {
        Task<bool> IsIpv6StorageSupportedAsync(Device device, CancellationToken ct);

        Task<Ipv6Status> GetIpv6StatusAsync(Device device, CancellationToken ct);

        Task<bool> EnableIpv6StorageAsync(Device device, CancellationToken ct);

        Task DisableIpv6StorageAsync(Device device, CancellationToken ct);

        Task<string> GetSubnetMaskForIpAddressAsync(Device device, CancellationToken ct);

        Task<string> GetIpv6AddressAsync(Device device, CancellationToken ct);

        Task<string> GetIpv4LinkLocalAddressAsync(Device device, CancellationToken ct);
    }
}
