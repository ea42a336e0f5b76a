/*
 * Fetches PoE port statuses for a device. It first converts the device into the form the VAPIX PoE
 * client expects and then delegates the request to that client. Each call requires a non-null
 * device and logs an info line before the request.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Nvr.Poe;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Cameras;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Poe.Private
{
    internal class NvrPoeStatusClientWrapper : INvrPoeStatusClientWrapper
    {
        private readonly IPoeClient poeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrPoeStatusClientWrapper(IPoeClient poeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.poeClient = poeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Log.Info($"Retrieving status and information of ACR {device} PoE ports.");

            // The conversion is asynchronous and must finish before the PoE client can be called.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // The client's task is passed through AwaitNvrRequestAsync before its port list is
            // returned to the caller.
            return await poeClient.GetPortStatusListAsync(vapixDevice, ct).AwaitNvrRequestAsync();
        }
    }
}
