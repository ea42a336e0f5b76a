/*
 * Installs and removes default stream profiles for a camera, either on the camera's own device or
 * on another host device. InstallMissingProfilesAsync converts the camera to its Vapix form. It
 * then builds the missing default profiles of one of two kinds, chosen by whether the target
 * device is the camera's own, and creates them through the stream profile service.
 * RemoveStreamProfilesAsync reads the cached profile groups for the camera's serial number. It
 * removes, concurrently, every group hosted on the given device.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.CacheService;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal class StreamProfilesConfigurationService : IStreamProfilesConfigurationService
    {
        private readonly IStreamProfileBuilderService streamProfileBuilderService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IStreamProfilesCacheService streamProfilesCacheService;
        private readonly IProductTypeService productTypeService;

        public StreamProfilesConfigurationService(IStreamProfileBuilderService streamProfileBuilderService,
            IStreamProfileService streamProfileService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IStreamProfilesCacheService streamProfilesCacheService,
            IProductTypeService productTypeService)
        {
            this.streamProfileBuilderService = streamProfileBuilderService;
            this.streamProfileService = streamProfileService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.streamProfilesCacheService = streamProfilesCacheService;
            this.productTypeService = productTypeService;
        }

        public async Task InstallMissingProfilesAsync(Device onDevice, Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Log.Info($"Installing missing stream profiles for device {camera}");

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);

            // When onDevice is the camera's own device, non-stream-storage profiles are built from
            // the converted camera alone. Otherwise stream-storage profiles are built from
            // onDevice, the fixed PritaRo product type, the camera and the camera's product type
            // looked up by serial number. That lookup runs only in this second branch.
            var streamProfiles = onDevice == camera.Device
                ? await streamProfileBuilderService.BuildMissingDefaultNonStreamStorageStreamProfilesAsync(new[] { vapixCamera }, ct)
                : await streamProfileBuilderService.BuildMissingDefaultStreamStorageStreamProfilesAsync(
                    new StreamProfileParameters(onDevice, ProductType.PritaRo, camera, await productTypeService.GetAsync(camera.SerialNumber)), ct);

            // In both branches the profiles are created on vapixCamera.Device, not on onDevice,
            // and the camera's multiple-view flag is passed along.
            await streamProfileService.CreateStreamProfilesAsync(vapixCamera.Device, vapixCamera.IsMultipleViewDevice, streamProfiles, ct);
        }

        public async Task RemoveStreamProfilesAsync(Device onDevice, Camera camera, CancellationToken ct)
        {
            Log.Info($"Removing default stream profiles for device {camera}");

            // Only cached groups whose OnDevice equals onDevice are kept; if none match, WhenAll
            // gets no tasks and completes at once.
            var streamProfilesForDevice = (await streamProfilesCacheService.GetStreamProfilesAsync(camera.SerialNumber)).Where(d => d.OnDevice.Equals(onDevice));
            // Removals run concurrently, and a failure in any of them surfaces when the combined
            // task is awaited.
            await Task.WhenAll(streamProfilesForDevice.Select(d => streamProfileService.RemoveStreamProfilesAsync(d.OnDevice, d.StreamProfiles, ct)));
        }
    }
}
