/*
 * Decides whether a camera's recording storage is usable when the camera is reached through an NVR
 * tunnel. Cameras without a tunnel always pass. For a tunnelled camera, the NVR identified by the
 * tunnel's serial number must list the camera in its cached device list. The overall check also
 * requires that the cached recording status shows no error.
 */
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Metadata.Nvr.RecordingStatus;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrStreamStorageVerifier : INvrStreamStorageVerifier
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrDevicesCache nvrDevicesCache;
        private readonly IRecordingStatusCache recordingStatusCache;

        public NvrStreamStorageVerifier(IDeviceConnectionInfoCache deviceConnectionInfoCache, INvrDevicesCache nvrDevicesCache, IRecordingStatusCache recordingStatusCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nvrDevicesCache = nvrDevicesCache;
            this.recordingStatusCache = recordingStatusCache;
        }

        /// <summary>
        /// Checks the device list before the recording status, so a camera missing from the NVR
        /// returns false without consulting the status cache.
        /// </summary>
        public async Task<bool> IsStorageOkAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
            if (cameraConnectionInfo.Tunnel != null)
            {
                if (!await IsStorageDeviceOkAsync(camera))
                {
                    return false;
                }

                if (await recordingStatusCache.HasErrorAsync(camera.SerialNumber))
                {
                    return false;
                }
            }

            return true;
        }

        public async Task<bool> IsStorageDeviceOkAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var connectionInfo = await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
            if (connectionInfo.Tunnel != null)
            {
                var nvrDevices = await this.nvrDevicesCache.GetAsync(connectionInfo.Tunnel.SerialNumber);
                // Compares the camera's serial number with each NVR device's MacAddress;
                // SingleOrDefault throws if more than one entry matches.
                var device = nvrDevices.SingleOrDefault(d => d.MacAddress == camera.SerialNumber);
                if (device == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
