using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.AssignIpClient
{
    /// <summary>
    /// IP assignment HTTP client wrapper.
    /// </summary>
    internal interface IAssignIpClientWrapper
    {
        /// <summary>
        /// Enable DHCP.
        /// </summary>
        Task EnableDhcpAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Set a static IP.
        /// </summary>
        Task SetStaticIpAsync(Device device,
            string address, string subnetMask, string defaultRouter, CancellationToken ct);
    }
}
