namespace CameraCompanion.Recordings
{
    using System.Collections.Generic;
    using System.Linq;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.Timeline;

    /// <summary>
    /// The outcome of searching one camera: either the recordings found (result Ok) or why none
    /// could be listed.
    /// </summary>
    public class RecordingSearchResult
    {
        public RecordingSearchResult(CameraId cameraId, DateTimeInterval searchInterval, SearchResultType resultType)
        {
            CameraId = cameraId;
            SearchInterval = searchInterval;
            ResultType = resultType;
            FoundRecordings = new List<Recording>();
        }

        public RecordingSearchResult(CameraId cameraId, DateTimeInterval searchInterval, IEnumerable<Recording> foundRecordings)
            : this(cameraId, searchInterval, SearchResultType.Ok)
        {
            FoundRecordings = foundRecordings.ToList();
        }

        public CameraId CameraId { get; }

        public DateTimeInterval SearchInterval { get; }

        public SearchResultType ResultType { get; }

        public IList<Recording> FoundRecordings { get; }
    }
}
