using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Recordings.MotionDetection.Vmd3
{
    /// <summary>
    /// The Vmd3 application service.
    /// </summary>
    public interface IVmd3ApplicationService : ICameraApplicationService
    {
        /// <summary>
        /// Retrieves the configuration from the device, one per video source.
        /// </summary>
        Task<IReadOnlyList<Vmd3Configuration>> GetConfigurationForVideoSourcesAsync(Device camera, int numberOfVideoSources, CancellationToken ct);

        /// <summary>
        /// Upgrades the VMD 1 action rules of an <see cref="InstallCamera"/> to VMD 3.
        /// </summary>
        /// <param name="camera"><see cref="InstallCamera"/> device.</param>
        /// <param name="ct">Cancellation token.</param>
        Task UpgradeVmd1ActionRulesToVmd3Async(InstallCamera camera, CancellationToken ct);

        /// <summary>
        /// Upgrade the vmd2 configuration to vmd3 configuration.
        /// </summary>
        /// <param name="camera">The install camera to update</param>
        /// <param name="vmd2Configuration">the currently installed vmd2 configuration</param>
        /// <param name="ct">cancellation token</param>
        Task UpgradeVmd2ConfigurationToVmd3Async(InstallCamera camera,Vmd2Configuration vmd2Configuration, CancellationToken ct);
    }
}
