using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.SetupWizard.InstallCameras;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// Moves VMD setups to newer versions; convertConfig chooses whether the existing configuration
    /// is also converted during the VMD 3 to 4 upgrade.
    /// </summary>
    internal interface IVmdUpgradeService
    {
        /// <summary>
        /// Upgrading VMD 3 based configuration to VMD 4.
        /// </summary>
        Task UpgradeVmd3ToVmd4Async(InstallCamera device, bool convertConfig, CancellationToken ct);

        /// <summary>
        /// Upgrade VMD to the latest supported version on the device.
        /// </summary>
        Task UpgradeToLatestSupportedVmdAsync(InstallCamera camera, InstalledVmdVersion latestInstalledVersion, CancellationToken ct);
    }
}
