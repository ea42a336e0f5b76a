/*
 * Read-only record pairing one camera with the stream profiles held for it on one device, either
 * the camera's own device or an NVR, storing the constructor arguments as given.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.Caching.CacheService
{
    internal sealed class CameraStreamProfile
    {
        public CameraStreamProfile(Device onDevice, CameraId cameraId, IReadOnlyList<StreamProfile> streamProfiles)
        {
            OnDevice = onDevice;
            CameraId = cameraId;
            StreamProfiles = streamProfiles;
        }

        public Device OnDevice { get; }

        public CameraId CameraId { get; }

        public IReadOnlyList<StreamProfile> StreamProfiles { get; }
    }
}
