/*
 * Turns a Device into its VAPIX form with the converter and hands it to IVmd4Client to read or
 * write the motion detection configuration, either as a typed Vmd4Configuration or as a plain
 * string. Every method awaits the conversion before calling the client. The cancellation token
 * reaches only the client call, so it cannot stop the conversion.
 */
using Axis.Vapix.Vmd;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Vmd.Private
{
    internal class Vmd4ClientWrapper : IVmd4ClientWrapper
    {
        private readonly IVmd4Client vmd4Client;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public Vmd4ClientWrapper(IVmd4Client vmd4Client, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.vmd4Client = vmd4Client;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<Vmd4Configuration> GetConfigurationAsync(Device device, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await vmd4Client.GetConfigurationAsync(vapixDevice, ct);
        }

        public async Task<string> GetPlainConfigurationAsync(Device device, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await vmd4Client.GetPlainConfigurationAsync(vapixDevice, ct);
        }

        public async Task SetConfigurationAsync(Device device, Vmd4Configuration configuration, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await vmd4Client.SetConfigurationAsync(vapixDevice, configuration, ct);
        }

        public async Task SetPlainConfigurationAsync(Device device, string configuration, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await vmd4Client.SetPlainConfigurationAsync(vapixDevice, configuration, ct);
        }
    }
}
