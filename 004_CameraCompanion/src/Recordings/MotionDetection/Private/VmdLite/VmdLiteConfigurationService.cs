/*
 * Reads and writes a camera's VMD Lite configuration through the client wrapper. The device
 * configuration holds entries for all video sources. Each method picks or writes the entry whose
 * camera id is the camera's video source index plus one. SetConfigurationAsync sends only this
 * camera's entries, while the add-default path merges its entry into what the device already has.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Cameras;
    using MotionDetection.VmdLite;
    using Wrappers.Vapix.Vmd;

    /// <summary>
    /// Service for getting or setting the VMD4Lite configuration of a camera.
    /// </summary>
    internal class VmdLiteConfigurationService : IVmdLiteConfigurationService
    {
        private readonly IVmdLiteClientWrapper vmdLiteClientWrapper;

        public VmdLiteConfigurationService(IVmdLiteClientWrapper vmdLiteClientWrapper)
        {
            this.vmdLiteClientWrapper = vmdLiteClientWrapper;
        }

        /// <summary>
        /// Writes the default only when the camera's channel has no profile, so an existing setup is
        /// never overwritten. The other channels' entries are sent along, since the write replaces
        /// the whole configuration.
        /// </summary>
        public async Task AddDefaultConfigurationIfMissingAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            var vmdConfiguration = await vmdLiteClientWrapper.GetConfigurationAsync(camera.Device, ct);
            // Example: for video source 1 this looks for a profile with camera id 2.
            if (!vmdConfiguration.Profiles.Any(p => p.Camera == GetVideoSourceIndex(camera.VideoSourceIndex)))
            {
                var defaultConfiguration = VmdLiteConfigurationHelper.BuildDefaultVapixVmdLiteConfiguration(
                    camera.VideoSourceIndex);
                // The default camera entry replaces any existing one with the same id; profiles
                // are appended without filtering, as the check above found none for this id.
                await vmdLiteClientWrapper.SetConfigurationAsync(camera.Device, new Axis.Vapix.Vmd.VmdLiteConfiguration(
                    vmdConfiguration.Cameras.Where(c => c.Id != GetVideoSourceIndex(camera.VideoSourceIndex)).Concat(defaultConfiguration.Cameras).ToList(),
                    vmdConfiguration.Profiles.Concat(defaultConfiguration.Profiles).ToList()), ct);
            }
        }

        public async Task SetConfigurationAsync(
            Camera camera,
            VmdLiteConfiguration configuration,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(configuration);
            var vapixVmdLiteConfiguration = VmdLiteConfigurationHelper.BuildVapixVmdLiteConfiguration(
                configuration,
                camera.VideoSourceIndex);
            // The built configuration holds just this camera's entry and profile.
            await vmdLiteClientWrapper.SetConfigurationAsync(camera.Device, vapixVmdLiteConfiguration, ct);
        }

        public async Task<VmdLiteConfiguration> GetConfigurationAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            var configurations = await vmdLiteClientWrapper.GetConfigurationAsync(camera.Device, ct);
            // Takes the first profile with a matching camera id; the others are ignored.
            return configurations.Profiles.FirstOrDefault(p => p.Camera == GetVideoSourceIndex(camera.VideoSourceIndex)).ToVmdLiteConfiguration();
        }

        /// <summary>
        /// Maps the zero-based index to the camera id used in profiles and camera entries.
        /// </summary>
        private static int GetVideoSourceIndex(uint videoSourceIndex) => (int)videoSourceIndex + 1;
    }
}
