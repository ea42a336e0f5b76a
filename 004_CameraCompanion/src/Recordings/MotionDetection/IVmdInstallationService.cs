/*
 * Installs the latest supported motion detection variant on a device, returning a success flag
 * with an error message.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;

namespace CameraCompanion.Recordings.MotionDetection
{
    internal interface IVmdInstallationService
    {
        Task<(bool isOk, string errorMessage)> InstallLatestSupportedVmdAsync(Device device, DeviceCapabilities deviceCapabilities, CancellationToken ct);
    }
}
