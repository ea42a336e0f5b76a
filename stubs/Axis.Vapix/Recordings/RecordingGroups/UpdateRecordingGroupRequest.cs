// Stand-in for the maker's Axis.Vapix.Recordings.RecordingGroups API: the new settings of an existing group.
namespace Axis.Vapix.Recordings.RecordingGroups
{
    public class UpdateRecordingGroupRequest
    {
        public UpdateRecordingGroupRequest(string id, string description, string niceName, int? preduration, int? postduration, int? retentionTime, string streamOptions)
        {
            Id = id;
            Description = description;
            NiceName = niceName;
            Preduration = preduration;
            Postduration = postduration;
            RetentionTime = retentionTime;
            StreamOptions = streamOptions;
        }

        public string Id { get; }

        public string Description { get; }

        public string NiceName { get; }

        public int? Preduration { get; }

        public int? Postduration { get; }

        public int? RetentionTime { get; }

        public string StreamOptions { get; }
    }
}
