using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Vmd;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.Vmd
{
    /// <summary>
    /// VMD Lite HTTP client wrapper.
    /// </summary>
    public interface IVmdLiteClientWrapper
    {
        /// <summary>
        /// Gets VMD Lite configuration.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>A <see cref="VmdLiteConfiguration"/> containing all available VMDLite.</returns>
        Task<VmdLiteConfiguration> GetConfigurationAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Sets VMD Lite configuration.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="configuration">VMD Lite to set as <see cref="VmdLiteConfiguration"/>.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetConfigurationAsync(Device device, VmdLiteConfiguration configuration, CancellationToken ct);
    }
}
