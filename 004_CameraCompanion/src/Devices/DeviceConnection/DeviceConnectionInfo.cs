using System;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Contains conenction information for a device including its serial number.
    /// </summary>
    /// <seealso cref="CameraCompanion.Devices.DeviceConnection.ConnectionInfo" />
    /// <seealso cref="System.IEquatable{CameraCompanion.Devices.DeviceConnection.DeviceConnectionInfo}" />
    public class DeviceConnectionInfo : ConnectionInfo, System.IEquatable<DeviceConnectionInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnectionInfo" /> class.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="address">The ip address.</param>
        /// <param name="securityModeInfo">The security mode information.</param>
        /// <param name="ipv6Address">The IPv6 address.</param>
        /// <param name="externalDeviceInfo">The tunnel info.</param>
        public DeviceConnectionInfo(string serialNumber, string address, SecurityModeInfo securityModeInfo, string ipv6Address = null, IExternalDeviceInfo externalDeviceInfo = null)
            : this (serialNumber, new ConnectionInfo(address, securityModeInfo, ipv6Address), externalDeviceInfo)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnectionInfo" /> class.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="connectionInfo">The connection information.</param>
        /// <param name="externalDeviceInfo">The tunnel info.</param>
        public DeviceConnectionInfo(string serialNumber, ConnectionInfo connectionInfo, IExternalDeviceInfo externalDeviceInfo = null)
            :base(connectionInfo.Address, connectionInfo.SecurityModeInfo, connectionInfo.Ipv6Address)
        {
            // The base constructor reads connectionInfo first, so a null connectionInfo fails with
            // a null reference there before this check runs.
            Parameter.RequiresNotNull(serialNumber);
            Parameter.RequiresNotNull(connectionInfo);
            SerialNumber = serialNumber;
            // External device information is optional; a tunnel is present only when it is a
            // TunnelInfo.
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
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">The object to compare with this object.</param>
        /// <returns>
        ///   <see langword="true" /> if the current object is equal to the <paramref name="other" /> parameter; otherwise, <see langword="false" />.
        /// </returns>
        public bool Equals(DeviceConnectionInfo other)
        {
            if (other == null)
                return false;

            // Equality adds the serial number to address and port; security mode, IPv6 address and
            // tunnel are ignored.
            return 
                SerialNumber == other.SerialNumber &&
                Address == other.Address && 
                Port == other.Port;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Consistent with Equals, which uses the same three fields. XOR lets equal serial
            // number and address hashes cancel each other out.
            return this.SerialNumber.GetHashCode() ^ this.Address.GetHashCode() ^ this.Port.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "{0}, {1} {2}:{3}.{4}".FormatInvariant(
                this.SerialNumber,
                this.SecurityModeInfo.Policies,
                this.Address,
                this.Port,
                this.TunnelStringDescription());
        }

        /// <summary>
        /// Creates a new deviceConnectionInfo with some of the values changed.
        /// </summary>
        /// <param name="ipv4Address">The ip address.</param>
        /// <param name="securityModeInfo">The security mode information.</param>
        /// <param name="ipv6Address">The IPv6 address.</param>
        /// <param name="externalDeviceInfo">The external device information.</param>
        /// <returns>A new deviceConnectionInfo</returns>
        public DeviceConnectionInfo With(With<string> ipv4Address = default, With<SecurityModeInfo> securityModeInfo = default, With<string> ipv6Address = default, With<IExternalDeviceInfo> externalDeviceInfo = default)
        {
            // The serial number is always kept; each omitted argument keeps the current value, and
            // the tunnel can be changed or removed.
            return new DeviceConnectionInfo(SerialNumber, ipv4Address.Or(this.Address), securityModeInfo.Or(this.SecurityModeInfo), ipv6Address.Or(this.Ipv6Address), externalDeviceInfo.Or(this.ExternalDeviceInfo));
        }

        /// <summary>
        /// Describes the tunnel, or returns an empty string if the device is not tunneled.
        /// </summary>
        private string TunnelStringDescription()
        {
            // A leading space separates the tunnel text from the address in ToString.
            return this.Tunnel != null
                ? " " + this.Tunnel?.ToString()
                : string.Empty;
        }
    }
}
