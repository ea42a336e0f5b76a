/*
 * Internal contract for managing a device's recording groups: create, list, update and delete,
 * with each call taking a cancellation token.
 */
using Axis.Vapix.Recordings.RecordingGroups;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.RecordingGroups
{
    internal interface IRecordingGroupClientWrapper
    {
        /// <summary>
        /// Creation takes a disk id alongside the request, whereas update relies on the request
        /// alone.
        /// </summary>
        Task CreateRecordingGroupAsync(Device device, CreateRecordingGroupRequest createRecordingGroupRequest, string diskId, CancellationToken ct);
        /// <summary>
        /// Deletion identifies the group only by its id string.
        /// </summary>
        Task DeleteRecordingGroupAsync(Device device, string id, CancellationToken ct);
        Task<IReadOnlyCollection<RecordingGroup>> ListRecordingGroupsAsync(Device device, CancellationToken ct);
        Task UpdateRecordingGroupAsync(Device device, UpdateRecordingGroupRequest recordingGroupRequest, CancellationToken ct);
    }
}
