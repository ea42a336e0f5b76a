/*
 * Enables or disables events for one camera, identified by serial number, on an NVR. Each method
 * validates its arguments, converts the NVR to a VAPIX device asynchronously, and then awaits the
 * client call through NvrClientCallsWrapper.AwaitNvrRequestAsync. The two methods differ only in
 * which client call they make.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Vapix.Nvr.Event;
    using Cameras;

    /// <summary>
    /// Asynchronous wrapper for the calls to the <see cref="EventsEnabledClient"/>.
    /// </summary>
    /// <remarks>
    /// Operations wrapped on this client allow to enable/disable the events for an ACR camera connected to an <see cref="Device"/>
    /// </remarks>
    internal class NvrEventsEnabledClientWrapper : INvrEventsEnabledClientWrapper
    {
        private readonly IEventsEnabledClient eventsEnabledClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrEventsEnabledClientWrapper(IEventsEnabledClient eventsEnabledClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.eventsEnabledClient = eventsEnabledClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <inheritdoc cref="EventsEnabledClient.SetEventsDisabledAsync(VapixDevice,string,CancellationToken)" />
        public async Task DisableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvr, nameof(nvr));
            // A null, empty or whitespace serial number is rejected before any conversion or
            // network request.
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber, nameof(cameraSerialNumber));

            // The conversion has to finish before the request, because the client call takes the
            // VAPIX device.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(nvr);

            await NvrClientCallsWrapper.AwaitNvrRequestAsync(eventsEnabledClient.SetEventsDisabledAsync(vapixDevice, cameraSerialNumber, ct));
        }

        /// <inheritdoc cref="EventsEnabledClient.SetEventsEnabledAsync(VapixDevice,string,CancellationToken)" />
        public async Task EnableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvr, nameof(nvr));
            // Same validation as DisableAsync, in the same order.
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber, nameof(cameraSerialNumber));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(nvr);

            // Same path as DisableAsync; only the client method differs, and no response value is
            // returned to the caller.
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(eventsEnabledClient.SetEventsEnabledAsync(vapixDevice, cameraSerialNumber, ct));
        }
    }
}
