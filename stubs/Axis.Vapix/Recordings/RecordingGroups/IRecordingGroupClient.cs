// Stand-in for the maker's Axis.Vapix.Recordings.RecordingGroups API: the recording group service of a recorder.
namespace Axis.Vapix.Recordings.RecordingGroups
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IRecordingGroupClient
    {
        Task CreateRecordingGroupAsync(VapixDevice device, CreateRecordingGroupRequest request, string diskId, CancellationToken ct);

        Task DeleteRecordingGroupAsync(VapixDevice device, string id, CancellationToken ct);

        Task<IList<RecordingGroup>> ListRecordingGroupsAsync(VapixDevice device, CancellationToken ct);

        Task UpdateRecordingGroupAsync(VapixDevice device, UpdateRecordingGroupRequest request, CancellationToken ct);
    }
}
