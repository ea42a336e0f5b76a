/*
 * Unregisters a Device by converting it to a VapixDevice through the converter and passing it,
 * with the cancellation token, to the AxisNS client. The conversion must finish before the
 * unregister call starts.
 */
using Axis.Vapix.AxisNS;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.AxisNS
{
	internal class AxisNSClientWrapper : IAxisNSClientWrapper
	{
		private readonly IAxisNSClient axisNSClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public AxisNSClientWrapper(IAxisNSClient axisNsClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.axisNSClient = axisNsClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task UnregisterAsync(Device device, CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await this.axisNSClient.UnregisterAsync(vapixDevice, ct);
		}
	}
}
