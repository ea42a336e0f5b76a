/*
 * Public contract to add or update, delete and validate a camera's recording groups on a device.
 * Add and validate take flags for multiple-port and multiple-view devices, and the retention time
 * may be null.
 */
using Axis.Vapix.Recordings.RecordingGroups;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.RecordingGroups
{
    public interface IRecordingGroupService
    {
        Task AddOrUpdateRecordingGroupsAsync(Device onDevice, Camera camera, int? retentionTimeInDays, bool isMultiplePortDevice, bool isMultipleViewDevice, CancellationToken ct);
        Task DeleteRecordingGroupsAsync(Device onDevice, Camera camera, CancellationToken ct);
        Task<bool> HasValidRecordingGroupsAsync(Camera camera, IReadOnlyCollection<RecordingGroup> recordingGroups, bool isMultiplePortDevice, bool isMultipleViewDevice);
    }
}
