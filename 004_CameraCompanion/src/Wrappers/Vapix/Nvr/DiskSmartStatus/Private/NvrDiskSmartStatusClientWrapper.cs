/*
 * Reads the S.M.A.R.T disk status of an NVR device. It checks the device, logs the request,
 * converts the device to a VapixDevice, and hands the client's task to
 * NvrClientCallsWrapper.AwaitNvrRequestAsync, returning its result.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Nvr.Disk;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.DiskSmartStatus.Private
{
    internal class NvrDiskSmartStatusClientWrapper : INvrDiskSmartStatusClientWrapper
    {
        private readonly IDiskSmartStatusClient diskSmartStatusClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrDiskSmartStatusClientWrapper(IDiskSmartStatusClient diskSmartStatusClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.diskSmartStatusClient = diskSmartStatusClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// The return type is written in full because, inside this namespace, the bare name
        /// DiskSmartStatus would resolve to the namespace segment rather than the Axis type.
        /// </summary>
        public async Task<Axis.Vapix.Nvr.Disk.DiskSmartStatus> GetDiskSmartStatusAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");

            Log.Info($"Retrieving S.M.A.R.T disk status of the NVR {device}");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.diskSmartStatusClient.GetDiskSmartStatusAsync(vapixDevice, ct));
        }
    }
}
