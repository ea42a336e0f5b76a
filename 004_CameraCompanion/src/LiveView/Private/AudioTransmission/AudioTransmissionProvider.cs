/*
 * Builds an audio transmission for a camera id. It looks up the camera, fetches the camera's
 * connection info from the cache by serial number, and passes that info with the camera's
 * credentials to the injected factory.
 */
namespace CameraCompanion.LiveView.Private.AudioTransmission
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using Cameras;
    using CameraCompanion.Devices.DeviceConnection;

    /// <summary>
    /// Provider class for creating an <see cref="IAudioTransmission"/>
    /// </summary>
    internal class AudioTransmissionProvider : IAudioTransmissionProvider
    {
        private readonly ICameraService cameraService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly Func<ConnectionInfo, NetworkCredential, IAudioTransmission> provider;
        
        public AudioTransmissionProvider(
            ICameraService cameraService, 
            IDeviceConnectionInfoCache deviceConnectionInfoCache, 
            Func<ConnectionInfo, NetworkCredential, IAudioTransmission> provider)
        {
            this.cameraService = cameraService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.provider = provider;
        }
        
        public async Task<IAudioTransmission> ProvideAsync(CameraId cameraId)
        {
            // An id that the camera service cannot resolve throws CameraRemovedException, so
            // callers never receive a null transmission from this path.
            if (!this.cameraService.TryGetCamera(cameraId, out Camera camera))
            {
                throw new CameraRemovedException();
            }

            return this.provider(await this.deviceConnectionInfoCache.GetAsync(camera.SerialNumber), camera.Credentials);
        }
    }
}
