using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Builds connection info from a serial number or a Device.
    /// </summary>
    public interface IConnectionInfoProvider
    {
        /// <summary>
        /// Creates a <see cref="ConnectionInfo"/> object for a given serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number to create connection info for.</param>
        /// <returns>A <see cref="ConnectionInfo"/> object with connection info for a given serial number.</returns>
        Task<ConnectionInfo> CreateAsync(string serialNumber);

        Task<ConnectionInfo> CreateAsync(Device device);
    }
}
