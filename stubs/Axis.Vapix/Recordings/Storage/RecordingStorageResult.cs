// Stand-in for the maker's Axis.Vapix recording storage API: results of limit requests.
namespace Axis.Vapix.Recordings.Storage
{
    public enum RecordingStorageResult
    {
        Success,
        OK = Success,
        NotFound,
        Failed,
    }
}
