/*
 * Upgrades a camera from the install flow to the latest supported motion detection version, given
 * what is installed. It can also upgrade from Vmd3 to Vmd4, with the option of converting the
 * configuration.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Recordings.MotionDetection.Private;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Recordings.MotionDetection
{
    internal interface IVmdUpgradeService
    {
        Task UpgradeToLatestSupportedVmdAsync(InstallCamera camera, InstalledVmdVersion latestInstalledVersion, CancellationToken ct);

        Task UpgradeVmd3ToVmd4Async(InstallCamera device, bool convertConfig, CancellationToken ct);
    }
}
