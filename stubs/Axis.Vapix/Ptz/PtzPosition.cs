// Stand-in for the maker's Axis.Vapix PTZ API: the position of a video source (degrees, zoom steps).
namespace Axis.Vapix.Ptz
{
    public partial class PtzPosition
    {
        public PtzPosition(double pan, double tilt, int zoom)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public double Pan { get; }

        public double Tilt { get; }

        public int Zoom { get; }
    }
}
