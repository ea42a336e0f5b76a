using Axis.Vapix.Nvr.Ipv4;
using CameraCompanion.Devices;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Ipv4
{
    /// <summary>
    /// NVR IPv4 client wrapper.
    /// </summary>
    public interface INvrIpv4ClientWrapper
    {
        /// <summary>
        /// Gets IPv4 configuration.
        /// </summary>
        /// <returns>A <see cref="Ipv4Configuration"/>.</returns>
        Task<Ipv4Configuration> GetIpv4ConfigurationAsync(Device device, CancellationToken ct, TimeSpan? timeout = null);
    }
}
