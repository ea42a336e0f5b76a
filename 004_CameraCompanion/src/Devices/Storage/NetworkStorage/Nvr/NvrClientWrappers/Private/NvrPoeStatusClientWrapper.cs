namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix.Nvr.Poe;
    using Cameras;
    using static System.FormattableString;

    /// <summary>
    /// Asynchronous wrapper for the calls to the <see cref="PoeClient"/>.
    /// </summary>
    /// <remarks>
    /// Operations wrapped on this client allow to retrieve the status and information of the ACR PoE ports.
    /// </remarks>
    internal class NvrPoeStatusClientWrapper : INvrPoeStatusClientWrapper
    {
        private readonly IPoeClient poeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrPoeStatusClientWrapper"/> class.
        /// </summary>
        /// <param name="poeClient">An <see cref="IPoeClient"/> instance, that offers methods to
        /// retrieve the status and information of the ACR PoE ports.</param>
        /// <param name="toVapixDeviceConverter">An <see cref="IToVapixDeviceConverter"/> instance,
        /// that is in charge of converting a CCWIN device into a VAPIX device.</param>
        public NvrPoeStatusClientWrapper(IPoeClient poeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.poeClient = poeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Device device, CancellationToken ct)
        {
            // A null device is rejected before the log line uses it.
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info(Invariant($"Retrieving status and information of ACR {device} PoE ports."));

            // Convert first; the PoE request needs the VAPIX form of the device.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            // Returns the port list as the client gives it, through the shared NVR call helper.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(poeClient.GetPortStatusListAsync(vapixDevice, ct));
        }
    }
}
