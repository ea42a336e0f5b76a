// Stand-in for the maker's Axis.Vapix PTZ API: a point in the image to center on, in pixels of an image of the given size.
namespace Axis.Vapix.Ptz
{
    public class PtzCenterCoordinates
    {
        public PtzCenterCoordinates(int x, int y, int imageWidth, int imageHeight)
        {
            X = x;
            Y = y;
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
        }

        public int X { get; }

        public int Y { get; }

        public int ImageWidth { get; }

        public int ImageHeight { get; }
    }
}
