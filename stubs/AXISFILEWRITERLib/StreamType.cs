// Stand-in for the maker's AXIS File Writer COM library: the kinds of stream a sample belongs to.
namespace AXISFILEWRITERLib
{
    public enum StreamType
    {
        StreamTypeVideo = 0,
        StreamTypeAudio = 1,
    }
}
