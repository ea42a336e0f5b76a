/*
 * Fetches a crash dump from a camera as a stream. The device is checked for null, converted into a
 * VapixDevice by the injected converter, and passed with the caller's cancellation token to the
 * debug client. The client's stream is returned to the caller.
 */
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.CrashDebug;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.CrashDebug.Private
{
	internal class DebugClientWrapper : IDebugClientWrapper
	{
		private readonly IDebugClient debugClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public DebugClientWrapper(IDebugClient debugClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.debugClient = debugClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task<Stream> GetCrashDebugStreamAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.debugClient.GetCrashDumpAsync(vapixDevice, ct).ConfigureAwait(false);
		}
	}
}
