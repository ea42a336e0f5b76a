namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix.Nvr.Disk;
    using Cameras;
    using static System.FormattableString;

    /// <summary>
    /// Implementation for the <see cref="INvrDiskSmartStatusClientWrapper"/> interface.
    /// </summary>
    internal class NvrDiskSmartStatusClientWrapper : INvrDiskSmartStatusClientWrapper
    {
        private readonly IDiskSmartStatusClient diskSmartStatusClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrDiskSmartStatusClientWrapper"/> class.
        /// </summary>
        /// <param name="diskSmartStatusClient">An <see cref="IDiskSmartStatusClient"/> instance, that offers
        /// methods to get the S.M.A.R.T disk status of an NVR.</param>
        /// <param name="toVapixDeviceConverter">An <see cref="IToVapixDeviceConverter"/> instance, that
        /// is in charge of converting a Camera Companion device to a VAPIX device.</param>
        public NvrDiskSmartStatusClientWrapper(IDiskSmartStatusClient diskSmartStatusClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.diskSmartStatusClient = diskSmartStatusClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <inheritdoc />
        public async Task<DiskSmartStatus> GetDiskSmartStatusAsync(Device device, CancellationToken ct)
        {
            // A null device is rejected before anything is logged or converted.
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info(Invariant($"Retrieving S.M.A.R.T disk status of the NVR {device}"));

            // The conversion is awaited before the request starts, so the request always gets a
            // converted device.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Awaited through the shared NVR call helper, like the other recorder calls.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(diskSmartStatusClient.GetDiskSmartStatusAsync(vapixDevice, ct));
        }
    }
}
