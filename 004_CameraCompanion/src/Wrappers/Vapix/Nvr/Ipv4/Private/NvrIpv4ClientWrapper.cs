/*
 * Reads an NVR's IPv4 configuration by converting the application's Device into a VapixDevice. It
 * then forwards the request, with the optional timeout, to the IPv4 client through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ipv4;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Ipv4.Private
{
    class NvrIpv4ClientWrapper : INvrIpv4ClientWrapper
    {
        private readonly IIpv4Client ipv4Client;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        public NvrIpv4ClientWrapper(IIpv4Client ipv4Client, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ipv4Client = ipv4Client;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// The timeout defaults to null and is handed to the client unchanged; no argument check
        /// runs before the conversion here.
        /// </summary>
        public async Task<Ipv4Configuration> GetIpv4ConfigurationAsync(CameraCompanion.Devices.Device device, CancellationToken ct, 
                    System.TimeSpan? timeout = null)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv4Client.GetIpv4ConfigurationAsync(vapixDevice, ct, timeout));
        }
    }
}
