/*
 * Pairs an install camera with its installation status; IsSuccessful is true only when that status
 * is CameraInstallStatus.Ok.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
    public class CameraInstallResult
    {
        public CameraInstallResult(InstallCamera camera, CameraInstallStatus status)
        {
            Camera = camera;
            Status = status;
        }

        public bool IsSuccessful => Status == CameraInstallStatus.Ok;

        public InstallCamera Camera { get; }

        public CameraInstallStatus Status { get; }
    }
}
