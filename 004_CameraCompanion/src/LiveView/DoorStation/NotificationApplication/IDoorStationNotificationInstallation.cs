using System.Threading.Tasks;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication
{
    /// <summary>
    /// Installs the door station event notification application on a camera.
    /// </summary>
    public interface IDoorStationNotificationInstallation
    {
        /// <summary>
        /// Installs the notification application on a camera that is being installed.
        /// </summary>
        Task InstallDoorStationNotificationAsync(InstallCamera camera);
    }
}
