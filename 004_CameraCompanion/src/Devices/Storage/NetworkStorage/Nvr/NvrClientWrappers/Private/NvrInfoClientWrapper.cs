/*
 * Queries an NVR's capabilities, hardware id, firmware version and serial through an info client.
 * Device-based overloads convert the Device asynchronously, while connection-based overloads build
 * the VAPIX device synchronously from ConnectionInfo and credentials. Every client task passes
 * through NvrClientCallsWrapper, so VAPIX failures surface as NVR exceptions. Raw results are then
 * mapped into this program's types: capabilities into NvrCapabilitiesInfo and firmware responses
 * into FirmwareVersion.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Info;
using Axis.Web.Firmware;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
	internal class NvrInfoClientWrapper : INvrInfoClientWrapper
	{
		private readonly IInfoClient infoClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public NvrInfoClientWrapper(IInfoClient infoClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.infoClient = infoClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			// The raw NvrCapabilities is mapped only after the request succeeds; a translated
			// exception skips the mapping entirely.
			var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetCapabilitiesAsync(vapixDevice, ct));
			return ToNvrCapabilitiesInfo(response);
		}

		public async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(ConnectionInfo connectionInfo,
			NetworkCredential credentials, CancellationToken ct)
		{
			Parameter.RequiresNotNull(connectionInfo);
			Parameter.RequiresNotNull(credentials);

			// No await here: the converter builds the VAPIX device directly from the given
			// connection data and credentials, without going through a Device.
			var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

			var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetCapabilitiesAsync(vapixDevice, ct));
			return ToNvrCapabilitiesInfo(response);
		}

		public async Task<string> GetHardwareIdAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			return await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetHardwareIdAsync(vapixDevice, ct));
		}

		public async Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetFirmwareVersionAsync(vapixDevice, ct));
			// The raw firmware response is handed to the FirmwareVersion constructor, so how it is
			// interpreted is decided there.
			return new FirmwareVersion(response);
		}

		public async Task<FirmwareVersion> GetFirmwareVersionAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
			CancellationToken ct)
		{
			Parameter.RequiresNotNull(connectionInfo);
			Parameter.RequiresNotNull(credentials);

			var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

			var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetFirmwareVersionAsync(vapixDevice, ct));
			return new FirmwareVersion(response);
		}
		
		/// <summary>
		/// This method is not marked async and hands back the wrapper's task directly. Anything
		/// thrown by the parameter checks or the conversion therefore reaches the caller at call
		/// time, not through the returned task.
		/// </summary>
		public Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
			CancellationToken ct)
		{
			Parameter.RequiresNotNull(connectionInfo);
			Parameter.RequiresNotNull(credentials);

			var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

			return NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetSerialAsync(vapixDevice, ct));
		}

		/// <summary>
		/// Only MaxDevices and StorageCapacityInMB are carried over into NvrCapabilitiesInfo.
		/// </summary>
		private static NvrCapabilitiesInfo ToNvrCapabilitiesInfo(NvrCapabilities capabilities)
		{
			return new NvrCapabilitiesInfo(capabilities.MaxDevices, capabilities.StorageCapacityInMB);
		}
		
	}
}
