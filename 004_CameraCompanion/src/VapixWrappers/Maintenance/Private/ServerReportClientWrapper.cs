/*
 * Produces a device's server report as a string by null-checking the Device, converting it to a
 * VapixDevice and forwarding it to the VAPIX server report client.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Maintenance;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.VapixWrappers.Maintenance.Private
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

        public async Task<string> GenerateServerReportAsync(Device device, CancellationToken ct)
        {
            // Rejects a null device before the converter is called, so no request is attempted.
            device.RequiresNotNull(nameof(device));
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await serverReportClient.GenerateServerReportAsync(vapixDevice, ct);
        }
    }
}
