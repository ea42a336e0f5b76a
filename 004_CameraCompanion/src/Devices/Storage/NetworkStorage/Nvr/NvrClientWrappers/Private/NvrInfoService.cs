/*
 * Answers NVR information requests (capabilities, hardware id, firmware version, serial) by
 * turning the caller's input into a VAPIX device and sending it through the info client. A Device
 * goes through the injected converter asynchronously, while a ConnectionInfo and credentials pair
 * is turned into a VAPIX device locally. Every client call is awaited through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync. Raw results are then mapped into this program's own
 * types.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;
	using Axis.Core.Contracts;
	using Axis.Vapix.Nvr.Info;
	using Axis.Web.Firmware;
	using CameraCompanion.Cameras;
	using CameraCompanion.Devices.DeviceConnection;
	using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
	using CompanionVapixDevice = Axis.Vapix.VapixDevice;

	/// <summary>
	/// Will provide various <see cref="IInfoClient"/> requests.
	/// </summary>
	internal class NvrInfoService : INvrInfoService
	{
		/// <summary>
		/// Sends the actual info requests; its tasks are always handed to NvrClientCallsWrapper
		/// rather than awaited directly.
		/// </summary>
		private readonly IInfoClient infoClient;
		/// <summary>
		/// Used only by the Device overloads; the ConnectionInfo overloads build their VAPIX device
		/// without it.
		/// </summary>
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		/// <summary>
		/// Initializes a new instance of the <see cref="NvrInfoService"/> class.
		/// </summary>
		/// <param name="infoClient">An <see cref="IInfoClient"/>.</param>
		/// <param name="toVapixDeviceConverter">An <see cref="IToVapixDeviceConverter"/>.</param>
		public NvrInfoService(IInfoClient infoClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.infoClient = infoClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		/// <inheritdoc/>
		public async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct)
		{
			device.RequiresNotNull();
			// The conversion runs after the null check and before any request, so a failed
			// conversion means no request is sent.
			Axis.Vapix.VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return ToNvrCapabilitiesInfo(await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.infoClient.GetCapabilitiesAsync(vapixDevice, ct)));
		}

		/// <inheritdoc/>
		public async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(
			ConnectionInfo connectionInfo,
			NetworkCredential credentials,
			CancellationToken ct)
		{
			connectionInfo.RequiresNotNull();
			credentials.RequiresNotNull();
			CompanionVapixDevice vapixDevice = ToVapixDevice(connectionInfo, credentials);
			return ToNvrCapabilitiesInfo(
				await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.infoClient.GetCapabilitiesAsync(vapixDevice, ct)));
		}

		/// <inheritdoc/>
		public async Task<string> GetHardwareIdAsync(Device device, CancellationToken ct)
		{
			device.RequiresNotNull();
			Axis.Vapix.VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.infoClient.GetHardwareIdAsync(vapixDevice, ct));
		}

		/// <inheritdoc/>
		public async Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct)
		{
			device.RequiresNotNull();
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// The client returns a firmware string, which is wrapped in a FirmwareVersion after
			// the wrapper completes.
			return new FirmwareVersion(await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.infoClient.GetFirmwareVersionAsync(vapixDevice, ct)));
		}

		/// <inheritdoc/>
		public async Task<FirmwareVersion> GetFirmwareVersionAsync(
			ConnectionInfo connectionInfo,
			NetworkCredential credentials,
			CancellationToken ct)
		{
			connectionInfo.RequiresNotNull();
			credentials.RequiresNotNull();
			CompanionVapixDevice vapixDevice = ToVapixDevice(connectionInfo, credentials);
			return new FirmwareVersion(await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.infoClient.GetFirmwareVersionAsync(vapixDevice, ct)));
		}

		/// <inheritdoc/>
		public Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
		{
			connectionInfo.RequiresNotNull();
			credentials.RequiresNotNull();
			CompanionVapixDevice vapixDevice = ToVapixDevice(connectionInfo, credentials);
			// This method is not async and returns the wrapper's task directly, so a failing
			// contract check throws at call time rather than through the returned task.
			return NvrClientCallsWrapper.AwaitNvrRequestAsync(this.infoClient.GetSerialAsync(vapixDevice, ct));
		}

		/// <summary>
		/// Copies address and port unchanged from the connection info, attaches the given
		/// credentials and always uses VapixSecurityMode.None.
		/// </summary>
		private static CompanionVapixDevice ToVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials)
		{
			return new CompanionVapixDevice(
				connectionInfo.Address,
				connectionInfo.Port,
				credentials,
				Axis.Vapix.VapixSecurityMode.None);
		}

		/// <summary>
		/// Keeps only the maximum device count and the storage capacity in MB from the client's
		/// capabilities.
		/// </summary>
		private static NvrCapabilitiesInfo ToNvrCapabilitiesInfo(NvrCapabilities capabilities)
		{
			return new NvrCapabilitiesInfo(capabilities.MaxDevices, capabilities.StorageCapacityInMB);
		}
	}
}
