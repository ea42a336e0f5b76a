// Stand-in for the maker's Axis.Vapix PTZ API: the focus part of a video source's position.
namespace Axis.Vapix.Ptz
{
    public partial class PtzPosition
    {
        /// <summary>Focus steps; null when the device reports no focus.</summary>
        public int? Focus { get; set; }

        /// <summary>Null when the device reports no autofocus state.</summary>
        public bool? Autofocus { get; set; }
    }
}
