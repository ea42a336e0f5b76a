/*
 * Manages the motion detection application on a device for a given recording type: install and
 * start, stop, uninstall, status check and an installed check. Each call is asynchronous and takes
 * a cancellation token. The lifecycle calls return a CameraApplicationStatus, while
 * CheckStatusAsync returns an ApplicationStatus. GetInstalledVmdAsync reports which InstalledVmd
 * value applies to the device.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Applications;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.MotionDetection
{
    public interface IVmdApplicationService
    {
        Task<CameraApplicationStatus> InstallAndStartAsync(Device device, RecordingType recordingType, CancellationToken ct);

        Task<CameraApplicationStatus> StopAsync(Device device, RecordingType recordingType, CancellationToken ct);

        Task<CameraApplicationStatus> UninstallAsync(Device cameraDevice, RecordingType recordingType, CancellationToken ct);

        Task<ApplicationStatus> CheckStatusAsync(Device device, RecordingType recordingType, CancellationToken ct);

        Task<bool> IsApplicationInstalledAsync(Device device, RecordingType recordingType, CancellationToken ct);

        Task<InstalledVmd> GetInstalledVmdAsync(Device device, CancellationToken ct);
    }
}
