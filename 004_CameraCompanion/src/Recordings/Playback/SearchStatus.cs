/*
 * Search progress steps, running from Started through Searching and Scheduling to Completed.
 */
namespace CameraCompanion.Recordings.Playback
{
    public enum SearchStatus
    {
        Started,
        Searching,
        Scheduling,
        Completed
    }
}
