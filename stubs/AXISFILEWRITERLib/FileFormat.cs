// Stand-in for the maker's AXIS File Writer COM library: the container formats it writes.
namespace AXISFILEWRITERLib
{
    public enum FileFormat
    {
        FileFormatASF = 0,
        FileFormatMP4 = 1,
    }
}
