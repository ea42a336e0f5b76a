namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Nvr.Ipv4;
    using Cameras;

    /// <inheritdoc />
    internal class NvrIpv4ClientWrapper : INvrIpv4ClientWrapper
    {
        private readonly IIpv4Client ipv4Client;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrIpv4ClientWrapper"/> class.
        /// </summary>
        /// <param name="ipv4Client">An <see cref="IIpv4Client"/> instance, that offers
        /// methods to to set/retrieve the IPv4 configuration of an NVR.</param>
        /// <param name="toVapixDeviceConverter">An <see cref="IToVapixDeviceConverter"/> instance,
        /// that is in charge of converting a Camera Companion device to a VAPIX device.</param>
        public NvrIpv4ClientWrapper(IIpv4Client ipv4Client, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ipv4Client = ipv4Client;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Unlike the other wrappers, the device is not checked for null here; the timeout is
        /// optional and passed on unchanged.
        /// </summary>
        public async Task<Ipv4Configuration> GetIpv4ConfigurationAsync(Device device, CancellationToken ct, TimeSpan? timeout = null)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Routed through the shared NVR call helper like the other recorder requests.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv4Client.GetIpv4ConfigurationAsync(vapixDevice, ct, timeout));
        }
    }
}
