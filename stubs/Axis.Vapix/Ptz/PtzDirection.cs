// Stand-in for the maker's Axis.Vapix PTZ API: the relative move directions of ptz.cgi.
namespace Axis.Vapix.Ptz
{
    public enum PtzDirection
    {
        Home,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
    }
}
