namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
	using System.Collections.Generic;
	using Axis.Core.Contracts;
	using Newtonsoft.Json;

	/// <summary>
	/// Represents a collection of devices for tunnel configuration gateway.
	/// </summary>
	internal class NvrTunnelConfigurationDevices
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NvrTunnelConfigurationDevices"/> class.
		/// </summary>
		/// <param name="tunneledDevices">A collection of <see cref="NvrTunnelConfigurationDevice"/>.</param>
		public NvrTunnelConfigurationDevices(IReadOnlyList<NvrTunnelConfigurationDevice> tunneledDevices)
		{
			tunneledDevices.RequiresNotNull();
			// The list is stored by reference, and an empty list is allowed; it serializes under
			// the JSON key "Devices".
			this.TunneledDevices = tunneledDevices;
		}

		/// <summary>
		/// Gets a collection of <see cref="NvrTunnelConfigurationDevice"/>.
		/// </summary>
		[JsonProperty("Devices")]
		public IReadOnlyList<NvrTunnelConfigurationDevice> TunneledDevices { get; }
	}
}
