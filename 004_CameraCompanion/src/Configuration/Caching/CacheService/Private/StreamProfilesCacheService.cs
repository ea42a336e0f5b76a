/*
 * Collects the stream profiles for a camera from its own device and from the NVRs the NVR service
 * lists. A caller passes either a camera id or a device serial number, and the serial path covers
 * every camera of that device. Both paths run GetStreamProfilesInternalAsync, which reads the
 * per-camera profile cache and each NVR's profile cache. From each NVR it keeps only the profiles
 * that the default stream profile service matches to the camera. Results are flat lists of
 * CameraStreamProfile, one entry per device that holds profiles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Cameras;
using Common.Extensions;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.Caching.CacheService.Private
{
    internal class StreamProfilesCacheService : IStreamProfilesCacheService
    {
        private readonly ICameraService cameraService;
        private readonly INvrService nvrService;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IStreamProfilesCache streamProfilesCache;
        private readonly INvrStreamProfilesCache nvrStreamProfilesCache;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public StreamProfilesCacheService(ICameraService cameraService,
            INvrService nvrService,
            IDefaultStreamProfileService defaultStreamProfileService,
            IStreamProfilesCache streamProfilesCache,
            INvrStreamProfilesCache nvrStreamProfilesCache,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.cameraService = cameraService;
            this.nvrService = nvrService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.streamProfilesCache = streamProfilesCache;
            this.nvrStreamProfilesCache = nvrStreamProfilesCache;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<IReadOnlyList<CameraStreamProfile>> GetStreamProfilesAsync(CameraId cameraId)
        {
            if (cameraService.TryGetCamera(cameraId, out var camera))
            {
                return await GetStreamProfilesInternalAsync(camera);
            }

            // An id the camera service does not know yields an empty list rather than an error.
            return System.Linq.Enumerable.Empty<CameraStreamProfile>().ToReadOnlyList();
        }

        public async Task<IReadOnlyList<CameraStreamProfile>> GetStreamProfilesAsync(string serialNumber)
        {
            // Cameras are processed concurrently, and WhenAll keeps their order, so the flattened
            // list groups entries camera by camera in the order GetCamerasForDevice returned them.
            // A serial with no cameras gives an empty list.
            var cameraStreamProfiles = await Task.WhenAll(
                    cameraService.GetCamerasForDevice(serialNumber).Select(GetStreamProfilesInternalAsync));
            return cameraStreamProfiles.SelectMany(r => r).ToReadOnlyList();
        }

        private async Task<IReadOnlyList<CameraStreamProfile>> GetStreamProfilesInternalAsync(Camera camera)
        {
            var cameraStreamProfiles = new List<CameraStreamProfile>();

            var profiles = await streamProfilesCache.GetStreamProfilesAsync(camera.Id);
            // The camera's own entry is always added first, even when its cached profile list is
            // empty.
            cameraStreamProfiles.Add(new CameraStreamProfile(camera.Device, camera.Id, profiles.ToReadOnlyList()));

            // Converted once and reused for every profile match in the loop below.
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            foreach (var nvrDevice in nvrService.Devices)
            {
                var nvrProfiles = await nvrStreamProfilesCache.GetAsync(nvrDevice.SerialNumber);
                var profilesForCamera = new List<StreamProfile>();
                foreach (var profile in nvrProfiles)
                {
                    if (await defaultStreamProfileService.IsProfileForAsync(profile, vapixCamera))
                    {
                        profilesForCamera.Add(profile);
                    }
                }

                // An NVR contributes an entry only when at least one of its profiles matches. For
                // example, 3 cached own profiles, NVR A matching 2 of 5 and NVR B matching none
                // give two entries: own device with 3 and A with 2.
                if (profilesForCamera.Any())
                {
                    cameraStreamProfiles.Add(new CameraStreamProfile(nvrDevice, camera.Id, profilesForCamera));
                }
            }

            return cameraStreamProfiles.ToReadOnlyList();
        }
    }
}
