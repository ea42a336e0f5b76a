/*
 * Adapts INtpClient to the app's Device type. Each call checks its arguments, converts the Device
 * to a VAPIX device through IToVapixDeviceConverter, then forwards to the client with the same
 * token. The conversion runs on every call and nothing is cached here. The converter is called
 * without the cancellation token, so only the client call can be cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Ntp;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp.Wrappers
{
    internal class NtpClientWrapper : INtpClientWrapper
    {
        private readonly INtpClient ntpClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NtpClientWrapper(
            INtpClient ntpClient,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ntpClient = ntpClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<NtpClientInfo> GetNtpInfoAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await ntpClient.GetNtpInfoAsync(vapixDevice, ct);
        }

        public async Task SetNtpClientConfigurationAsync(Device device, bool enabled, NtpServersSource serversSource,
            IReadOnlyList<string> staticServers, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // staticServers is checked even when serversSource is not Static, so callers must pass
            // an empty list rather than null.
            Parameter.RequiresNotNull(staticServers, nameof(staticServers));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await ntpClient.SetNtpClientConfigurationAsync(vapixDevice, enabled, serversSource, staticServers, ct);
        }
    }
}
