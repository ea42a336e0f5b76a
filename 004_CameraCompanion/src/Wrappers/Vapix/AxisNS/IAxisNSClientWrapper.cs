using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.AxisNS
{
    /// <summary>
    /// Axis Nameserver registration client wrapper.
    /// </summary>
    public interface IAxisNSClientWrapper
    {
        /// <summary>
        /// Unregisters device from the Axis Nameserver.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task UnregisterAsync(Device device, CancellationToken ct);
    }
}
