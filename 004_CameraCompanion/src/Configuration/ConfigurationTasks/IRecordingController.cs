/*
 * Declares starting and stopping recording on a device, where stopping returns a bool. Also
 * declares per-serial queries for stopped or failed-start state and a retry of a failed start.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public interface IRecordingController
    {
        Task StartRecordingAsync(Device device);

        Task<bool> StopRecordingAsync(Device device);

        bool HasStoppedRecordings(string serialNumber);

        Task TryRunFailedStartRecordingAsync(Device device);

        bool HasFailedStartRecording(string serialNumber);
    }
}
