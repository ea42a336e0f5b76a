/*
 * Converts a Device through the converter and passes it to IVmdLiteClient to read or write a
 * VmdLiteConfiguration. The conversion always finishes before the client call, and only the client
 * call receives the cancellation token.
 */
using Axis.Vapix.Vmd;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Vmd.Private
{
    internal class VmdLiteClientWrapper : IVmdLiteClientWrapper
    {
        private readonly IVmdLiteClient vmdLiteClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public VmdLiteClientWrapper(IVmdLiteClient vmdLiteClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.vmdLiteClient = vmdLiteClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<VmdLiteConfiguration> GetConfigurationAsync(Device device, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await vmdLiteClient.GetConfigurationAsync(vapixDevice, ct);
        }

        public async Task SetConfigurationAsync(Device device, VmdLiteConfiguration configuration, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await vmdLiteClient.SetConfigurationAsync(vapixDevice, configuration, ct);
        }
    }
}
