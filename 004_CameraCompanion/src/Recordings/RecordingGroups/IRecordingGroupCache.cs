/*
 * Asynchronous access to recording groups on a device, with an overload that also takes a camera,
 * and to a camera's retention time in days on that device.
 */
using Axis.Vapix.Recordings.RecordingGroups;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.RecordingGroups
{
    internal interface IRecordingGroupCache
    {
        Task<IReadOnlyList<RecordingGroup>> GetAsync(Device onDevice);
        Task<IReadOnlyList<RecordingGroup>> GetAsync(Device onDevice, Camera camera);
        Task<int> GetRetentionTimeInDaysAsync(Device onDevice, Camera camera);
    }
}
