/*
 * Reads and switches the PoE ports of an NVR device. Each call checks the device and logs the
 * action using the device's string form. It then converts the device to a VapixDevice and passes
 * the client's task to NvrClientCallsWrapper.AwaitNvrRequestAsync.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Nvr.Poe;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Poe.Private
{
    internal class NvrPoeClientWrapper : INvrPoeClientWrapper
    {
        private readonly IPoeClient poeClient;

        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrPoeClientWrapper(IPoeClient poeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.poeClient = poeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");

            Log.Info($"Retrieving status and information of ACR {device} PoE ports.");

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(poeClient.GetPortStatusListAsync(vapixDevice, ct));
        }

        /// <summary>
        /// The port number and mode are not range-checked here; they are logged and passed to the
        /// client as given. The log line is written before conversion, so it appears even when the
        /// request is never sent.
        /// </summary>
        public async Task SetPortModeAsync(Device device, uint port, bool mode, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");

            Log.Info($"Setting port mode for {device} on port {port} to {mode}");

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await NvrClientCallsWrapper.AwaitNvrRequestAsync(poeClient.SetPortModeAsync(vapixDevice, port, mode, ct));
        }
    }
}
