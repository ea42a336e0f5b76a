using CameraCompanion.Devices;
using CameraCompanion.Devices.Ipv6;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Ipv6
{
    /// <summary>
    /// NVR IPv6 client wrapper.
    /// </summary>
    public interface INvrIpv6ClientWrapper
    {
        /// <summary>
        /// Gets IPv6 info.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null);

        /// <summary>
        /// Enables IPv6.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<bool> EnableIpv6Async(Device device, CancellationToken ct);

        /// <summary>
        /// Disables IPv6.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<bool> DisableIpv6Async(Device device, CancellationToken ct);
    }
}
