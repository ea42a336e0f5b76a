/*
 * Vmd4 configuration operations keyed by camera or by device. They read one camera's
 * configuration, set or add configurations, and update from a collection of cameras being
 * installed.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.SetupWizard.InstallCameras;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Vmd4
{
    internal interface IVmd4ConfigurationService
    {
        Task<Vmd4Configuration> GetConfigurationAsync(Camera camera, CancellationToken ct);
        Task SetConfigurationsAsync(Device device, IEnumerable<Vmd4Configuration> configurationToAdd, CancellationToken ct);
        /// <summary>
        /// This is the only member that takes no CancellationToken; it works from InstallCamera
        /// items instead of a device.
        /// </summary>
        Task UpdateConfigurationAsync(IEnumerable<InstallCamera> camera);
        Task AddConfigurationAsync(Camera camera, Vmd4Configuration configurationToAdd, CancellationToken ct);
    }
}
