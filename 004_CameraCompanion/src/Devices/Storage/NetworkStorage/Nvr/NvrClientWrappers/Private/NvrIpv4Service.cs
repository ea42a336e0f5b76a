/*
 * Converts an application Device into its VAPIX form, then fetches that device's IPv4
 * configuration through the IPv4 client, passing the call through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ipv4;
using CameraCompanion.Cameras;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    internal class NvrIpv4Service : INvrIpv4Service
    {
        private readonly IIpv4Client ipv4Client;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrIpv4Service(IIpv4Client ipv4Client, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ipv4Client = ipv4Client; 
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<Ipv4Configuration> GetIpv4ConfigurationAsync(Device device, CancellationToken ct, TimeSpan? timeout = null)
        {
            // The conversion is awaited first because the client call needs the converted device;
            // the optional timeout goes to the client unchanged.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv4Client.GetIpv4ConfigurationAsync(vapixDevice, ct, timeout));
        }
    }
}
