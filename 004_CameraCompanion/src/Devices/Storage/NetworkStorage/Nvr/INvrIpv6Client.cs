/*
 * Contract for a device's NVR IPv6 settings: reading the IPv6 address, enabling or disabling IPv6
 * with a bool result, and reading the Ipv6Status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    internal interface INvrIpv6Client
    {
        /// <summary>
        /// callTimeout defaults to null, so callers may omit it, and this is the only member here
        /// that accepts a per-call timeout.
        /// </summary>
        Task<NvrGetIpv6AddressResponse> TryGetIpv6AddressAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null);

        Task<bool> EnableIPv6AddressAsync(Device device, CancellationToken ct);

        Task<bool> DisableIPv6AddressAsync(Device device, CancellationToken ct);

        Task<Ipv6Status> GetIpv6StatusAsync(Device device, CancellationToken ct);
    }
}
