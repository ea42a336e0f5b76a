using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.BasicDeviceInformation
{
    /// <summary>
    /// Basic device information HTTP client wrapper.
    /// </summary>
    public interface IBasicDeviceInformationClientWrapper
    {
        /// <summary>
        /// Gets all properties from BasicDeviceInfo and returns an instance of <see cref="IBasicDeviceInformation"/> 
        /// containing these properties.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Device's basic information.</returns>
        Task<IBasicDeviceInformation> GetAllPropertiesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Gets all properties from BasicDeviceInfo and returns an instance of <see cref="IBasicDeviceInformation"/> 
        /// containing these properties. Use when <see cref="Device"/> is not available.
        /// </summary>
        /// <param name="vapixDevice">Target device Vapix information.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param> 
        /// <returns>Device's basic information.</returns>
        Task<IBasicDeviceInformation> GetAllPropertiesAsync(VapixDevice vapixDevice, CancellationToken ct);
    }
}
