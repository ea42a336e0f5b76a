/*
 * Turns the recording described by a ValidRecordingInfo on or off according to the enable flag,
 * returning a bool.
 */
using System.Threading.Tasks;
using CameraCompanion.Recordings.Info;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal interface IEnableDisableRecordingService
    {
        Task<bool> SetRecordingStateAsync(ValidRecordingInfo recordingInfo, bool enable);
    }
}
