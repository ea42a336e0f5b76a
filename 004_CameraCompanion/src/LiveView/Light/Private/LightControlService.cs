/*
 * Controls a camera's light. Each on, off and state call first converts the Camera into a
 * VapixDevice through the converter, then calls the light control client with that device and the
 * caller's token. Whether a light exists is read instead from the device capabilities cache, keyed
 * by serial number, so it needs no device conversion and takes no cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.LightControl;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using JetBrains.Annotations;


namespace CameraCompanion.LiveView.Light.Private
{
    internal class LightControlService : ILightControlService
    {
        [NotNull] private readonly ILightControlClient lightControlClient;
        [NotNull] private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        [NotNull] private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        public LightControlService( 
            [NotNull] ILightControlClient lightControlClient,
            [NotNull] IDeviceCapabilitiesCache deviceCapabilitiesCache,
            [NotNull] IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.lightControlClient = lightControlClient;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task TurnLightOnAsync([NotNull] Camera camera, int lightLevel, CancellationToken token)
        {
            // The conversion is done again on every call; no device is kept in a field between
            // calls.
            VapixDevice device = await toVapixDeviceConverter.ToVapixDeviceAsync(camera);
            await lightControlClient.TurnLightOnAsync(device, lightLevel, token);
        }

        public async Task TurnLightOffAsync([NotNull] Camera camera, CancellationToken token)
        {
            VapixDevice device = await toVapixDeviceConverter.ToVapixDeviceAsync(camera);
            await lightControlClient.TurnLightOffAsync(device, token);
        }

        public async Task<bool> GetLightExistsAsync([NotNull] Camera camera)
        {
            DeviceCapabilities deviceCapabilities =
                await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);

            return deviceCapabilities.HasLightSupport;
        }

        public async Task<bool> IsLightOnAsync([NotNull] Camera camera, CancellationToken token)
        {
            // The device conversion is awaited before the state query starts, and the token is
            // passed only to the query, not to the conversion.
            return await lightControlClient.GetIsLightOnAsync(await toVapixDeviceConverter.ToVapixDeviceAsync(camera), token);
        }
    }
}
