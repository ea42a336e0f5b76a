// Stand-in for the maker's Axis.Vapix.Recordings API: the filters of a recording list request.
namespace Axis.Vapix.Recordings
{
    using System;

    public class SearchOptions
    {
        public SearchOptions(
            DateTime? startTime = null,
            DateTime? endTime = null,
            string recordingGroup = null,
            int? limit = null,
            int? offset = null,
            bool? recursive = null,
            string sourceFilter = null,
            string diskId = null,
            int? recordingsLimit = null,
            int? ongoingRecordingLimit = null,
            bool? expand = null,
            string engineId = null,
            int? maximumResults = null)
        {
            StartTime = startTime;
            EndTime = endTime;
            RecordingGroup = recordingGroup;
            Limit = limit ?? recordingsLimit ?? maximumResults;
            Offset = offset;
            DiskId = diskId;
            EngineId = engineId;
        }

        public DateTime? StartTime { get; }

        public DateTime? EndTime { get; }

        public string RecordingGroup { get; }

        public int? Limit { get; }

        public int? Offset { get; }

        public string DiskId { get; }

        public string EngineId { get; }
    }
}
