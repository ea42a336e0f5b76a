// Stand-in for the maker's Axis.Vapix.Recordings.RecordingGroups API: keeps the groups in the simulated
// device's state; only recorders have recording groups.
namespace Axis.Vapix.Recordings.RecordingGroups
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class RecordingGroupClient : IRecordingGroupClient
    {
        public Task CreateRecordingGroupAsync(VapixDevice device, CreateRecordingGroupRequest request, string diskId, CancellationToken ct)
        {
            var groups = Of(device, UserGroup.Admin);
            lock (groups)
            {
                var id = request.Id ?? Guid.NewGuid().ToString("N");
                if (groups.Any(g => g.Id == id))
                {
                    throw new VapixProtocolException($"Recording group {id} exists already.");
                }

                groups.Add(new RecordingGroup
                {
                    Id = id,
                    Description = request.Description,
                    NiceName = request.NiceName,
                    Preduration = request.Preduration ?? 0,
                    Postduration = request.Postduration ?? 0,
                    RetentionTime = request.RetentionTime,
                    StreamOptions = request.StreamOptions,
                    DiskId = diskId,
                });
            }

            return Task.CompletedTask;
        }

        public Task DeleteRecordingGroupAsync(VapixDevice device, string id, CancellationToken ct)
        {
            var groups = Of(device, UserGroup.Admin);
            lock (groups)
            {
                if (groups.RemoveAll(g => g.Id == id) == 0)
                {
                    throw new VapixProtocolException($"No recording group {id}.");
                }
            }

            return Task.CompletedTask;
        }

        public Task<IList<RecordingGroup>> ListRecordingGroupsAsync(VapixDevice device, CancellationToken ct)
        {
            var groups = Of(device, UserGroup.Operator);
            lock (groups)
            {
                return Task.FromResult<IList<RecordingGroup>>(groups.ToList());
            }
        }

        public Task UpdateRecordingGroupAsync(VapixDevice device, UpdateRecordingGroupRequest request, CancellationToken ct)
        {
            var groups = Of(device, UserGroup.Admin);
            lock (groups)
            {
                var group = groups.FirstOrDefault(g => g.Id == request.Id) ?? throw new VapixProtocolException($"No recording group {request.Id}.");
                group.Description = request.Description;
                group.NiceName = request.NiceName;
                group.Preduration = request.Preduration ?? 0;
                group.Postduration = request.Postduration ?? 0;
                group.RetentionTime = request.RetentionTime;
                group.StreamOptions = request.StreamOptions;
            }

            return Task.CompletedTask;
        }

        private static List<RecordingGroup> Of(VapixDevice device, UserGroup required)
        {
            var simulated = SimulatedDevices.Authorize(device, required);
            if (!string.Equals(simulated.ProductType, "Recorder", StringComparison.OrdinalIgnoreCase))
            {
                throw new VapixProtocolException($"{device} has no recording groups.");
            }

            return simulated.Table(nameof(RecordingGroup), () => new List<RecordingGroup>());
        }
    }
}
