using Axis.Core.Contracts;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// This class contains parameters necessary to create login user against any known device.
    /// </summary>
    public class LogInConnectionInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogInConnectionInfo"/> class.
        /// </summary>
        /// <param name="deviceConnectionInfo">The device connection.</param>
        /// <param name="logInApi">The log in API used to log in an user.</param>
        /// <param name="tunnelConnectionInfo">The tunnel info for camera that uses tunneling.</param>
        public LogInConnectionInfo(
            DeviceConnectionInfo deviceConnectionInfo,
            LogInApi logInApi,
            DeviceConnectionInfo tunnelConnectionInfo = null)
        {
            Parameter.RequiresNotNull(deviceConnectionInfo);

            // A tunnel connection is required exactly when the device has a tunnel and forbidden
            // otherwise, so TunnelConnectionInfo is null precisely for untunneled devices.
            if (deviceConnectionInfo.Tunnel != null)
            {
                // Throws when the device is tunneled but no tunnel connection was passed.
                Parameter.RequiresNotNull(tunnelConnectionInfo);
            }
            else
            {
                // Throws when a tunnel connection is passed for an untunneled device.
                Parameter.Requires(tunnelConnectionInfo == null);
            }

            this.TunnelConnectionInfo = tunnelConnectionInfo;
            // LogInApi is not validated and may be stored as given.
            this.LogInApi = logInApi;
            this.DeviceConnectionInfo = deviceConnectionInfo;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber => this.DeviceConnectionInfo.SerialNumber;

        /// <summary>
        /// Gets the device connection information.
        /// </summary>
        /// <value>
        /// The device connection information.
        /// </value>
        public DeviceConnectionInfo DeviceConnectionInfo { get; }

        /// <summary>
        /// Gets the tunnel connection information, if camera is tunneled. If camera is not tunnelled this value is null.
        /// </summary>
        /// <value>
        /// The tunnel.
        /// </value>
        public DeviceConnectionInfo TunnelConnectionInfo { get; }

        /// <summary>
        /// Gets the log in API used to log in an user.
        /// </summary>
        /// <value>
        /// The log in API.
        /// </value>
        public LogInApi LogInApi { get; }

        /// <summary>
        /// Returns a string that represents this DeviceConnection.
        /// </summary>
        /// <returns>
        /// A string that represents this DeviceConnection.
        /// </returns>
        public override string ToString()
        {
            // Only the device connection is described; the tunnel connection is left out of the
            // text.
            return this.DeviceConnectionInfo.ToString();
        }
    }
}
