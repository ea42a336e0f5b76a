/*
 * Upgrades an install camera to Vmd3, asynchronously and with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Recordings.MotionDetection
{
	public interface IVmdUpgrader
	{
		Task UpgradeToVmd3Async(InstallCamera camera, CancellationToken ct);
	}
}
