using System.Globalization;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Represents a tunnel device.
    /// </summary>
    public class TunnelInfo : IExternalDeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TunnelInfo"/> class.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="httpPort">The HTTP port.</param>
        /// <param name="httpsPort">The HTTPS port.</param>
        /// <param name="certificateThumbprint">The certificate thumbprint.</param>
        public TunnelInfo(string serialNumber, uint httpPort, uint httpsPort, string certificateThumbprint)
        {
            // The serial number must be non-blank, but the ports are not range checked and may be
            // zero.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            SerialNumber = serialNumber;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            // A null thumbprint is stored as an empty string, so callers never see null here.
            CertificateThumbprint = certificateThumbprint ?? "";
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the HTTP port.
        /// </summary>
        /// <value>
        /// The HTTP port.
        /// </value>
        public uint HttpPort { get; }

        /// <summary>
        /// Gets the HTTPS port.
        /// </summary>
        /// <value>
        /// The HTTPS port.
        /// </value>
        public uint HttpsPort { get; }

        /// <summary>
        /// Gets the certificate thumbprint.
        /// </summary>
        /// <value>
        /// The certificate thumbprint.
        /// </value>
        public string CertificateThumbprint { get; }

        /// <summary>
        /// Returns a string that represents this DeviceConnection.
        /// </summary>
        /// <returns>
        /// A string that represents this DeviceConnection.
        /// </returns>
        public override string ToString()
        {
            // The invariant culture keeps port numbers free of group separators, for example
            // "HttpPort: 8080" rather than a localized form.
            return string.Format(CultureInfo.InvariantCulture, "Tunnel: {0} HttpPort: {1} HttpsPort: {2} CertificateThumbprint: {3}", SerialNumber, HttpPort, HttpsPort, CertificateThumbprint);
        }
    }
}
