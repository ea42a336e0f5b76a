using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Represents a device to log in, following the following the hierarchy of ConnectionInfo > DeviceConnectionInfo > LogInDevice
    /// </summary>
    public class LogInDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogInDevice"/> class.
        /// </summary>
        /// <param name="serialNumber">The device serial number.</param>
        /// <param name="logInApi">The log in API.</param>
        /// <param name="externalDeviceInfo">The external device information.</param>
        public LogInDevice(string serialNumber, LogInApi logInApi, IExternalDeviceInfo externalDeviceInfo = null)
        {
            // Only the serial number is validated; the login API and external device information
            // may be null.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            SerialNumber = serialNumber;
            this.LogInApi = logInApi;
            ExternalDeviceInfo = externalDeviceInfo;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the external device information.
        /// </summary>
        /// <value>
        /// The external device information.
        /// </value>
        public IExternalDeviceInfo ExternalDeviceInfo { get; }

        /// <summary>
        /// Gets the tunnel-portion of the device, or null if the device is not tunneled.
        /// </summary>
        /// <value>
        /// The tunnel.
        /// </value>
        public TunnelInfo Tunnel => ExternalDeviceInfo as TunnelInfo;

        /// <summary>
        /// Gets the log in API.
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
            // Untunneled devices print just the serial number; tunneled ones append the tunnel
            // text in braces, as "ABC123 tunneled through: {Tunnel: ...}".
            return $"{SerialNumber}{(Tunnel != null ? FormattableString.Invariant($" tunneled through: {{{Tunnel}}}") : string.Empty)}";
        }
    }
}
