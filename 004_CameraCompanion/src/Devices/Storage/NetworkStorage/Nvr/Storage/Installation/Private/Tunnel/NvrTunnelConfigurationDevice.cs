namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
	using Axis.Core.Contracts;
	using Newtonsoft.Json;

	/// <summary>
	/// Represents a camera with tunnel information.
	/// </summary>
	internal class NvrTunnelConfigurationDevice
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NvrTunnelConfigurationDevice"/> class.
		/// </summary>
		/// <param name="serialNumber">The serial number.</param>
		/// <param name="address">The address (IPv6 address or alias).</param>
		/// <param name="httpPort">The HTTP port number.</param>
		/// <param name="httpsPort">The HTTPS port number.</param>
		public NvrTunnelConfigurationDevice(string serialNumber, string address, uint httpPort, uint httpsPort = 443)
		{
			// Serial and address must hold text, since the gateway identifies each camera by them;
			// ports are not checked.
			serialNumber.RequiresNotNullOrWhiteSpace();
			address.RequiresNotNullOrWhiteSpace();
			this.Serial = serialNumber;
			this.Address = address;
			this.HttpPort = httpPort;
			// HttpsPort defaults to 443 whenever the caller does not set it.
			this.HttpsPort = httpsPort;
		}

		/// <summary>
		/// Gets the serial number.
		/// </summary>
		[JsonProperty("Serial")]
		public string Serial { get; }

		/// <summary>
		/// Gets the address (IPv6 address or alias).
		/// </summary>
		[JsonProperty("Address")]
		public string Address { get; }

		/// <summary>
		/// Gets the HTTP port number.
		/// </summary>
		[JsonProperty("HttpPort")]
		public uint HttpPort { get; }

		/// <summary>
		/// Gets the HTTPS port number.
		/// </summary>
		[JsonProperty("HttpsPort")]
		public uint HttpsPort { get; }
	}
}
