using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Recordings.MotionDetection.Vmd4
{
    /// <summary>
    /// Applies VMD 4 settings to cameras and converts VMD 3 rules and configurations to VMD 4.
    /// </summary>
    public interface IVmd4ApplicationService : ICameraApplicationService
    {
        /// <summary>
        /// Updates the configuration of the given cameras.
        /// </summary>
        Task UpdateConfigurationAsync(IEnumerable<InstallCamera> camera);
        /// <summary>
        /// Upgrades the vmd3 configurations and motion action rules of a camera to vmd4.
        /// </summary>
        /// <param name="camera">The install camera to upgrade.</param>
        /// <param name="vmd3MotionActionRules">The motion action rules.</param>
        /// <param name="vmd3Configurations">The vmd3 configurations.</param>
        /// <param name="ct">cancellation token</param>
        /// <returns>
        /// A task representing the upgrade operation.
        /// </returns>
        Task UpgradeVmd3ConfigurationAndActionRulesToVmd4Async(InstallCamera camera, IEnumerable<ActionRule> vmd3MotionActionRules, IReadOnlyList<Vmd3Configuration> vmd3Configurations, CancellationToken ct);
    }
}
