using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Vmd;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.Vmd
{
    /// <summary>
    /// VMD4 HTTP client wrapper.
    /// </summary>
    public interface IVmd4ClientWrapper
    {
        /// <summary>
        /// Gets VMD4 configuration.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>A <see cref="Vmd4Configuration"/> containing all available VMDs.</returns>
        Task<Vmd4Configuration> GetConfigurationAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Get the plain text VMD 4 configuration. 
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <remarks>
        /// The null param is a pure workaround. VAPIX currently does not state
        /// that every supported camera must return a value. So when this API is called
        /// on cameras that do do not return a value we simply return null. This is the
        /// only known way to set the value to null. Any consumers that wish to use
        /// this API must check for a null return.
        /// </remarks>
        /// <returns>The plain text VMD4 configuration or null.</returns>
        Task<string> GetPlainConfigurationAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Sets VMD4 parameters.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="configuration">VMD4 parameters to set as <see cref="Vmd4Configuration"/>.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetConfigurationAsync(Device device, Vmd4Configuration configuration, CancellationToken ct);

        /// <summary>
        /// Sets a plain text VMD4 configuration.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="configuration">Plain text VMD4 configuration to set.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetPlainConfigurationAsync(Device device, string configuration, CancellationToken ct);
    }
}
