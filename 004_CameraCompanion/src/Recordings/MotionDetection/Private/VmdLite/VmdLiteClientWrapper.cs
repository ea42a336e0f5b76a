/*
 * Bridges the program's Camera and VmdLiteConfiguration types to the VAPIX VMD lite client for one
 * camera's video source. Each method converts the Camera to a VAPIX camera and then reads or
 * writes the device-wide configuration. This camera's profile is picked out by matching the
 * profile's camera number to the video source index plus one. Reads return only that profile,
 * mapped to the program's type. Writes either build a full configuration from the given settings
 * or merge a default entry into what the device already holds.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Vmd;
using Common.Extensions;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.MotionDetection.VmdLite;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    internal class VmdLiteClientWrapper : IVmdLiteClientWrapper
    {
        private readonly IVmdLiteClient vmdLiteClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public VmdLiteClientWrapper(IVmdLiteClient vmdLiteClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.vmdLiteClient = vmdLiteClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task AddDefaultConfigurationIfMissingAsync(Camera camera, CancellationToken ct)
        {
            camera.RequiresNotNull(nameof(camera));

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);

            // No profile for this camera's channel means motion detection was never configured on
            // this camera; existing profiles are left untouched.
            var currentConfiguration = await vmdLiteClient.GetConfigurationAsync(vapixCamera, ct);
            if (!currentConfiguration.Profiles.Any(p => p.Camera == GetVideoSourceIndex(vapixCamera.VideoSourceIndex)))
            {
                // The default is built for this camera's own video source and sent together with
                // the other channels' entries, since the write replaces the whole configuration.
                var defaultConfiguration = VmdLiteConfigurationHelper.BuildDefaultVapixVmdLiteConfiguration(vapixCamera.VideoSourceIndex);
                // Camera entries with this source's id are dropped before the default's camera
                // entries are appended, so the id is not listed twice; profiles need no filtering
                // because this branch runs only when no profile matches.
                await vmdLiteClient.SetConfigurationAsync(vapixCamera, new Axis.Vapix.Vmd.VmdLiteConfiguration(
                    currentConfiguration.Cameras.Where(c => c.Id != GetVideoSourceIndex(vapixCamera.VideoSourceIndex)).Concat(defaultConfiguration.Cameras).ToList(),
                    currentConfiguration.Profiles.Concat(defaultConfiguration.Profiles).ToList()), ct);
            }
        }

        public async Task SetConfigurationAsync(Camera camera, VmdLiteConfiguration configuration, CancellationToken ct)
        {
            camera.RequiresNotNull(nameof(camera));
            configuration.RequiresNotNull(nameof(configuration));

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            // The given configuration is converted for this camera's source index and written as
            // is, without first reading the device's current configuration.
            var vapixExclude = VmdLiteConfigurationHelper.BuildVapixVmdLiteConfiguration(configuration, vapixCamera.VideoSourceIndex);
            await vmdLiteClient.SetConfigurationAsync(vapixCamera, vapixExclude, ct);
        }

        public async Task<VmdLiteConfiguration> GetConfigurationAsync(Camera camera, CancellationToken ct)
        {
            camera.RequiresNotNull(nameof(camera));

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var vapixVmdConfig = await vmdLiteClient.GetConfigurationAsync(vapixCamera, ct);
            // Picks the profile for this source; profiles belonging to other channels on the same
            // device are ignored.
            var vapixProfile = vapixVmdConfig.Profiles.FirstOrDefault(p => p.Camera == GetVideoSourceIndex(vapixCamera.VideoSourceIndex));

            return vapixProfile.ToVmdLiteConfiguration();
        }

        /// <summary>
        /// Converts the zero-based VideoSourceIndex to the numbering used in profile and camera
        /// ids, so source 0 matches id 1 and source 2 matches id 3.
        /// </summary>
        private static int GetVideoSourceIndex(int videoSourceIndex) => videoSourceIndex + 1;
    }
}
