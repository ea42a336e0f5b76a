// Stand-in for the maker's Axis.Vapix.Recordings API: the state of one recording on a device.
namespace Axis.Vapix.Recordings
{
    public enum RecordingStatus
    {
        Unknown,
        Recording,
        Completed,
        Invalid,
    }
}
