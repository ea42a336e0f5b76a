// Stand-in for the maker's Axis.Vapix.Recordings API: the video format of one recording.
namespace Axis.Vapix.Recordings
{
    public class RecordingVideoInfo
    {
        public RecordingVideoInfo(int width, int height, string frameRate)
        {
            Width = width;
            Height = height;
            FrameRate = frameRate;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>A fraction such as "30000:1001".</summary>
        public string FrameRate { get; }
    }
}
