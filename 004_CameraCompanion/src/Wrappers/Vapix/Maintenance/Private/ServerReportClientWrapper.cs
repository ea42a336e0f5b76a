/*
 * Generates a server report on a Device by converting it to a VapixDevice and returning the string
 * the report client produces.
 */
using Axis.Vapix.Maintenance;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Wrappers.Vapix.Maintenance.Private
{
	internal class ServerReportClientWrapper : IServerReportClientWrapper
	{
		private readonly IServerReportClient serverReportClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public ServerReportClientWrapper(IServerReportClient serverReportClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.serverReportClient = serverReportClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		/// <summary>
		/// Generate a ServerReport on the Device.
		/// </summary>
		public async Task<string> GenerateServerReportAsync(Device device, CancellationToken ct)
		{
			// A null device fails here, before the converter is called or any request is made.
			RequiresNotNull(device);
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// The report text is returned as received, with no parsing or trimming here.
			return await this.serverReportClient.GenerateServerReportAsync(vapixDevice, ct);
		}
	}
}
