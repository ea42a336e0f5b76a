using System.Threading.Tasks;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class ConnectionInfoProvider : IConnectionInfoProvider
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IInternalConnectionInfoConverter connectionInfoConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionInfoProvider"/> class.
        /// </summary>
        /// <param name="deviceConnectionInfoCache">The device connection information cache.</param>
        /// <param name="connectionInfoConverter">The connection information converter.</param>
        public ConnectionInfoProvider(IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IInternalConnectionInfoConverter connectionInfoConverter)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.connectionInfoConverter = connectionInfoConverter;
        }

        /// <summary>
        /// Creates <see cref="ConnectionInfo" /> for the given device from its cached device connection information
        /// and, if the device is tunneled, the cached connection information of the tunnel.
        /// </summary>
        /// <param name="serialNumber">The serial number of the device</param>
        /// <returns>The connection info of a device</returns>
        public async Task<ConnectionInfo> CreateAsync(string serialNumber)
        {
            // Only null is rejected; a blank serial number is passed on to the cache.
            Parameter.RequiresNotNull(serialNumber);
                var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(serialNumber);
                // The cache is queried a second time only when the device has a tunnel with a
                // serial number; otherwise the converter gets a null tunnel.
                var tunnelConnectionInfo = deviceConnectionInfo.Tunnel?.SerialNumber == null
                    ? null
                    : await deviceConnectionInfoCache.GetAsync(deviceConnectionInfo.Tunnel.SerialNumber);

                return connectionInfoConverter.ToConnectionInfo(deviceConnectionInfo, tunnelConnectionInfo);
        }

        /// <summary>
        /// Creates <see cref="ConnectionInfo" /> for the given device from its cached device connection information
        /// and, if the device is tunneled, the cached connection information of the tunnel.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>The connection info of a device.</returns>
        public Task<ConnectionInfo> CreateAsync(CameraCompanion.Devices.Device device)
        {
            // The device must not be null, since its serial number is read directly.
            return this.CreateAsync(device.SerialNumber);
        }
    }
}
