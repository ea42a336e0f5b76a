using System;
using Axis.Core.Contracts;
using Axis.Vapix.Common.Net;
using CameraCompanion.NorraRia.Private;
using CameraCompanion.Common.Net;

namespace CameraCompanion.NorraRia.Private
{
	/// <summary>
	/// Workaround for making our UriBuilder compatible with Connect. When using NorraRia, we can still send normal
	/// requests to devices but only through port 80, so the port can't be configured. 
	/// </summary>
	internal class CustomUriBuilderProvider : IUriBuilderProvider
	{
		private const int IgnorePort = -1;
		private readonly INorraRiaDeviceAddressService norraRiaDeviceAddressService;
		private readonly ITunnelAddressHandler tunnelAddressHandler;

		public CustomUriBuilderProvider(
			INorraRiaDeviceAddressService norraRiaDeviceAddressService,
			ITunnelAddressHandler tunnelAddressHandler)
		{
			this.norraRiaDeviceAddressService = norraRiaDeviceAddressService;
			this.tunnelAddressHandler = tunnelAddressHandler;
		}

		public UriBuilder GetUriBuilder(string protocol, string address, int port, string path)
		{
			protocol.RequiresNotNullOrWhiteSpace();
			address.RequiresNotNullOrWhiteSpace();
			// The port is required to be positive even when it ends up ignored.
			Parameter.Requires(port > 0);
			path.RequiresNotNullOrWhiteSpace();

			// Tunnel addresses are checked first and keep the given port, because the tunnel
			// forwards to it.
			if (tunnelAddressHandler.TryGetAddress(address, out var tunnelAddress))
			{
				return new UriBuilder(protocol, tunnelAddress, port, path);
			}

			if (!norraRiaDeviceAddressService.IsNorraRiaAddress(address))
			{
				return new UriBuilder(protocol, address, port, path);
			}

			//Ignore specified port if not a tunnel address since it will only work on port 80
			return new UriBuilder(protocol, address, IgnorePort, path);
		}
	}
}
