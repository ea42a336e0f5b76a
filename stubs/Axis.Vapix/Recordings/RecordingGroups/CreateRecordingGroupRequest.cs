// Stand-in for the maker's Axis.Vapix.Recordings.RecordingGroups API: the settings of a new group.
namespace Axis.Vapix.Recordings.RecordingGroups
{
    public class CreateRecordingGroupRequest
    {
        public CreateRecordingGroupRequest(string description, string niceName, int? preduration, int? postduration, int? retentionTime, string streamOptions, string id)
        {
            Description = description;
            NiceName = niceName;
            Preduration = preduration;
            Postduration = postduration;
            RetentionTime = retentionTime;
            StreamOptions = streamOptions;
            Id = id;
        }

        public string Description { get; }

        public string NiceName { get; }

        public int? Preduration { get; }

        public int? Postduration { get; }

        public int? RetentionTime { get; }

        public string StreamOptions { get; }

        public string Id { get; }
    }
}
