// Stand-in for the maker's Axis.Vapix.Recordings.RecordingGroups API: one recording group of a recorder
// (stream options, buffers in seconds, retention in hours).
namespace Axis.Vapix.Recordings.RecordingGroups
{
    public class RecordingGroup
    {
        public string Id { get; set; }

        public string Description { get; set; }

        public string NiceName { get; set; }

        public int Preduration { get; set; }

        public int Postduration { get; set; }

        public int? RetentionTime { get; set; }

        public string StreamOptions { get; set; }

        public string DiskId { get; set; }
    }
}
