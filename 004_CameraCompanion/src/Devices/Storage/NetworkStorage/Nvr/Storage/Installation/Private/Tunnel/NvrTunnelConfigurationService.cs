/*
 * Registers cameras with an NVR's configuration gateway by sending them in a single JSON HTTP
 * POST. Each WizardCamera becomes an NvrTunnelConfigurationDevice entry in a list, which is
 * wrapped in NvrTunnelConfigurationDevices and serialized. The NVR's address comes from the
 * connection info cache. The gateway URI is built from that address, a fixed port and a fixed
 * path. HTTP and serialization failures are logged and reported as false instead of being thrown.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using Axis.Core.Contracts;
	using Axis.Core.Logging;
	using CameraCompanion.Devices.DeviceConnection;
	using CameraCompanion.SetupWizard;
	using global::Common.Net;
	using Newtonsoft.Json;

	/// <summary>
	/// Installs the cameras on a Sultan enabled NVR.
	/// </summary>
	internal class NvrTunnelConfigurationService : INvrTunnelConfigurationService
	{
		private const string HttpPrefix = "http://";
		private const string ConfigurationAddEndpoint = "/configuration/devices";
		/// <summary>
		/// The gateway port is fixed; the port in the NVR's connection info is not used for this
		/// request.
		/// </summary>
		private const int SultanGatewayWebPort = 8080;

		private readonly IHttpClientWrapper httpClientWrapper;
		private readonly IConnectionInfoCache connectionInfoCache;

		/// <summary>
		/// Initializes a new instance of the <see cref="NvrTunnelConfigurationService"/> class.
		/// </summary>
		/// <param name="httpClientWrapper">Performs the actual HTTP calls in testable way.</param>
		/// <param name="connectionInfoCache">An <see cref="IConnectionInfoCache"/>.</param>
		public NvrTunnelConfigurationService(IHttpClientWrapper httpClientWrapper, IConnectionInfoCache connectionInfoCache)
		{
			this.httpClientWrapper = httpClientWrapper;
			this.connectionInfoCache = connectionInfoCache;
		}

		/// <summary>
		/// Configures the cameras on the NVR through the Sultan REST API.
		/// </summary>
		/// <param name="nvrDevice">The NVR device.</param>
		/// <param name="devicesToBeInstalledOnThisNvr">A list of devices to configure.</param>
		/// <param name="ct">A <see cref="CancellationToken"/>.</param>
		/// <returns>true if no error occurred, otherwise; false.</returns>
		public async Task<bool> AddDevicesAsync(
			Device nvrDevice,
			IEnumerable<WizardCamera> devicesToBeInstalledOnThisNvr,
			CancellationToken ct)
		{
			nvrDevice.RequiresNotNull();
			devicesToBeInstalledOnThisNvr.RequiresNotNull();

			// Built before the try block, so exceptions from the entry constructors' contract
			// checks (blank serial or address) propagate instead of returning false.
			NvrTunnelConfigurationDevices tunneledDeviceConfigurations = GetTunneledDevicesConfigurations(
				devicesToBeInstalledOnThisNvr,
				nvrDevice);

			var nvrConnectionInfo = await this.connectionInfoCache.GetConnectionInfoAsync(nvrDevice);
			Uri gatewayEndpoint = BuildUri(nvrConnectionInfo);
			try
			{
				// Produces an object with a "Devices" array whose items have Serial, Address,
				// HttpPort and HttpsPort properties.
				string jsonContent = JsonConvert.SerializeObject(tunneledDeviceConfigurations);
				await this.httpClientWrapper.PostStringAsync(gatewayEndpoint, jsonContent, ct);
				return true;
			}
			catch (HttpRequestException exception)
			{
				// Only these two exception types are turned into false; any other exception thrown
				// by the post propagates to the caller.
				Log.Warn($"Failed to communicate with the NVR configuration gateway: {nvrConnectionInfo}. {exception}");
				return false;
			}
			catch (JsonSerializationException exception)
			{
				Log.Warn($"Failed to serialize the configuration data: {exception}");
				return false;
			}
		}

		private static NvrTunnelConfigurationDevices GetTunneledDevicesConfigurations(
			IEnumerable<WizardCamera> devicesToBeInstalledOnThisNvr,
			Device nvrDevice)
		{
			var tunnelConfigurationDevices = new List<NvrTunnelConfigurationDevice>();
			foreach (WizardCamera tunneledCamera in devicesToBeInstalledOnThisNvr)
			{
				Log.Info($"Adding device: {tunneledCamera} to NVR configuration: {nvrDevice}");
				string cameraSerialNumber = tunneledCamera.SerialNumber;
				string cameraAddress = tunneledCamera.ConnectionInfo.Address;
				// The camera's int port is cast to uint and becomes HttpPort; HttpsPort is left at
				// the constructor default of 443.
				var cameraPort = (uint)tunneledCamera.ConnectionInfo.Port;
				tunnelConfigurationDevices.Add(new NvrTunnelConfigurationDevice(cameraSerialNumber, cameraAddress, cameraPort));
			}

			// An empty camera sequence still yields an object with an empty Devices array, which
			// is posted and returns true.
			var tunnelConfigurationData = new NvrTunnelConfigurationDevices(tunnelConfigurationDevices);
			return tunnelConfigurationData;
		}

		private static Uri BuildUri(ConnectionInfo nvrConnectionInfo)
		{
			// For an NVR address "nvr1" the format yields the HTTP prefix, then "nvr1:8080", then
			// the configuration devices path.
			var gatewayLocation = new Uri(
				string.Format(
					CultureInfo.InvariantCulture,
					"{0}{1}:{2}{3}",
					HttpPrefix,
					nvrConnectionInfo.Address,
					SultanGatewayWebPort,
					ConfigurationAddEndpoint));
			return gatewayLocation;
		}
	}
}
