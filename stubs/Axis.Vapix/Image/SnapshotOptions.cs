// Stand-in for the maker's Axis.Vapix image API: the options of a JPEG snapshot (image.cgi/jpg).
namespace Axis.Vapix.Image
{
    public class SnapshotOptions
    {
        public SnapshotOptions(string resolution, bool squarePixel, bool showClock, bool showDate, bool showText, bool useOverview, int? compression)
        {
            Resolution = resolution;
            SquarePixel = squarePixel;
            ShowClock = showClock;
            ShowDate = showDate;
            ShowText = showText;
            UseOverview = useOverview;
            Compression = compression;
        }

        /// <summary>Width x height, e.g. 1280x720; null takes the device's largest.</summary>
        public string Resolution { get; }

        public bool SquarePixel { get; }

        public bool ShowClock { get; }

        public bool ShowDate { get; }

        public bool ShowText { get; }

        public bool UseOverview { get; }

        public int? Compression { get; }
    }
}
