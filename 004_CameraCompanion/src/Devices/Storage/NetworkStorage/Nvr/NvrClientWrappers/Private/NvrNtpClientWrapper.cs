/*
 * Reads and sets the NTP server address on an NVR by converting the Device to a VAPIX device and
 * calling the NTP client, with VAPIX failures rethrown as NVR exceptions by NvrClientCallsWrapper.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ntp;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
	internal class NvrNtpClientWrapper : INvrNtpClientWrapper
	{
		private readonly INtpClient ntpClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public NvrNtpClientWrapper(INtpClient ntpClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.ntpClient = ntpClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);
			// The address is checked only with RequiresNotNull, unlike the time-zone setter, which
			// uses the not-null-or-whitespace check.
			Parameter.RequiresNotNull(ntpAddress);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await NvrClientCallsWrapper.AwaitNvrRequestAsync(ntpClient.SetNtpServerAsync(vapixDevice, ntpAddress, ct));
		}

		public async Task<string> GetNtpServerAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			// Returns the server string exactly as the client reports it.
			return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ntpClient.GetNtpServerAsync(vapixDevice, ct));
		}
	}
}
