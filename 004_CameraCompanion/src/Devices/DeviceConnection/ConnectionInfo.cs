using System;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.SecurityMode;
using Axis.Vapix;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Contains connection information for a device. The Address property is a string value for backward compatability.
    /// </summary>
    /// <seealso cref="System.IEquatable{CameraCompanion.Devices.DeviceConnection.ConnectionInfo}" />
    public class ConnectionInfo : IEquatable<ConnectionInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionInfo"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="securityModeInfo">The security mode information.</param>
        /// <param name="ipv6Address">The ipv6 address.</param>
        public ConnectionInfo(string address, SecurityModeInfo securityModeInfo, string ipv6Address = null)
        {
            // Address and security mode are mandatory, while the IPv6 address may be null.
            Parameter.RequiresNotNull(address);
            Parameter.RequiresNotNull(securityModeInfo);
            Address = address;
            SecurityModeInfo = securityModeInfo;
            Ipv6Address = ipv6Address;
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address { get; }

        /// <summary>
        /// Gets the IPv6 address.
        /// </summary>
        /// <value>
        /// The IPv6 address.
        /// </value>
        public string Ipv6Address { get; }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public int Port => (int)this.SecurityModeInfo.Port;

        /// <summary>
        /// Gets the security mode.
        /// </summary>
        /// <value>
        /// The security mode.
        /// </value>
        public VapixSecurityMode SecurityMode => this.SecurityModeInfo.SecurityMode;

        /// <summary>
        /// Gets the protocol ("http" or "https").
        /// </summary>
        /// <value>
        /// The protocol.
        /// </value>
        public string Protocol => this.SecurityMode.HasFlag(VapixSecurityMode.Secure) ? "https" : "http";

        /// <summary>
        /// Gets the additional security mode information.
        /// </summary>
        /// <value>
        /// The security mode information.
        /// </value>
        public SecurityModeInfo SecurityModeInfo { get; }

        /// <summary>
        /// Gets the security protocol text, either http or https.
        /// </summary>
        /// <value>
        /// The security protocol text.
        /// </value>
        private string SecurityProtocolText =>
            this.SecurityModeInfo.SecurityMode != VapixSecurityMode.Secure ? "http" : "https";

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">The object to compare with this object.</param>
        /// <returns>
        ///   <see langword="true" /> if the current object is equal to the <paramref name="other" /> parameter; otherwise, <see langword="false" />.
        /// </returns>
        public bool Equals(ConnectionInfo other)
        {
            // Only address and port are compared; security mode and IPv6 address are ignored. A
            // null other is unequal because the non-null address never equals null. GetHashCode is
            // not overridden here.
            return (other?.Address == this.Address) && (other?.Port == this.Port);
        }

        /// <summary>
        /// Returns a URI-like string built from the protocol, address and port.
        /// </summary>
        /// <returns>
        /// A string that represents this DeviceConnection.
        /// </returns>
        public override string ToString()
        {
            return
                FormattableString.Invariant(
                    $"{SecurityProtocolText}://{Address}:{Port}");
        }

        /// <summary>
        /// Creates a connection info with new values.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// The device connection.
        /// </returns>
        public ConnectionInfo With(With<string> address = default)
        {
            // Omitted arguments keep the current address; security mode and IPv6 address are
            // always carried over.
            return new ConnectionInfo(address.Or(Address), SecurityModeInfo, Ipv6Address);
        }
    }
}
