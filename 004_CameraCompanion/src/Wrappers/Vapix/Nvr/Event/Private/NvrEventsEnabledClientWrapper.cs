/*
 * Turns event delivery on or off for one camera on an NVR, identified by the camera's serial
 * number. Both methods follow the same order: check that the NVR is not null and the serial is not
 * null or whitespace, convert the NVR into a VapixDevice, then send the client request through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync. Only the NVR is converted; the serial reaches the
 * client unchanged.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Nvr.Event;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Wrappers.Vapix.Nvr.Event;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Event.Private
{
    internal class NvrEventsEnabledClientWrapper : INvrEventsEnabledClientWrapper
    {
        private readonly IEventsEnabledClient eventsEnabledClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrEventsEnabledClientWrapper(IEventsEnabledClient eventsEnabledClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.eventsEnabledClient = eventsEnabledClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Disable and Enable differ only in which client method receives the serial, so a change
        /// to validation or conversion must be made in both.
        /// </summary>
        public async Task DisableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvr, "nvr");
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber, "cameraSerialNumber");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(nvr);

            await NvrClientCallsWrapper.AwaitNvrRequestAsync(eventsEnabledClient.SetEventsDisabledAsync(vapixDevice, cameraSerialNumber, ct));
        }

        public async Task EnableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvr, "nvr");
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber, "cameraSerialNumber");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(nvr);

            await NvrClientCallsWrapper.AwaitNvrRequestAsync(eventsEnabledClient.SetEventsEnabledAsync(vapixDevice, cameraSerialNumber, ct));
        }
    }
}
